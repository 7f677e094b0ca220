/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Settings of a default text style (DefaultTextStyle of a page or a container).
 */
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public static class TextStyleExtensions
{
    public static TextStyle FontFamily(this TextStyle style, string value) => style with { FontFamilyValue = value };

    public static TextStyle FontSize(this TextStyle style, float value) => style with { FontSizeValue = value };

    public static TextStyle FontColor(this TextStyle style, Color color) => style with { ColorValue = color };

    public static TextStyle LineHeight(this TextStyle style, float? factor) => style with { LineHeightValue = factor };
}
