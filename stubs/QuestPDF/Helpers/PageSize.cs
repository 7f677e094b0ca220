/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * A page size in points.
 */
namespace QuestPDF.Helpers;

public sealed class PageSize
{
    public PageSize(float width, float height)
    {
        Width = width;
        Height = height;
    }

    public float Width { get; }

    public float Height { get; }
}
