/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * An SVG drawing (markup text) through Svg.Skia, scaled to the width given and kept in proportion; it stays
 * vector graphics in the PDF.
 */
using SkiaSharp;
using Svg.Skia;

namespace QuestPDF.Elements;

internal sealed class SvgElement : Element
{
    private readonly SKSvg svg = new();

    internal SvgElement(string markup)
    {
        svg.Settings.TypefaceProviders = [new SvgTypefaceProvider()];
        svg.FromSvg(markup);
    }

    private SKPicture Picture => svg.Picture ?? throw new ArgumentException("The SVG markup could not be read.");

    internal override Plan Measure(RenderContext c, float w, float h)
    {
        SKRect box = Picture.CullRect;
        if (box.Width <= 0 || box.Height <= 0)
        {
            return new Plan(0, 0, Fit.Full);
        }

        float height = w * box.Height / box.Width;
        return height > h + Eps ? Plan.Wrap : new Plan(w, height, Fit.Full);
    }

    internal override void Draw(RenderContext c, float x, float y, float w, float h)
    {
        SKRect box = Picture.CullRect;
        if (box.Width <= 0 || box.Height <= 0)
        {
            return;
        }

        c.Canvas.Save();
        c.Canvas.Translate(x, y);
        c.Canvas.Scale(w / box.Width);
        c.Canvas.Translate(-box.Left, -box.Top);
        c.Canvas.DrawPicture(Picture);
        c.Canvas.Restore();
    }
}
