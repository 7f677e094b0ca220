/*
 * Turns a computed reading into ordered report lines under four section labels: a birth overview,
 * one summary line per major period, per-period detail with placement, theme, sub-periods and
 * related formed combinations, and Saturn transit episodes. BuildAll concatenates the four
 * builders in that fixed order. The transit section relies on ComputeSadeSatiEpisodes, which asks
 * the engine about one birthday per year, jumps past each episode it finds, then merges episodes
 * separated by short gaps. Dates are shown as local yyyy/MM/dd, and lengths as days divided by
 * 365.25.
 */
using FortuneKit.Application.Operations;
using JyotishPro.Core.Charting;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Services;

namespace JyotishPro.Application.Operations;

/// <summary>一生見取り図・一生ダシャー総覧・一生ダシャー各期・一生サデサティを
/// ReadingLineDto 列に組み立てる</summary>
public static class LifetimeReportLineBuilder
{
    /// <summary>一生見取り図</summary>
    public const string OverviewGroup = "一生見取り図";
    /// <summary>一生ダシャー総覧（1行/M期: 星名・期間・年数）</summary>
    public const string DashaSummaryGroup = "一生ダシャー総覧";
    /// <summary>一生ダシャー各期（MD1…MD9、配置・テーマ・AD・成立ヨーガ）</summary>
    public const string DashaPeriodsGroup = "一生ダシャー各期";
    /// <summary>一生サデサティ</summary>
    public const string SadeSatiGroup = "一生サデサティ";
    /// <summary>一生ダシャー期深読み</summary>
    public const string DashaDeepDiveGroup = "一生ダシャー期深読み";
    /// <summary>サデサティ算定の先読み年数</summary>
    public const int SadeSatiLookaheadYears = 100;

    /// <summary>一生見取り図からサデサティまでの全行を生成（流派ラベル付き）</summary>
    public static IReadOnlyList<ReadingLineDto> BuildAll(
        JyotishReading reading,
        IJyotishMasterProvider master,
        IJyotishEngine engine,
        string displayName,
        string rulesetLabel)
    {
        // The order of these AddRange calls is the order in which the sections appear in the
        // output.
        var lines = new List<ReadingLineDto>();
        lines.AddRange(BuildOverviewLines(reading, displayName, rulesetLabel));
        lines.AddRange(BuildDashaSummaryLines(reading));
        lines.AddRange(BuildDashaPeriodsLines(reading, master));
        lines.AddRange(BuildSadeSatiLines(engine, reading));
        return lines;
    }

    /// <summary>一生見取り図（流派ラベル付き）</summary>
    public static IReadOnlyList<ReadingLineDto> BuildOverviewLines(JyotishReading reading, string displayName, string rulesetLabel)
    {
        var c = reading.Chart;
        // First throws when no Moon position exists, so the reading must contain the Moon.
        var moon = reading.Positions.First(p => p.Graha == Graha.Moon);
        var formed = reading.Yogas.Where(y => y.IsFormed).ToList();
        // For two formed yogas named A and B this gives "成立ヨーガは全2件: 1. A 2. B", numbered in list
        // order.
        string yogaSummary = formed.Count > 0
            ? $"成立ヨーガは全{formed.Count}件: " + string.Join(" ", formed.Select((y, i) => $"{i + 1}. {y.Name}"))
            : "成立している主要ヨーガはありません。";
        return new List<ReadingLineDto>
        {
            new(OverviewGroup, "氏名", displayName, ""),
            new(OverviewGroup, "出生日時", $"{c.BirthData.Year}/{c.BirthData.Month:00}/{c.BirthData.Day:00} {c.BirthData.Hour:00}:{c.BirthData.Minute:00}", ""),
            new(OverviewGroup, "出生地", c.BirthData.PlaceName, ""),
            new(OverviewGroup, "流派", rulesetLabel, ""),
            new(OverviewGroup, "ラグナ", JyotishGlossary.JapaneseName(c.AscendantRashi) + " " + DegreeText(c.AscendantDegreeInRashi), ""),
            new(OverviewGroup, "月のナクシャトラ", $"第{moon.Nakshatra.Number}宿 {moon.Nakshatra.SanskritName}（{moon.Nakshatra.JapaneseKana}）第{moon.Nakshatra.Pada}パダ", ""),
            new(OverviewGroup, "成立している主要ヨーガ", yogaSummary, "各期との関連はマハーダシャー各期の章をご覧ください。"),
        };
    }

