/*
 * Converts almanac, chart and transit data into card records whose fields are already formatted
 * Japanese strings, so no further formatting is needed. Ordinal labels follow the pattern 第N番 or
 * 第N宿 plus a name. The week card calls the single-day builder for each entry, so day and week
 * cards format their fields identically.
 */
using JyotishPro.Core.Domain;

namespace JyotishPro.Application.Operations;

/// <summary>
/// SNS 投稿向けカードの構造化データのみを生成し、レンダリング・SNS投稿の自動化は行わない。
/// </summary>
public static class SnsContentBuilder
{
    /// <summary>
    /// Each label puts the number before the name. For example, nakshatra number 3 becomes "第3宿 "
    /// followed by its kana. The weekday comes from VaraJapanese.
    /// </summary>
    public static SnsTodayPanchangaCard BuildTodayPanchanga(Panchanga panchanga, DateOnly date) =>
        new(
            date,
            $"第{panchanga.TithiIndex}番 {panchanga.TithiName}",
            $"第{panchanga.Nakshatra.Number}宿 {panchanga.Nakshatra.JapaneseKana}",
            $"第{panchanga.PanchangaYogaIndex}番 {panchanga.PanchangaYogaName}",
            $"第{panchanga.KaranaIndex}番 {panchanga.KaranaName}",
            VaraJapanese(panchanga.Vara));

    /// <summary>
    /// Entries keep their input order and are not sorted. The card's start date is the first
    /// entry's date, or default DateOnly when the list is empty.
    /// </summary>
    public static SnsWeekPanchangaCard BuildWeekPanchanga(
        IReadOnlyList<(DateOnly Date, Panchanga Panchanga)> week) =>
        new(
            week.Count == 0 ? default : week[0].Date,
            week.Select(w => BuildTodayPanchanga(w.Panchanga, w.Date)).ToList());

    /// <summary>
    /// Rows are sorted by the Graha enum's numeric value rather than by input order. Duplicate
    /// positions are kept.
    /// </summary>
    public static SnsNineGrahasCard BuildNineGrahas(JyotishReading reading, string subjectLabel) =>
        new(
            subjectLabel,
            reading.Positions
                .OrderBy(p => (int)p.Graha)
                .Select(p => new SnsGrahaRow(
                    JyotishGlossary.ShortCode(p.Graha),
                    JyotishGlossary.JapaneseName(p.Graha),
                    JyotishGlossary.JapaneseName(p.Rashi),
                    $"第{p.Nakshatra.Number}宿 {p.Nakshatra.JapaneseKana}"))
                .ToList());

    /// <summary>
    /// Transits whose graha is not in MajorTransitGrahas are dropped. The rest take the order of
    /// that collection, so changing its order changes the order of the rows.
    /// </summary>
    public static SnsMonthGocharaCard BuildMonthGochara(
        GocharaSnapshot gochara,
        DateOnly monthStart,
        string subjectLabel) =>
        new(
            monthStart,
            subjectLabel,
            gochara.Transits
                .Where(t => JyotishChangeTimelineBuilder.MajorTransitGrahas.Contains(t.Graha))
                .OrderBy(t => Array.IndexOf(JyotishChangeTimelineBuilder.MajorTransitGrahas.ToArray(), t.Graha))
                .Select(t => new SnsGocharaRow(
                    JyotishGlossary.JapaneseName(t.Graha),
                    JyotishGlossary.JapaneseName(t.TransitingRashi),
                    t.HouseFromMoon,
                    t.Tendency))
                .ToList());

    /// <summary>
    /// Any value outside the seven defined days yields an empty string.
    /// </summary>
    private static string VaraJapanese(DayOfWeek d) => d switch
    {
        DayOfWeek.Sunday => "日曜",
        DayOfWeek.Monday => "月曜",
        DayOfWeek.Tuesday => "火曜",
        DayOfWeek.Wednesday => "水曜",
        DayOfWeek.Thursday => "木曜",
        DayOfWeek.Friday => "金曜",
        DayOfWeek.Saturday => "土曜",
        _ => string.Empty,
    };
}
