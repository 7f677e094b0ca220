/*
 * Premium graha-in-house entries, one per graha and house 1-12 (9 x 12). Each body joins the
 * graha-in-house narrative built on the house's master description with the graha's master
 * description. Find matches the key "graha:house" and returns null on a miss.
 */
using JyotishPro.Core.Domain;

namespace JyotishPro.Text.Library;

/// <summary>グラハ×バーヴァ（命式の惑星×ハウス）深読みの文章ライブラリ（全108本）。</summary>
public static class GrahaBhavaLibrary
{
    public static IReadOnlyList<PremiumReadingEntry> Entries => All;

    public static PremiumReadingEntry? Find(Graha graha, int house) =>
        All.FirstOrDefault(e => e.Key == $"{graha}:{house}");

    private static readonly IReadOnlyList<PremiumReadingEntry> All =
    [
        .. from g in Enum.GetValues<Graha>()
           from h in Enumerable.Range(1, 12)
           select new PremiumReadingEntry(
               "惑星×ハウス",
               $"{g}:{h}",
               $"{JyotishGlossary.JapaneseName(g)}×第{h}室の深読み",
               ReadingMaster.GrahaInHouseNarrative(ReadingMaster.Embedded, g, h) + "\n" + ReadingMaster.GrahaKeyword(ReadingMaster.Embedded, g)),
    ];
}
