/*
 * Premium graha-in-rashi entries, one per graha and rashi (9 x 12). Each body joins the
 * graha-in-rashi narrative built on the rashi's master description with the standard paragraph of
 * PlanetRashiReadingMaster. Find matches the key "graha:rashi" and returns null on a miss.
 */
using JyotishPro.Core.Domain;

namespace JyotishPro.Text.Library;

/// <summary>グラハ×ラーシ（命式の惑星×星座）深読みの文章ライブラリ（全108本）。</summary>
public static class GrahaRashiLibrary
{
    public static IReadOnlyList<PremiumReadingEntry> Entries => All;

    public static PremiumReadingEntry? Find(Graha graha, Rashi rashi) =>
        All.FirstOrDefault(e => e.Key == $"{graha}:{rashi}");

    private static readonly IReadOnlyList<PremiumReadingEntry> All =
    [
        .. from g in Enum.GetValues<Graha>()
           from r in Enum.GetValues<Rashi>()
           select new PremiumReadingEntry(
               "惑星×星座",
               $"{g}:{r}",
               $"{JyotishGlossary.JapaneseName(g)}×{JyotishGlossary.JapaneseName(r)}の深読み",
               ReadingMaster.GrahaInRashiNarrative(ReadingMaster.Embedded, g, r) + "\n" + PlanetRashiReadingMaster.Get(g, r)),
    ];
}
