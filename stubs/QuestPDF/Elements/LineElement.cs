/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * A horizontal rule as wide as the space given.
 */
using QuestPDF.Infrastructure;
using SkiaSharp;

namespace QuestPDF.Elements;

internal sealed class LineElement(float thickness) : Element
{
    internal Color Color { get; set; } = "#000000";

    internal override Plan Measure(RenderContext c, float w, float h) =>
        thickness > h + Eps ? Plan.Wrap : new Plan(0, thickness, Fit.Full);

    internal override void Draw(RenderContext c, float x, float y, float w, float h)
    {
        using SKPaint paint = new() { Color = Color.ToSkia() };
        c.Canvas.DrawRect(x, y, w, thickness, paint);
    }
}
