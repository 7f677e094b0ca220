/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Registers a font file under a family name of the caller's choosing; text whose family is not registered
 * falls back to an installed Japanese font (see FontResolver).
 */
using QuestPDF.Elements;

namespace QuestPDF.Drawing;

public static class FontManager
{
    public static void RegisterFontWithCustomName(string fontName, Stream stream)
    {
        using MemoryStream bytes = new();
        stream.CopyTo(bytes);
        FontResolver.Register(fontName, bytes.ToArray());
    }
}
