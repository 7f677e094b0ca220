/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Fixed width or height.
 */
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public static class ConstrainedExtensions
{
    public static IContainer Width(this IContainer element, float value, Unit unit = Unit.Point) =>
        Edit(element, k => k.Width = Element.Points(value, unit));

    public static IContainer Height(this IContainer element, float value, Unit unit = Unit.Point) =>
        Edit(element, k => k.Height = Element.Points(value, unit));

    private static ConstrainedElement Edit(IContainer element, Action<ConstrainedElement> edit)
    {
        ConstrainedElement constrained = element as ConstrainedElement ?? Container.Attach(element, new ConstrainedElement());
        edit(constrained);
        return constrained;
    }
}
