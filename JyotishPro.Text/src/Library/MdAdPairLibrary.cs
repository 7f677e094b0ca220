/*
 * Premium maha-dasha x antar-dasha entries, one per lord pair (9 x 9). Each body places the antar
 * lord's keywords inside the maha lord's period and adds both lords' master dasha themes. Find
 * matches the key "maha:antar" and returns null on a miss.
 */
using JyotishPro.Core.Domain;

namespace JyotishPro.Text.Library;

/// <summary>マハーダシャー×アンタルダシャーの組み合わせの文章ライブラリ（全81本）。</summary>
public static class MdAdPairLibrary
{
    public static IReadOnlyList<PremiumReadingEntry> Entries => All;

    public static PremiumReadingEntry? Find(Graha mdLord, Graha adLord) =>
        All.FirstOrDefault(e => e.Key == $"{mdLord}:{adLord}");

    private static readonly IReadOnlyList<PremiumReadingEntry> All =
    [
        .. from md in Enum.GetValues<Graha>()
           from ad in Enum.GetValues<Graha>()
           let mdName = JyotishGlossary.JapaneseName(md)
           let adName = JyotishGlossary.JapaneseName(ad)
           select new PremiumReadingEntry(
               "MD-ADペア",
               $"{md}:{ad}",
               $"{mdName}期×{adName}期の深読み",
               $"{mdName}のマハーダシャーの中の{adName}のアンタルダシャーは、{mdName}の大きな流れの中に{adName}の色（{ReadingMaster.GrahaKeywordShort(ad)}）が重なる時期です。" +
               $"\n{mdName}期：{ReadingMaster.DashaLordTheme(ReadingMaster.Embedded, md)}\n{adName}期：{ReadingMaster.DashaLordTheme(ReadingMaster.Embedded, ad)}"),
    ];
}
