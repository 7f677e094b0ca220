/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Fixed width or height.
 */
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public static class ConstrainedExtensions
{
    public static IContainer Width(this IContainer element, float value) =>
        Container.Reuse<ConstrainedElement>(element, k => k.Width = value);

    public static IContainer Height(this IContainer element, float value) =>
        Container.Reuse<ConstrainedElement>(element, k => k.Height = value);
}
