/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * A colour given as a hex string (#RRGGBB or #AARRGGBB).
 */
using SkiaSharp;

namespace QuestPDF.Infrastructure;

public readonly struct Color
{
    private Color(string hex) => Hex = hex;

    internal string Hex { get; }

    public static implicit operator Color(string hex) => new(hex);

    internal SKColor ToSkia() => SKColor.Parse(Hex);
}
