/*
 * Builds the report rows for the Dasha life timeline overlay and for three guide chapters.
 * ComputeSaturnSegments samples Saturn's transit once a year from the timeline start and merges
 * consecutive samples in the same sign into segments. BuildOverlaySummaryLines turns those
 * segments and the Sade Sati episodes it is given into summary rows. The guide builders read only
 * master data, and the domain builder also uses the reading's chart and positions. All methods are
 * static and keep no state between calls.
 */
using FortuneKit.Application.Operations;
using JyotishPro.Core.Charting;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Dasha;
using JyotishPro.Core.Domain.Master;
using JyotishPro.Core.Services;

namespace JyotishPro.Application.Operations;

/// <summary>
/// ダシャー人生年表へ、既存判定結果（サデサティ期間・ゴーチャラ）を重ね合わせるための派生データ生成。
/// </summary>
public static class DashaGocharaOverlayBuilder
{
    /// <summary>帳票上の表題（重ね年表1行目）。示唆的な表現を避け、計算結果の対比として淡々と示す。</summary>
    public const string OverlayGroup = "ダシャーゴーチャラ重ね年表";

    /// <summary>ダシャー全9種の解説章の独立グループ名。</summary>
    public const string DashaGuideGroup = "ダシャー完全ガイド";

    /// <summary>ヨーガ全23種の解説章の独立グループ名。</summary>
    public const string YogaGuideGroup = "ヨーガ完全ガイド";

    /// <summary>12の室と全9天体のクロスリファレンス章の独立グループ名。</summary>
    public const string DomainReadingGroup = "領域リーディング";

    /// <summary>土星ゴーチャラのサンプリング間隔（年）。</summary>
    public const int SaturnSampleStepYears = 1;

    /// <summary>
    /// 土星のゴーチャラ（月から見たハウス位置と傾向）を年単位でサンプリングし、同じ星座に留まる期間を1区間にまとめる。
    /// どのハウスを「吉」と当てるかは受け取り側が解釈を持つ。
    /// </summary>
    public static IReadOnlyList<SaturnOverlaySegment> ComputeSaturnSegments(
        IJyotishEngine engine, JyotishReading reading,
        DateTimeOffset timelineStart, DateTimeOffset timelineEnd)
    {
        ArgumentNullException.ThrowIfNull(engine);
        ArgumentNullException.ThrowIfNull(reading);
        var segments = new List<SaturnOverlaySegment>();
        // An empty or reversed range yields an empty list and never calls the engine.
        if (timelineEnd <= timelineStart) return segments;
        // The year count is rounded up so the last sample can reach timelineEnd. For example, 517
        // days gives 1.415, rounded up to 2, so samples fall at +0 and +1 years, then +2 years is
        // clamped to the end.
        int span = (int)Math.Ceiling((timelineEnd - timelineStart).TotalDays / 365.25);
        SaturnOverlaySegment? cur = null;
        for (int i = 0; i <= span; i++)
        {
            var asOf = timelineStart.AddYears(i);
            // Clamping makes the final sample land exactly on timelineEnd, not past it.
            if (asOf > timelineEnd) asOf = timelineEnd;
            // When the engine reports no Saturn transit, that year is skipped. The open segment
            // stays open, so a gap does not split it.
            var saturn = engine.ComputeGochara(reading, asOf).Transits.FirstOrDefault(t => t.Graha == Graha.Saturn);
            if (saturn is not null)
            {
                // 連続する Rashi（土星が星座を変えない限り不変）を1区間にまとめる
                if (cur is not null && cur.Rashi == saturn.TransitingRashi)
                {
                    // Only End moves forward to this sample. Because sampling is yearly, a sign
                    // change between two samples shows up at the later sample.
                    cur = cur with { End = asOf };
                }
                else
                {
                    if (cur is not null) segments.Add(cur);
                    // A new segment starts and ends at this sample. Its house and tendency come
                    // from this first sample only.
                    cur = new SaturnOverlaySegment(asOf, asOf, saturn.TransitingRashi, saturn.HouseFromMoon, saturn.Tendency);
                }
            }
            // Stops after the clamped end sample so timelineEnd is not sampled again.
            if (asOf >= timelineEnd) break;
        }
        // The segment still open when the loop ends would otherwise be dropped.
        if (cur is not null) segments.Add(cur);
        return segments;
    }

    /// <summary>重ね年表の要約（サデサティ期間・土星ゴーチャラ区間）を帳票行に整形する。</summary>
    public static IReadOnlyList<ReadingLineDto> BuildOverlaySummaryLines(
        IReadOnlyList<(DateTimeOffset Start, DateTimeOffset End)> sadeSatiEpisodes,
        IReadOnlyList<SaturnOverlaySegment> saturnSegments,
        DateTimeOffset timelineStart)
    {
        var lines = new List<ReadingLineDto>
        {
            new(OverlayGroup, "この図について", "ダシャー人生年表に、既存のサデサティ判定・ゴーチャラ判定を重ねた独自の可視化です。特定の流派に固有の図法ではありません。", ""),
        };

        if (sadeSatiEpisodes.Count == 0)
        {
            lines.Add(new(OverlayGroup, "サデサティ期間", "出生から100年間の範囲では、誕生日を基準にした年単位のサンプリングでは該当が見つかりませんでした。", ""));
        }
        else
        {
            int i = 0;
            foreach (var ep in sadeSatiEpisodes)
            {
                i++;
                // Age is the elapsed days divided by 365.25, truncated. For example, 12,000 days
                // gives 32.85, which is shown as 32.
                int ageYears = (int)((ep.Start - timelineStart).TotalDays / 365.25);
                // サデサティを「吉/凶」のタグで語らない（流派の多様性・中立性）。
                lines.Add(new(OverlayGroup, $"サデサティ期{i}（満{ageYears}歳頃）", Dt(ep.Start) + " ～ " + Dt(ep.End), ""));
            }
        }

        // Only the exact strings 順調 and 注意 are counted, so any other tendency value falls into
        // neither total.
        var smooth = saturnSegments.Count(s => s.Tendency == "順調");
        var caution = saturnSegments.Count(s => s.Tendency == "注意");
        // タグでなく説明文へ事実を記す（流派ごとに吉凶の解釈が異なるため）
        lines.Add(new(OverlayGroup, "土星ゴーチャラの傾向内訳",
            $"生涯を通じて「順調」の傾向が{smooth}区間、「注意」の傾向が{caution}区間",
            "月から見たハウス位置による既存のゴーチャラ判定（吉ハウス表）に基づく区間数です。"));
        return lines;
    }

