/*
 * Premium birth-nakshatra entries, one per nakshatra 1-27. Each body is the nakshatra's master
 * description followed by the master notes of all four padas. Find matches the nakshatra number
 * and returns null on a miss.
 */
namespace JyotishPro.Text.Library;

/// <summary>ナクシャトラ（出生の月の宿）深読みの文章ライブラリ（全27本）。</summary>
public static class NakshatraLibrary
{
    public static IReadOnlyList<PremiumReadingEntry> Entries => All;

    public static PremiumReadingEntry? Find(int nakshatraNo) =>
        All.FirstOrDefault(e => e.Key == nakshatraNo.ToString());

    private static readonly IReadOnlyList<PremiumReadingEntry> All =
    [
        .. from row in ReadingMaster.Embedded.NakshatraPadas
           where row.Pada == 1
           orderby row.NakshatraNo
           select new PremiumReadingEntry(
               "ナクシャトラ",
               row.NakshatraNo.ToString(),
               $"第{row.NakshatraNo}宿 {row.JapaneseKana}（{row.SanskritName}）の深読み",
               ReadingMaster.NakshatraTrait(ReadingMaster.Embedded, row.NakshatraNo) + string.Concat(
                   Enumerable.Range(1, 4).Select(p => $"\n第{p}パダ：{ReadingMaster.PadaNote(ReadingMaster.Embedded, row.NakshatraNo, p)}"))),
    ];
}
