/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * A page size in points.
 */
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Helpers;

public sealed class PageSize
{
    public PageSize(float width, float height, Unit unit = Unit.Point)
    {
        Width = Element.Points(width, unit);
        Height = Element.Points(height, unit);
    }

    public float Width { get; }

    public float Height { get; }
}
