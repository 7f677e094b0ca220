/*
 * Builds Japanese horoscope texts for a year, a month or a single day by appending section
 * headings, computed lines and fixed master phrases to a StringBuilder. The yearly and monthly
 * texts each build a UTC range from midnight of the first day and pass it to AppendActiveDashas,
 * which writes the maha and antar dasha periods overlapping that range; both then list transits,
 * and the yearly text also adds the Sade Sati phase. The daily text lists the five Panchanga
 * elements instead and compares the natal Moon's nakshatra lord with today's. Every text ends with
 * AppendClosing and has its trailing whitespace trimmed.
 */
using System.Text;
using JyotishPro.Application.Readings;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Services;

namespace JyotishPro.Text;

/// <summary>
/// 未来予測（年運・月運・日運）向けの文章を生成する。
/// </summary>
public sealed class JyotishFortuneTextGenerator : IJyotishFortuneTextGenerator
{
    /// <summary>
    /// Source of dasha lord themes and nakshatra traits for the ReadingMaster helpers; the
    /// constructor rejects null, so it is never null afterwards.
    /// </summary>
    private readonly IJyotishMasterProvider _master;

    public JyotishFortuneTextGenerator(IJyotishMasterProvider master)
    {
        _master = master ?? throw new ArgumentNullException(nameof(master));
    }

    /// <inheritdoc />
    public string GenerateAnnual(JyotishReading reading, int year, GocharaSnapshot yearGochara, SadeSatiStatus sadeSati)
    {
        ArgumentNullException.ThrowIfNull(reading);
        ArgumentNullException.ThrowIfNull(yearGochara);
        ArgumentNullException.ThrowIfNull(sadeSati);

        // The range is half-open in UTC, e.g. year 2025 gives 2025-01-01T00:00Z up to, but not
        // including, 2026-01-01T00:00Z, so a period starting exactly on the next New Year is not
        // counted.
        var rangeStart = new DateTimeOffset(year, 1, 1, 0, 0, 0, TimeSpan.Zero);
        var rangeEnd = rangeStart.AddYears(1);
        var sb = new StringBuilder();

        sb.AppendLine($"【{year}年の年運】");
        AppendActiveDashas(sb, reading, rangeStart, rangeEnd, $"{year}年中に", _master);

        sb.AppendLine("【主要惑星のゴーチャラ（トランジット）】");
        sb.AppendLine(TransitReadingMaster.GocharaOverview);
        sb.AppendLine("年運では特に動きの遅い木星・土星・ラーフ・ケートゥのゴーチャラが、年間を通じたテーマの目安になります。");
        // Only the four slow grahas are kept, and they appear in the order the snapshot holds
        // them, unlike the monthly text, which sorts by GrahaOrder.
        foreach (var transit in yearGochara.Transits.Where(t => t.Graha is Graha.Jupiter or Graha.Saturn or Graha.Rahu or Graha.Ketu))
        {
            sb.AppendLine($"・{ReadingMaster.GocharaTendencyPhrase(transit)} {TransitReadingMaster.DescribeGocharaPlanet(transit.Graha)}");
        }
        sb.AppendLine();

        sb.AppendLine("【サデサティ該当判定】");
        sb.AppendLine(TransitReadingMaster.SadeSatiOverview);
        sb.AppendLine(TransitReadingMaster.DescribePhase(sadeSati.Phase));
        // The estimated overall span is printed only when the phase is active and both bounds are
        // known; otherwise the reader gets the phase description alone.
        if (sadeSati.IsActive && sadeSati.OverallStartUtc.HasValue && sadeSati.OverallEndUtc.HasValue)
        {
            sb.AppendLine($"今回のサデサティ全体の期間は、およそ{ReadingMaster.FormatDate(sadeSati.OverallStartUtc.Value)}から{ReadingMaster.FormatDate(sadeSati.OverallEndUtc.Value)}までと見積もられます。");
        }
        sb.AppendLine();

        AppendClosing(sb, "年運は1年間を通じた大きな流れの目安です。月運・日運とあわせてご覧いただくと、より具体的な行動の参考になります。");
        // TrimEnd drops the newline left by the last AppendLine of the closing section.
        return sb.ToString().TrimEnd();
    }

