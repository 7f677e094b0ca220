/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * A horizontal rule.
 */
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public static class LineExtensions
{
    public static LineDescriptor LineHorizontal(this IContainer element, float thickness) =>
        new(Container.Attach(element, new LineElement(thickness)));
}
