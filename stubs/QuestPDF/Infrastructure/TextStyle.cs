/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * A text style; unset values are taken from the enclosing default style (DefaultTextStyle), then from the
 * built-in defaults (12 pt, black, normal weight, upright, the font's own line spacing).
 */
namespace QuestPDF.Infrastructure;

public sealed record TextStyle
{
    public static TextStyle Default { get; } = new();

    internal string? FontFamilyValue { get; init; }

    internal float? FontSizeValue { get; init; }

    internal Color? ColorValue { get; init; }

    internal float? LineHeightValue { get; init; }

    internal int? WeightValue { get; init; }

    internal bool? ItalicValue { get; init; }

    internal TextStyle Over(TextStyle parent) => new()
    {
        FontFamilyValue = FontFamilyValue ?? parent.FontFamilyValue,
        FontSizeValue = FontSizeValue ?? parent.FontSizeValue,
        ColorValue = ColorValue ?? parent.ColorValue,
        LineHeightValue = LineHeightValue ?? parent.LineHeightValue,
        WeightValue = WeightValue ?? parent.WeightValue,
        ItalicValue = ItalicValue ?? parent.ItalicValue,
    };
}
