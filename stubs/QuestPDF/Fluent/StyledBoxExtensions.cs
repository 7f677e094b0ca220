/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Background fill and borders. Border widths and BorderColor called right after one another set up one border.
 */
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public static class StyledBoxExtensions
{
    public static IContainer Background(this IContainer element, Color color) => Container.Attach(element, new BackgroundElement(color));

    public static IContainer Border(this IContainer element, float value, Unit unit = Unit.Point) =>
        Edit(element, b => b.Left = b.Top = b.Right = b.Bottom = Element.Points(value, unit));

    public static IContainer BorderTop(this IContainer element, float value, Unit unit = Unit.Point) =>
        Edit(element, b => b.Top = Element.Points(value, unit));

    public static IContainer BorderBottom(this IContainer element, float value, Unit unit = Unit.Point) =>
        Edit(element, b => b.Bottom = Element.Points(value, unit));

    public static IContainer BorderColor(this IContainer element, Color color) => Edit(element, b => b.Color = color);

    private static BorderElement Edit(IContainer element, Action<BorderElement> edit)
    {
        BorderElement border = element as BorderElement ?? Container.Attach(element, new BorderElement());
        edit(border);
        return border;
    }
}
