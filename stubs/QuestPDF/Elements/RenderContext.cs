/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * State of one rendering pass: the canvas of the current page, the page numbers, and the fonts made so far.
 */
using System.Text;
using QuestPDF.Infrastructure;
using SkiaSharp;

namespace QuestPDF.Elements;

internal sealed class RenderContext
{
    private readonly Dictionary<(SKTypeface, float, bool, bool), SKFont> fonts = [];

    internal SKCanvas Canvas { get; set; } = null!;

    internal int PageNumber { get; set; }

    internal int TotalPages { get; set; }

    /// <summary>The font of a style's own family; bold or italic is synthesised where the family has no such face.</summary>
    internal SKFont Font(TextStyle style) => Font(FontResolver.Typeface(style.FontFamilyValue, Weight(style), style.ItalicValue ?? false), style);

    /// <summary>Splits the text into runs of one font each: characters the style's font lacks take a fallback font.</summary>
    internal List<(string Text, SKFont Font)> Runs(string text, TextStyle style)
    {
        List<(string, SKFont)> runs = [];
        SKFont primary = Font(style), current = primary;
        StringBuilder part = new();
        foreach (Rune rune in text.EnumerateRunes())
        {
            SKFont font = primary.ContainsGlyph(rune.Value) ? primary
                : Font(FontResolver.Fallback(rune.Value, Weight(style), style.ItalicValue ?? false), style);
            if (font != current && part.Length > 0)
            {
                runs.Add((part.ToString(), current));
                part.Clear();
            }

            current = font;
            part.Append(rune.ToString());
        }

        if (part.Length > 0)
        {
            runs.Add((part.ToString(), current));
        }

        return runs;
    }

    internal float Measure(string text, TextStyle style) => Runs(text, style).Sum(run => run.Font.MeasureText(run.Text));

    private static int Weight(TextStyle style) => style.WeightValue ?? 400;

    private SKFont Font(SKTypeface typeface, TextStyle style)
    {
        float size = style.FontSizeValue ?? 12;
        bool embolden = Weight(style) >= 600 && typeface.FontWeight < Weight(style) - 100;
        bool skew = (style.ItalicValue ?? false) && typeface.FontSlant == SKFontStyleSlant.Upright;
        if (!fonts.TryGetValue((typeface, size, embolden, skew), out SKFont? font))
        {
            font = new SKFont(typeface, size) { Embolden = embolden, SkewX = skew ? -0.2f : 0, Subpixel = true, Hinting = SKFontHinting.None };
            fonts[(typeface, size, embolden, skew)] = font;
        }

        return font;
    }
}
