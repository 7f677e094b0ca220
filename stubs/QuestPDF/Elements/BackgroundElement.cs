/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Fills the whole space it is given, then draws the child over it.
 */
using QuestPDF.Infrastructure;
using SkiaSharp;

namespace QuestPDF.Elements;

internal sealed class BackgroundElement(Color color) : Container
{
    internal override void Draw(RenderContext c, float x, float y, float w, float h)
    {
        using (SKPaint paint = new() { Color = color.ToSkia() })
        {
            c.Canvas.DrawRect(x, y, w, h, paint);
        }

        base.Draw(c, x, y, w, h);
    }
}
