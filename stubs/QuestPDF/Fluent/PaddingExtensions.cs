/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Padding on all sides, on top or on the left.
 */
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public static class PaddingExtensions
{
    public static IContainer Padding(this IContainer element, float value) =>
        Container.Attach(element, new PaddingElement(value, value, value, value));

    public static IContainer PaddingTop(this IContainer element, float value) =>
        Container.Attach(element, new PaddingElement(0, value, 0, 0));

    public static IContainer PaddingLeft(this IContainer element, float value) =>
        Container.Attach(element, new PaddingElement(value, 0, 0, 0));
}
