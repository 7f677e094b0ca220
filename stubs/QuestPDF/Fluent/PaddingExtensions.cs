/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Padding on all sides, on top or on the left.
 */
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public static class PaddingExtensions
{
    public static IContainer Padding(this IContainer element, float value, Unit unit = Unit.Point)
    {
        float v = Element.Points(value, unit);
        return Container.Attach(element, new PaddingElement(v, v, v, v));
    }

    public static IContainer PaddingTop(this IContainer element, float value, Unit unit = Unit.Point) =>
        Container.Attach(element, new PaddingElement(0, Element.Points(value, unit), 0, 0));

    public static IContainer PaddingLeft(this IContainer element, float value, Unit unit = Unit.Point) =>
        Container.Attach(element, new PaddingElement(Element.Points(value, unit), 0, 0, 0));
}
