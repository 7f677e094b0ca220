/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Finds typefaces: a family registered through FontManager (the face nearest in weight and slant), else an
 * installed Japanese font (Debian's IPA fonts: gothic for families named sans/gothic, otherwise mincho), else
 * any font with Japanese glyphs. Characters a typeface lacks are looked up among the installed fonts.
 * Skia's PDF writer embeds a TrueType font whole (SkiaSharp is built without a font subsetter), which made every
 * PDF with Japanese text 10-20 MB. A font whose OS/2 table restricts embedding is written instead as outlines of
 * just the glyphs used (Type 3, still selectable text), so every typeface is loaded from its bytes with that flag.
 */
using SkiaSharp;

namespace QuestPDF.Elements;

internal static class FontResolver
{
    private static readonly string[] Mincho = ["IPAPMincho", "IPAMincho", "IPAPGothic", "IPAGothic"];
    private static readonly string[] Gothic = ["IPAPGothic", "IPAGothic", "IPAPMincho", "IPAMincho"];
    private static readonly object Gate = new();
    private static readonly Dictionary<string, List<SKTypeface>> Registered = new(StringComparer.OrdinalIgnoreCase);
    private static readonly Dictionary<(string?, int, bool), SKTypeface> Found = [];
    private static readonly Dictionary<(string, int, SKFontStyleSlant), SKTypeface> Installed = [];
    private static readonly Dictionary<(int, int, bool), SKTypeface> Fallbacks = [];

    internal static void Register(string family, byte[] font)
    {
        SKTypeface typeface = Outlined(font, 0) ?? throw new ArgumentException("The stream holds no readable font.", nameof(font));
        lock (Gate)
        {
            if (!Registered.TryGetValue(family, out List<SKTypeface>? faces))
            {
                Registered[family] = faces = [];
            }

            faces.Add(typeface);
            Found.Clear();
        }
    }

    internal static SKTypeface Typeface(string? family, int weight, bool italic)
    {
        lock (Gate)
        {
            if (!Found.TryGetValue((family, weight, italic), out SKTypeface? typeface))
            {
                Found[(family, weight, italic)] = typeface = Find(family, weight, italic);
            }

            return typeface;
        }
    }

    internal static SKTypeface Fallback(int codepoint, int weight, bool italic)
    {
        SKTypeface japanese = Typeface(null, weight, italic);
        lock (Gate)
        {
            if (!Fallbacks.TryGetValue((codepoint, weight, italic), out SKTypeface? typeface))
            {
                using SKFont probe = new(japanese);
                SKTypeface? other = probe.ContainsGlyph(codepoint) ? null : SKFontManager.Default.MatchCharacter(null, Style(weight, italic), null, codepoint);
                Fallbacks[(codepoint, weight, italic)] = typeface = other is null ? japanese : Outlined(other);
            }

            return typeface;
        }
    }

    private static SKTypeface Find(string? family, int weight, bool italic)
    {
        if (family is not null && Registered.TryGetValue(family, out List<SKTypeface>? faces))
        {
            return faces.MinBy(f => Math.Abs(f.FontWeight - weight) + (italic == (f.FontSlant != SKFontStyleSlant.Upright) ? 0 : 1000))!;
        }

        bool sans = family is not null && (family.Contains("sans", StringComparison.OrdinalIgnoreCase) || family.Contains("gothic", StringComparison.OrdinalIgnoreCase));
        SKFontStyle style = Style(weight, italic);
        return Outlined((sans ? Gothic : Mincho).Select(name => SKFontManager.Default.MatchFamily(name, style)).FirstOrDefault(t => t is not null)
            ?? SKFontManager.Default.MatchCharacter('あ')
            ?? SKTypeface.Default);
    }

    /// <summary>The installed typeface loaded again from its file with embedding restricted (one copy per face).</summary>
    private static SKTypeface Outlined(SKTypeface installed)
    {
        if (!Installed.TryGetValue((installed.FamilyName, installed.FontWeight, installed.FontSlant), out SKTypeface? typeface))
        {
            using SKStreamAsset? stream = installed.OpenStream(out int index);
            using SKData? data = stream is null ? null : SKData.Create(stream);
            typeface = (data is null ? null : Outlined(data.ToArray(), index)) ?? installed;
            Installed[(installed.FamilyName, installed.FontWeight, installed.FontSlant)] = typeface;
        }

        return typeface;
    }

    /// <summary>Sets fsType = 2 (restricted licence embedding) in the OS/2 table of face <paramref name="index"/>.</summary>
    private static SKTypeface? Outlined(byte[] font, int index)
    {
        static int Read(byte[] b, int at, int size) => size == 2 ? b[at] << 8 | b[at + 1] : b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];

        int offset = Read(font, 0, 4) == 0x74746366 ? Read(font, 12 + 4 * index, 4) : 0;
        for (int i = 0, count = Read(font, offset + 4, 2); i < count; i++)
        {
            int record = offset + 12 + 16 * i;
            if (Read(font, record, 4) == 0x4F532F32)
            {
                int table = Read(font, record + 8, 4);
                font[table + 8] = 0;
                font[table + 9] = 2;
            }
        }

        return SKTypeface.FromData(SKData.CreateCopy(font), index);
    }

    private static SKFontStyle Style(int weight, bool italic) =>
        new(weight, (int)SKFontStyleWidth.Normal, italic ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright);
}
