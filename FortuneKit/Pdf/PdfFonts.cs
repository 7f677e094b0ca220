/*
 * Registers the bundled font faces under one family name, once per family. Files that are not
 * present are skipped; when none is present the family stays unregistered and text drawn in it
 * falls back to the installed Japanese fonts.
 */
using QuestPDF.Drawing;

namespace FortuneKit.Pdf;

/// <summary>帳票用書体の登録。</summary>
public static class PdfFonts
{
    private static readonly HashSet<string> Registered = [];

    public static void EnsureRegistered(string familyName, string fontDirectory, string[] fileNames)
    {
        lock (Registered)
        {
            if (!Registered.Add(familyName))
            {
                return;
            }

            foreach (var path in fileNames.Select(f => Path.Combine(fontDirectory, f)).Where(File.Exists))
            {
                using var stream = File.OpenRead(path);
                FontManager.RegisterFontWithCustomName(familyName, stream);
            }
        }
    }
}