    /// <summary>一生ダシャー総覧（1行/M期）</summary>
    public static IReadOnlyList<ReadingLineDto> BuildDashaSummaryLines(JyotishReading reading)
    {
        var lines = new List<ReadingLineDto>();
        // Numbering follows timeline order and starts at 1, because idx is incremented before it
        // is used.
        int idx = 0;
        foreach (var md in reading.VimshottariTimeline.MahaDashaPeriods)
        {
            idx++;
            lines.Add(new ReadingLineDto(DashaSummaryGroup,
                $"第{idx}期：{JyotishGlossary.JapaneseName(md.Lord)}",
                $"{Dt(md.StartUtc)} ～ {Dt(md.EndUtc)}",
                YearsText(md.StartUtc, md.EndUtc)));
        }
        return lines;
    }

    /// <summary>一生ダシャー各期（MD1…MD9。配置室・品位・テーマ・AD一覧・成立ヨーガ要約）</summary>
    public static IReadOnlyList<ReadingLineDto> BuildDashaPeriodsLines(JyotishReading reading, IJyotishMasterProvider master)
    {
        var lines = new List<ReadingLineDto>();
        int idx = 0;
        foreach (var maha in reading.VimshottariTimeline.MahaDashaPeriods)
        {
            idx++;
            // FirstOrDefault lets a missing position or dignity show "-" or an empty note instead
            // of throwing.
            var lordPos = reading.Positions.FirstOrDefault(p => p.Graha == maha.Lord);
            var lordDignity = reading.Dignities.FirstOrDefault(d => d.Graha == maha.Lord);
            int? lordHouse = lordPos is null ? null : ChartGeometry.HouseOfRashi(lordPos.Rashi, reading.Chart);
            lines.Add(new ReadingLineDto(DashaPeriodsGroup, $"MD{idx}",
                JyotishGlossary.JapaneseName(maha.Lord) + "（" + JyotishGlossary.ShortCode(maha.Lord) + "）",
                $"{Dt(maha.StartUtc)} ～ {Dt(maha.EndUtc)}（{YearsText(maha.StartUtc, maha.EndUtc)}）"));
            lines.Add(new ReadingLineDto(DashaPeriodsGroup, $"MD{idx}:配置",
                lordPos is null || lordHouse is null ? "-" : $"{JyotishGlossary.JapaneseName(lordPos.Rashi)} 第{lordHouse}室",
                lordDignity is null ? "" : "品位: " + JyotishGlossary.JapaneseName(lordDignity.Status)));
            lines.Add(new ReadingLineDto(DashaPeriodsGroup, $"MD{idx}:テーマ",
                DashaLordTheme(master, maha.Lord),
                ""));
            // Each sub-period gets its own line under the same MD key, in the order held in
            // Children.
            foreach (var antar in maha.Children)
            {
                lines.Add(new ReadingLineDto(DashaPeriodsGroup, $"MD{idx}:AD",
                    JyotishGlossary.JapaneseName(antar.Lord), Dt(antar.StartUtc) + " ～ " + Dt(antar.EndUtc)));
            }
            // Relatedness is an ordinal substring test for the lord's Japanese name in the yoga's
            // condition text, so the result depends on how that summary is worded.
            var related = reading.Yogas.Where(y => y.IsFormed && y.ConditionSummary.Contains(JyotishGlossary.JapaneseName(maha.Lord), StringComparison.Ordinal)).ToList();
            lines.Add(new ReadingLineDto(DashaPeriodsGroup, $"MD{idx}:ヨーガ",
                related.Count > 0 ? string.Join("、", related.Select(y => y.Name)) : "この期の支配星が条件に含まれる成立ヨーガはありません。",
                ""));
        }
        return lines;
    }

