/*
 * Computes one birth chart under every profile the catalog returns and turns each reading into
 * display labels: lagna, Moon, Sun, planet grid, first and current maha dasha. Compare walks the
 * profiles in catalog order and keeps the first finished Entry as the baseline. Diff then compares
 * each later row's labels against that baseline. Nothing is written back; the caller only receives
 * the rows.
 */
using JyotishPro.Core.Dasha;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Services;
using JyotishPro.Rulesets;

namespace JyotishPro.Application.Operations;

/// <summary>同じ出生データを流派プロファイル別に並べた算出値の比較表を作る純粋ビルダー。</summary>
/// <remarks>
/// <para>表示用の機能であり、どのプロファイルを採用するかの意思決定は鑑定者が行う。本クラスは算出と整形のみ行い、
/// DBへ反映しない。</para>
/// <para>基準列は与えられた <see cref="IRulesetCatalog.GetAll"/> の先頭。
/// 差分メモは「基準との差分なし」または <c>差分: …</c> で返し、判定文を創作しない。</para>
/// <para>現行ダシャーの判定は <see cref="VimshottariCalculator.FindActive"/> に委ねる。</para>
/// </remarks>
public static class RuleSetComparisonBuilder
{
    /// <summary>既定プロファイルのセットをすべて算出し、表の行を返す。先頭が基準列（差分判定の比較対象）。</summary>
    /// <param name="engine">天文暦エンジン。</param>
    /// <param name="catalog">流派プロファイルのカタログ（既定セットは呼出側で渡す＝フィクスチャは別セットを渡せる）。</param>
    /// <param name="birth">比較対象の出生データ。</param>
    /// <param name="asOfUtc">「現在」時刻（null なら UtcNow）。算出と FindActive の双方へそのまま渡す。</param>
    public static IReadOnlyList<Entry> Compare(
        IJyotishEngine engine,
        IRulesetCatalog catalog,
        BirthData birth,
        DateTimeOffset? asOfUtc = null)
    {
        ArgumentNullException.ThrowIfNull(engine);
        ArgumentNullException.ThrowIfNull(catalog);
        ArgumentNullException.ThrowIfNull(birth);

        // The instant is fixed once so every profile is calculated and matched against the same
        // moment. Otherwise rows could disagree only because UtcNow moved during the loop.
        var now = asOfUtc ?? DateTimeOffset.UtcNow;
        var entries = new List<Entry>();
        Entry? baseline = null;

        foreach (var profile in catalog.GetAll())
        {
            // Settings are copied field by field from the profile, so rows differ only through the
            // profile's own values.
            var settings = new ChartSettings(
                profile.RulesetId,
                profile.Ayanamsa,
                profile.Node,
                profile.PrimaryHouseSystem,
                profile.ShowBhavaChalitSupplement,
                profile.ChartStyle,
                profile.DashaDepth,
                profile.ApplyManglikDosha);
            var reading = engine.Calculate(birth, settings, now);

            // The degree is formatted to one decimal. Diff compares these formatted strings, so
            // two profiles whose degrees round to the same text count as equal.
            var lagna = $"{JyotishGlossary.JapaneseName(reading.Chart.AscendantRashi)}（{reading.Chart.AscendantDegreeInRashi:F1}度）";
            var moon = Point(reading, Graha.Moon);
            var sun = Point(reading, Graha.Sun);
            // 全9星を星の順に「短コード:ラーシ和名」で連結
            var grid = string.Join("／", reading.Positions
                .OrderBy(p => (int)p.Graha)
                .Select(p => $"{JyotishGlossary.ShortCode(p.Graha)}:{JyotishGlossary.JapaneseName(p.Rashi)}"));

            // An empty maha dasha list yields "-" rather than failing. The start date is converted
            // to the server's local time before formatting.
            var firstPeriod = reading.VimshottariTimeline.MahaDashaPeriods.FirstOrDefault();
            var firstMdLabel = firstPeriod is null
                ? "-"
                : $"{JyotishGlossary.JapaneseName(firstPeriod.Lord)}期（{firstPeriod.StartUtc.ToLocalTime():yyyy/M/d}〜）";

            // When FindActive finds no period covering now, the label falls back to "-".
            var active = VimshottariCalculator.FindActive(reading.VimshottariTimeline, now);
            var currentMdLabel = active is null ? "-" : JyotishGlossary.JapaneseName(active.Value.Maha.Lord) + "期";

            // baseline is null only on the first pass, so the first row's memo is always the
            // baseline marker and no comparison runs for it.
            var difference = Diff([
                ("ラグナ", lagna, baseline?.LagnaLabel),
                ("月", moon, baseline?.MoonLabel),
                ("太陽", sun, baseline?.SunLabel),
                ("惑星の星座", grid, baseline?.PlanetGridLabel),
                ("最初のマハーダシャー", firstMdLabel, baseline?.FirstMahaDashaLabel),
                ("現行マハーダシャー", currentMdLabel, baseline?.CurrentMahaDashaLabel),
            ], baseline is null);

            var axis = $"アヤナームシャ: {JyotishGlossary.JapaneseName(profile.Ayanamsa)}／チャート様式: {JyotishGlossary.JapaneseName(profile.ChartStyle)}";

            var entry = new Entry(
                profile.RulesetId,
                profile.DisplayName,
                axis,
                profile.Description,
                lagna,
                moon,
                sun,
                grid,
                firstMdLabel,
                currentMdLabel,
                difference);
            entries.Add(entry);
            // This assignment must follow Diff, so the first row is never compared with itself.
            // ??= keeps the first entry for all later rows.
            baseline ??= entry;
        }

        return entries;
    }

    private static string Point(JyotishReading reading, Graha graha)
    {
        // First throws if the reading has no position for the requested graha.
        var position = reading.Positions.First(p => p.Graha == graha);
        return $"{JyotishGlossary.JapaneseName(position.Rashi)}・第{position.Nakshatra.Number}宿 {position.Nakshatra.JapaneseKana}";
    }

    /// <summary>基準との差分メモ。値が基準と異なる項目名を並べて返す。</summary>
    private static string Diff(IReadOnlyList<(string Axis, string Value, string? BaselineValue)> checks, bool isBaseline)
    {
        if (isBaseline)
        {
            return "比較基準";
        }

        // Checks with no baseline value are skipped, and changed axis names keep their listed
        // order. For example, if only lagna and Moon differ, the memo is "差分: ラグナ・月".
        var changed = checks.Where(c => c.BaselineValue is not null && c.Value != c.BaselineValue).Select(c => c.Axis).ToList();
        return changed.Count == 0 ? "基準との差分なし" : "差分: " + string.Join("・", changed);
    }

    /// <summary>流派プロファイル1件ぶんの算出値（表の1行）。</summary>
    public sealed record Entry(
        string RulesetId,
        string DisplayName,
        string AxisSummary,
        string Description,
        string LagnaLabel,
        string MoonLabel,
        string SunLabel,
        string PlanetGridLabel,
        string FirstMahaDashaLabel,
        string CurrentMahaDashaLabel,
        string DifferenceMemo);
}