    /// <inheritdoc />
    public string GenerateMonthly(JyotishReading reading, int year, int month, GocharaSnapshot monthGochara)
    {
        ArgumentNullException.ThrowIfNull(reading);
        ArgumentNullException.ThrowIfNull(monthGochara);

        // Checked before the DateTimeOffset is built so the exception names the month parameter;
        // the year still gets its range check only from the DateTimeOffset constructor.
        if (month is < 1 or > 12)
        {
            throw new ArgumentOutOfRangeException(nameof(month));
        }

        var rangeStart = new DateTimeOffset(year, month, 1, 0, 0, 0, TimeSpan.Zero);
        var rangeEnd = rangeStart.AddMonths(1);
        var sb = new StringBuilder();

        sb.AppendLine($"【{year}年{month}月の月運】");
        AppendActiveDashas(sb, reading, rangeStart, rangeEnd, $"{month}月中に", _master);

        sb.AppendLine("【今月のゴーチャラ（トランジット）要点】");
        // Transits are sorted by their position in GrahaOrder; a graha missing from that array
        // gets index -1 and would sort first, and equal keys keep their snapshot order because
        // OrderBy is stable.
        foreach (var transit in monthGochara.Transits.OrderBy(t => Array.IndexOf(GrahaOrder, t.Graha)))
        {
            sb.AppendLine($"・{ReadingMaster.GocharaTendencyPhrase(transit)} {TransitReadingMaster.DescribeGocharaPlanet(transit.Graha)}");
        }
        sb.AppendLine();

        AppendClosing(sb, "月運はアンタルダシャーの推移と月次のゴーチャラをもとにした月単位の目安です。気になる変化があれば、日運や個別鑑定であらためてご確認ください。");
        return sb.ToString().TrimEnd();
    }

    /// <inheritdoc />
    public string GenerateDaily(JyotishReading reading, Panchanga todayPanchanga)
    {
        ArgumentNullException.ThrowIfNull(reading);
        ArgumentNullException.ThrowIfNull(todayPanchanga);

        var sb = new StringBuilder();

        sb.AppendLine($"【{todayPanchanga.DateUtc:yyyy年M月d日}のパンチャンガ（日運）】");
        sb.AppendLine(TransitReadingMaster.PanchangaOverview);
        sb.AppendLine();

        sb.AppendLine($"・ヴァーラ（曜日）：{ReadingMaster.VaraJapaneseName(todayPanchanga.Vara)}");
        sb.AppendLine(TransitReadingMaster.VaraExplanation);
        // The paksha label is derived from the tithi index alone.
        sb.AppendLine($"・ティティ（月相）：第{todayPanchanga.TithiIndex}ティティ「{todayPanchanga.TithiName}」。{ReadingMaster.PakshaLabel(todayPanchanga.TithiIndex)}");
        sb.AppendLine(TransitReadingMaster.TithiExplanation);
        sb.AppendLine($"・ナクシャトラ（月の宿）：第{todayPanchanga.Nakshatra.Number}宿「{todayPanchanga.Nakshatra.JapaneseKana}（{todayPanchanga.Nakshatra.SanskritName}）」第{todayPanchanga.Nakshatra.Pada}パダ、支配星は{JyotishGlossary.JapaneseName(todayPanchanga.Nakshatra.RulingPlanet)}です。{ReadingMaster.NakshatraTrait(_master, todayPanchanga.Nakshatra.Number)}");
        sb.AppendLine(TransitReadingMaster.PanchangaNakshatraExplanation);
        sb.AppendLine($"・ヨーガ（暦の合成）：第{todayPanchanga.PanchangaYogaIndex}番「{todayPanchanga.PanchangaYogaName}」。");
        sb.AppendLine(TransitReadingMaster.PanchangaYogaExplanation);
        sb.AppendLine($"・カラナ：第{todayPanchanga.KaranaIndex}番「{todayPanchanga.KaranaName}」。");
        sb.AppendLine(TransitReadingMaster.KaranaExplanation);
        sb.AppendLine();

        // Without a natal Moon position, the whole overlap section, including the current dasha
        // note, is left out.
        var natalMoon = reading.Positions.FirstOrDefault(p => p.Graha == Graha.Moon);
        if (natalMoon is not null)
        {
            sb.AppendLine("【あなたの命式との重なり】");
            // Only the ruling planets are compared, so two different nakshatras with the same lord
            // still count as a match.
            if (natalMoon.Nakshatra.RulingPlanet == todayPanchanga.Nakshatra.RulingPlanet)
            {
                sb.AppendLine(string.Concat(
                    $"今日の月の宿の支配星は{JyotishGlossary.JapaneseName(todayPanchanga.Nakshatra.RulingPlanet)}で、あなたの出生時の月の宿" +
                    $"（第{natalMoon.Nakshatra.Number}宿「{natalMoon.Nakshatra.JapaneseKana}」）と同じ支配星です。",
                    "普段より自分の核となる性質が出やすい、あるいは意識しやすい日といえます。"));
            }
            else
            {
                sb.AppendLine(string.Concat(
                    $"あなたの出生時の月の宿は第{natalMoon.Nakshatra.Number}宿「{natalMoon.Nakshatra.JapaneseKana}」" +
                    $"（支配星：{JyotishGlossary.JapaneseName(natalMoon.Nakshatra.RulingPlanet)}）です。今日の宿とは支配星が異なり、",
                    "普段とは違う角度から物事を見るきっかけになりやすい日といえます。"));
            }

            // A null narrative for today's date at the chart's configured dasha depth simply adds
            // nothing.
            var dashaNote = ReadingMaster.CurrentDashaNarrative(_master, reading.VimshottariTimeline, todayPanchanga.DateUtc, reading.Chart.Settings.DashaDepth);
            if (dashaNote is not null)
            {
                sb.AppendLine(dashaNote);
            }
            sb.AppendLine();
        }

        AppendClosing(sb, "日運は一日ごとの暦の目安です。数日〜1ヶ月単位の判断には、月運・年運もあわせてご覧ください。");
        return sb.ToString().TrimEnd();
    }