    /// <summary>一生サデサティ（各期を1行ずつ。該当がなければ「該当なし」の1行）</summary>
    public static IReadOnlyList<ReadingLineDto> BuildSadeSatiLines(IJyotishEngine engine, JyotishReading reading)
    {
        var episodes = ComputeSadeSatiEpisodes(engine, reading, lookaheadYears: SadeSatiLookaheadYears);
        var b = reading.Chart.BirthData;
        // Birth time is taken at offset zero, and ages below are measured from it.
        var birthAt = new DateTimeOffset(b.Year, b.Month, b.Day, b.Hour, b.Minute, 0, TimeSpan.Zero);
        var lines = new List<ReadingLineDto>();
        foreach (var (start, end) in episodes)
        {
            // The age is truncated. For example, a start 10,000 days after birth gives 27.38,
            // shown as 27.
            int startAge = (int)((start - birthAt).TotalDays / 365.25);
            lines.Add(new ReadingLineDto(SadeSatiGroup, $"サデサティ期（満{startAge}歳頃）",
                Dt(start) + " ～ " + Dt(end),
                "上昇・ピーク・下降の3局面全体の期間です。"));
        }
        // An empty result still yields one explanatory line, so the section is never blank.
        if (lines.Count == 0)
        {
            lines.Add(new ReadingLineDto(SadeSatiGroup, "該当なし",
                $"出生から{SadeSatiLookaheadYears}年間の範囲で、誕生日を基準にした年単位のサンプリングでは該当が見つかりませんでした。", ""));
        }
        return lines;
    }

    /// <summary>年単位の誕生日サンプリングでSadeSatiの連続エピソードを算定し、終了時刻も返す</summary>
    public static IReadOnlyList<(DateTimeOffset StartUtc, DateTimeOffset EndUtc)> ComputeSadeSatiEpisodes(
        IJyotishEngine engine, JyotishReading reading, int lookaheadYears)
    {
        var b = reading.Chart.BirthData;
        var birthAt = new DateTimeOffset(b.Year, b.Month, b.Day, b.Hour, b.Minute, 0, TimeSpan.Zero);
        var episodes = new List<(DateTimeOffset Start, DateTimeOffset End)>();
        var seen = new HashSet<DateTimeOffset>();
        // n advances inside the body, either by one year or by jumping past a found episode.
        for (int n = 0; n <= lookaheadYears;)
        {
            var probe = birthAt.AddYears(n);
            // One engine call per probe, at that year's birthday.
            var status = engine.ComputeSadeSati(reading, probe);
            if (status.IsActive && status.OverallStartUtc is { } eStart)
            {
                // A missing end falls back to the start, which records a zero-length episode.
                var eEnd = status.OverallEndUtc ?? eStart;
                // The set drops an episode whose start was already recorded from an earlier probe.
                if (seen.Add(eStart))
                {
                    episodes.Add((eStart, eEnd));
                }
                // Skips to the first whole year after the episode ends. An end 7,400 days after
                // birth gives 20.26, which rounds up to 21, plus 1 makes 22. Max keeps the loop
                // moving forward by at least one year.
                int endAge = (int)Math.Ceiling((eEnd - birthAt).TotalDays / 365.25) + 1;
                n = Math.Max(n + 1, endAge);
                continue;
            }
            n++;
        }
        var merged = new List<(DateTimeOffset Start, DateTimeOffset End)>();
        foreach (var ep in episodes.OrderBy(p => p.Start))
        {
            // Episodes sorted by start merge when the next one begins within 500 days of the
            // previous end. For example, a gap of 400 days merges them, and the merged episode
            // keeps the later of the two ends.
            if (merged.Count > 0 && (ep.Start - merged[^1].End).TotalDays <= 500)
            {
                merged[^1] = (merged[^1].Start, ep.End > merged[^1].End ? ep.End : merged[^1].End);
            }
            else
            {
                merged.Add(ep);
            }
        }
        return merged;
    }

    private static string DashaLordTheme(IJyotishMasterProvider master, Graha lord)
        => master.DashaLordThemes.FirstOrDefault(d => d.GrahaNo == (int)lord + 1)?.Description ?? "この時期のテーマは準備中です。";

    private static string DegreeText(double degreeInRashi) => $"{degreeInRashi:0.0}°";
    /// <summary>
    /// ToLocalTime uses the host's time zone, so the shown date can differ from the UTC date.
    /// </summary>
    private static string Dt(DateTimeOffset t) => t.ToLocalTime().ToString("yyyy/MM/dd");
    /// <summary>
    /// For example, 7,305 days gives "20.0年".
    /// </summary>
    private static string YearsText(DateTimeOffset start, DateTimeOffset end) => $"{(end - start).TotalDays / 365.25:0.0}年";
}