    /// <summary>全9種のダシャーマスターから、各ダシャーにつき解説章の 2 行を組み立てる。</summary>
    public static IReadOnlyList<ReadingLineDto> BuildDashaGuideBaseLines(IJyotishMasterProvider master)
    {
        ArgumentNullException.ThrowIfNull(master);
        var lines = new List<ReadingLineDto>();
        foreach (var lord in VimshottariCalculator.Order)
        {
            // Master numbering is the enum value plus one. A lord with no master row gets "-" and
            // a placeholder description, but still gets both rows.
            var m = master.DashaLordThemes.FirstOrDefault(d => d.GrahaNo == (int)lord + 1);
            lines.Add(new(DashaGuideGroup, JyotishGlossary.JapaneseName(lord) + "期",
                m is null ? "-" : $"標準期間 {m.DashaYears}年", m?.Theme ?? ""));
            lines.Add(new(DashaGuideGroup, JyotishGlossary.JapaneseName(lord) + "期:概説",
                m?.Description ?? "この時期のテーマは準備中です。", ""));
        }
        return lines;
    }

    /// <summary>ヨーガマスターから全23種の条件行を番号順に列挙する。</summary>
    public static IReadOnlyList<ReadingLineDto> BuildYogaGuideBaseLines(IJyotishMasterProvider master)
    {
        ArgumentNullException.ThrowIfNull(master);
        var lines = new List<ReadingLineDto>();
        // Rows come out sorted by No, whatever order the master list holds.
        foreach (var r in master.YogaConditions.OrderBy(r => r.No))
        {
            lines.Add(new(YogaGuideGroup, $"{r.No}. {r.YogaName}", r.Category, r.ConditionExpression));
        }
        return lines;
    }

    /// <summary>
    /// 12の室それぞれに在住惑星と室主（ルーラ）を対応させた独立章。
    /// 帳票上の章名は「領域リーディング」。
    /// </summary>
    public static IReadOnlyList<ReadingLineDto> BuildDomainReadingLines(JyotishReading reading, IJyotishMasterProvider master)
    {
        ArgumentNullException.ThrowIfNull(reading);
        ArgumentNullException.ThrowIfNull(master);
        var lines = new List<ReadingLineDto>();
        var chart = reading.Chart;
        for (int house = 1; house <= 12; house++)
        {
            var rashi = ChartGeometry.RashiOfHouse(house, chart);
            var houseMaster = master.HouseMasters.FirstOrDefault(h => h.HouseNo == house);
            // The sign is matched to its master row by enum value plus one, as with the Dasha
            // lords.
            var rashiMaster = master.RashiMasters.FirstOrDefault(r => r.RashiNo == (int)rashi + 1);
            // The ruler is parsed from the master's RulingPlanet text, so a missing master row
            // leaves the house without a lord.
            var lord = rashiMaster is not null ? MasterTextParsing.ParseGraha(rashiMaster.RulingPlanet) : (Graha?)null;
            // A planet occupies this house when the house of its sign equals the loop's house
            // number.
            var occupants = reading.Positions.Where(p => ChartGeometry.HouseOfRashi(p.Rashi, chart) == house)
                .Select(p => p.Graha).ToList();
            var occupantsText = occupants.Count > 0 ? string.Join("・", occupants.Select(g => JyotishGlossary.JapaneseName(g))) : "在住惑星なし";
            var title = houseMaster is not null ? $"第{house}室：{houseMaster.JapaneseName}" : $"第{house}室";
            lines.Add(new(DomainReadingGroup, title,
                $"{JyotishGlossary.JapaneseName(rashi)}　在住：{occupantsText}　室主：{(lord is Graha l ? JyotishGlossary.JapaneseName(l) : "-")}",
                houseMaster is not null ? $"（{houseMaster.Karakatva}）{houseMaster.Description}" : "この室の意味は準備中です。"));
            // The ruler-placement row is added only when the ruler is known and has a position in
            // the reading.
            if (lord is Graha lordGraha)
            {
                var lordPos = reading.Positions.FirstOrDefault(p => p.Graha == lordGraha);
                if (lordPos is not null)
                {
                    var lordHouse = ChartGeometry.HouseOfRashi(lordPos.Rashi, chart);
                    lines.Add(new(DomainReadingGroup, $"第{house}室:室主の配置",
                        $"室主{JyotishGlossary.JapaneseName(lordGraha)}は{JyotishGlossary.JapaneseName(lordPos.Rashi)}（第{lordHouse}室）に在住",
                        $"この領域のテーマは、室主の在住先である第{lordHouse}室の状況とあわせて読むと理解が深まります。"));
                }
            }
        }
        return lines;
    }

    /// <summary>
    /// Converts to the local time zone before formatting, so near midnight the printed date can
    /// differ from the date in the stored offset.
    /// </summary>
    private static string Dt(DateTimeOffset t) => t.ToLocalTime().ToString("yyyy/MM/dd");
}
