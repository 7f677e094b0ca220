/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Gives Svg.Skia the same typefaces as the text elements (registered family, else an installed Japanese font),
 * so chart labels in Japanese render and are written to the PDF as glyph outlines.
 */
using SkiaSharp;
using Svg.Skia.TypefaceProviders;

namespace QuestPDF.Elements;

internal sealed class SvgTypefaceProvider : ITypefaceProvider
{
    public SKTypeface? FromFamilyName(string fontFamily, SKFontStyleWeight fontWeight, SKFontStyleWidth fontWidth, SKFontStyleSlant fontStyle) =>
        FontResolver.Typeface(fontFamily.Split(',')[0].Trim(' ', '\'', '"'), (int)fontWeight, fontStyle != SKFontStyleSlant.Upright);
}