    /// <summary>
    /// Writes the dasha section for [rangeStart, rangeEnd): the mahadasha lords with their themes,
    /// then the antardashas within them, with periodLabel (e.g. "2025年中に") used when more than one
    /// period must be described.
    /// </summary>
    private static void AppendActiveDashas(
        StringBuilder sb,
        JyotishReading reading,
        DateTimeOffset rangeStart,
        DateTimeOffset rangeEnd,
        string periodLabel,
        IJyotishMasterProvider master)
    {
        sb.AppendLine("【この期間のダシャー】");

        var active = new List<(DashaPeriod Md, DashaPeriod Ad)>();
        foreach (var md in reading.VimshottariTimeline.MahaDashaPeriods)
        {
            // Half-open overlap test: a period ending exactly at rangeStart, or starting exactly
            // at rangeEnd, is skipped, so a mahadasha ending on 2025-01-01T00:00Z is not counted
            // for the year 2025.
            if (md.EndUtc <= rangeStart || md.StartUtc >= rangeEnd)
            {
                continue;
            }
            // Children are filtered the same way, so only the antardashas that actually touch the
            // range are listed, not every child of an overlapping mahadasha.
            foreach (var ad in md.Children)
            {
                if (ad.EndUtc <= rangeStart || ad.StartUtc >= rangeEnd)
                {
                    continue;
                }
                active.Add((md, ad));
            }
        }

        // No overlap at all means the range lies outside the timeline, which the message describes
        // as birth to age 120.
        if (active.Count == 0)
        {
            sb.AppendLine("この期間はヴィムショッタリ・ダシャーの表示範囲（出生〜120歳）の外にあるため、該当するダシャーがありません。");
            sb.AppendLine();
            return;
        }

        // Distinct keeps first-seen order, so the lords follow timeline order; with two, the
        // sentence reads like "AからB期へ切り替わります", followed by one theme per lord.
        var mahaPeriods = active.Select(a => a.Md).Distinct().ToList();
        if (mahaPeriods.Count == 1)
        {
            sb.AppendLine($"マハーダシャー（大運）は{JyotishGlossary.JapaneseName(mahaPeriods[0].Lord)}期です。{ReadingMaster.DashaLordTheme(master, mahaPeriods[0].Lord)}");
        }
        else
        {
            sb.AppendLine($"マハーダシャー（大運）は{periodLabel}" + string.Join("から", mahaPeriods.Select(m => JyotishGlossary.JapaneseName(m.Lord))) + "期へ切り替わります。" +
                string.Join(" ", mahaPeriods.Select(m => $"{JyotishGlossary.JapaneseName(m.Lord)}期は{ReadingMaster.DashaLordTheme(master, m.Lord)}")));
        }

        // The printed antardasha dates are the period's full dates and are not clipped to the
        // requested range.
        if (active.Count == 1)
        {
            var (md, ad) = active[0];
            sb.AppendLine($"アンタルダシャー（副運）は{JyotishGlossary.JapaneseName(ad.Lord)}期（{ReadingMaster.FormatDate(ad.StartUtc)}〜{ReadingMaster.FormatDate(ad.EndUtc)}）です。{JyotishGlossary.JapaneseName(md.Lord)}の大きな流れの中に{JyotishGlossary.JapaneseName(ad.Lord)}の色が重なる時期です。");
        }
        else
        {
            sb.AppendLine($"アンタルダシャー（副運）は{periodLabel}次のように推移します。");
            // Each item names its parent mahadasha, so a switch between mahadashas inside the
            // range stays readable.
            foreach (var (md, ad) in active)
            {
                sb.AppendLine($"・{ReadingMaster.FormatDate(ad.StartUtc)}〜{ReadingMaster.FormatDate(ad.EndUtc)}：{JyotishGlossary.JapaneseName(md.Lord)}期の中の{JyotishGlossary.JapaneseName(ad.Lord)}期");
            }
        }
        sb.AppendLine();
    }

    /// <summary>
    /// Adds the default branding disclaimer first and then the period-specific note, which makes it
    /// the last section of every text.
    /// </summary>
    private static void AppendClosing(StringBuilder sb, string periodNote)
    {
        sb.AppendLine("【鑑定にあたって】");
        sb.AppendLine(JyotishPro.Application.Operations.JyotishBranding.DefaultProfile.Disclaimer);
        sb.AppendLine(periodNote);
    }

    /// <summary>
    /// Used only to order the monthly transit list; its array order sets the order in which the
    /// grahas are printed.
    /// </summary>
    private static readonly Graha[] GrahaOrder =
    [
        Graha.Sun,
        Graha.Moon,
        Graha.Mars,
        Graha.Mercury,
        Graha.Jupiter,
        Graha.Venus,
        Graha.Saturn,
        Graha.Rahu,
        Graha.Ketu,
    ];
}
