/*
 * Turns a reading's dasha tree and a series of engine samples into a dated list of changes after
 * fromUtc up to toUtc. Dasha boundaries come directly from period start times. Sade Sati phase
 * switches and sign moves are found by sampling the engine every 30 days and comparing each sample
 * with the one before it. All events pass one final window filter and are sorted by date, then by
 * a set category rank.
 */
using JyotishPro.Core.Domain;
using JyotishPro.Core.Services;

namespace JyotishPro.Application.Operations;

/// <summary>未来鑑定書の「次の変化タイムライン」生成器。</summary>
public static class JyotishChangeTimelineBuilder
{
    /// <summary>ゴーチャラのサンプリング間隔（日）。</summary>
    public const int SampleStepDays = 30;

    /// <summary>ゴーチャラの星座移動を追うグラハ（木星・土星・ラーフ・ケートゥ）。</summary>
    public static readonly IReadOnlyList<Graha> MajorTransitGrahas = [Graha.Jupiter, Graha.Saturn, Graha.Rahu, Graha.Ketu];

    public static IReadOnlyList<JyotishChangeEvent> Build(
        IJyotishEngine engine,
        JyotishReading reading,
        DateTimeOffset fromUtc,
        DateTimeOffset toUtc)
    {
        ArgumentNullException.ThrowIfNull(engine);
        ArgumentNullException.ThrowIfNull(reading);

        var events = new List<JyotishChangeEvent>();
        // An empty or reversed window returns an empty list before the engine is ever called.
        if (toUtc <= fromUtc)
        {
            return events;
        }

        // 1) ダシャー境界（マハーダシャー／アンタルダシャー／プラティアンタルダシャー）。
        foreach (var maha in reading.VimshottariTimeline.MahaDashaPeriods)
        {
            // Each level is checked on its own: a child period whose start falls in the window is
            // added even when its parent started earlier.
            AddDashaBoundary(events, "マハーダシャー", maha, parent: null, fromUtc, toUtc);
            foreach (var antara in maha.Children)
            {
                AddDashaBoundary(events, "アンタルダシャー", antara, parent: maha, fromUtc, toUtc);
                foreach (var prati in antara.Children)
                {
                    AddDashaBoundary(events, "プラティアンタルダシャー", prati, parent: antara, fromUtc, toUtc);
                }
            }
        }

        // 2) サデサティ相位の切り替わり（ウィンドウ開始時点の相位を基準に、変化点だけ記録）。
        SadeSatiPhase? lastPhase = null;
        var lastTransitByGraha = new Dictionary<Graha, Rashi>();
        var sampleAt = fromUtc;

        // The first sample only seeds lastPhase and lastTransitByGraha, so a state already in
        // force at fromUtc is never reported as a change.
        bool first = true;
        while (true)
        {
            var status = engine.ComputeSadeSati(reading, sampleAt);
            if (!first && lastPhase is { } prev && prev != status.Phase)
            {
                // The engine's phase start is used when it lies in the window. Otherwise the
                // sample time is used, which can lag the real switch by up to 30 days.
                var changeAt = status.PhaseStartUtc is { } started && started > fromUtc && started <= toUtc
                    ? started
                    : sampleAt;
                events.Add(new JyotishChangeEvent(
                    changeAt,
                    "サデサティ",
                    $"サデサティが{JyotishGlossary.JapaneseName(status.Phase)}へ切り替わり",
                    status.Phase == SadeSatiPhase.None
                        ? "サデサティ期間が終了"
                        : "既存のサデサティ判定（土星の月からの相対位置）による区分です。"));
            }
            lastPhase = status.Phase;

            // 3) ゴーチャラの星座移動（サンプリング間隔ベース）。
            var gochara = engine.ComputeGochara(reading, sampleAt);
            foreach (var graha in MajorTransitGrahas)
            {
                var transit = gochara.Transits.FirstOrDefault(t => t.Graha == graha);
                if (transit is null)
                {
                    continue;
                }

                // TryGetValue covers a graha missing from earlier samples: its first appearance
                // only records its sign.
                if (!first && lastTransitByGraha.TryGetValue(graha, out var prevRashi) && prevRashi != transit.TransitingRashi)
                {
                    events.Add(new JyotishChangeEvent(
                        sampleAt,
                        "ゴーチャラ",
                        $"{JyotishGlossary.JapaneseName(graha)}のゴーチャラが{JyotishGlossary.JapaneseName(transit.TransitingRashi)}へ移動",
                        $"出生の月から見て第{transit.HouseFromMoon}室（{transit.Tendency}の傾向）。サンプリング基準のため、実際の星座入り日とは数日〜数週間ずれることがあります。"));
                }

                lastTransitByGraha[graha] = transit.TransitingRashi;
            }

            first = false;

            // Example: a window from Jan 1 to Mar 15 samples Jan 1, Jan 31, Mar 2 and then Mar 15,
            // because the step past toUtc is clamped. Breaking only after sampling toUtc means the
            // end is always checked and the loop always ends.
            if (sampleAt >= toUtc)
            {
                break;
            }

            sampleAt = sampleAt.AddDays(SampleStepDays);
            if (sampleAt > toUtc)
            {
                sampleAt = toUtc;
            }
        }

        // Keeps dates after fromUtc up to and including toUtc. Events on the same date are ranked
        // mahadasha, antardasha, pratyantardasha, Sade Sati, then gochara.
        return events
            .Where(e => e.Date > fromUtc && e.Date <= toUtc)
            .OrderBy(e => e.Date)
            .ThenBy(e => CategoryOrder(e.Category))
            .ToList();
    }

    private static void AddDashaBoundary(
        List<JyotishChangeEvent> events,
        string category,
        DashaPeriod period,
        DashaPeriod? parent,
        DateTimeOffset fromUtc,
        DateTimeOffset toUtc)
    {
        // The start must be after fromUtc and no later than toUtc. A period starting exactly at
        // fromUtc is already running, so it is skipped.
        if (period.StartUtc <= fromUtc || period.StartUtc > toUtc)
        {
            return;
        }

        var title = parent is null
            ? $"{category}が{JyotishGlossary.JapaneseName(period.Lord)}期へ切り替わり"
            : $"{JyotishGlossary.JapaneseName(parent.Lord)}期の中で{category}が{JyotishGlossary.JapaneseName(period.Lord)}期へ切り替わり";
        var detail = $"{Dt(period.StartUtc)} 〜 {Dt(period.EndUtc)}";
        events.Add(new JyotishChangeEvent(period.StartUtc, category, title, detail));
    }

    private static int CategoryOrder(string category) => category switch
    {
        "マハーダシャー" => 0,
        "アンタルダシャー" => 1,
        "プラティアンタルダシャー" => 2,
        "サデサティ" => 3,
        "ゴーチャラ" => 4,
        _ => 9,
    };

    /// <summary>
    /// Formats in the machine's local time zone, so the day shown can differ from the UTC date.
    /// </summary>
    private static string Dt(DateTimeOffset t) => t.ToLocalTime().ToString("yyyy年M月d日");
}
