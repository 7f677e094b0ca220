/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Lines along the edges of the space it is given, centred on the edges; they take no layout space.
 */
using QuestPDF.Infrastructure;
using SkiaSharp;

namespace QuestPDF.Elements;

internal sealed class BorderElement : Container
{
    internal float Left { get; set; }

    internal float Top { get; set; }

    internal float Right { get; set; }

    internal float Bottom { get; set; }

    internal Color Color { get; set; } = "#000000";

    internal override void Draw(RenderContext c, float x, float y, float w, float h)
    {
        base.Draw(c, x, y, w, h);
        using SKPaint paint = new() { Color = Color.ToSkia() };
        float fullWidth = w + (Left + Right) / 2, fullHeight = h + (Top + Bottom) / 2;
        if (Top > 0) c.Canvas.DrawRect(x - Left / 2, y - Top / 2, fullWidth, Top, paint);
        if (Bottom > 0) c.Canvas.DrawRect(x - Left / 2, y + h - Bottom / 2, fullWidth, Bottom, paint);
        if (Left > 0) c.Canvas.DrawRect(x - Left / 2, y - Top / 2, Left, fullHeight, paint);
        if (Right > 0) c.Canvas.DrawRect(x + w - Right / 2, y - Top / 2, Right, fullHeight, paint);
    }
}
