/*
 * Turns the Moon's sidereal longitude at birth into nine consecutive major periods, each split
 * into nine sub-periods whose lengths are proportional to each lord's share of the 120-year cycle.
 * BuildTimeline backdates the first major period by the part already elapsed at birth, then walks
 * a cursor forward. BuildChildren repeats that walk one level down, dropping branches that ended
 * before birth. FindActive then descends the finished tree using half-open intervals.
 */
using JyotishPro.Core.Domain;

namespace JyotishPro.Core.Dasha;

/// <summary>
/// Vimshottari Dasha の展開器。月のシデリアル黄経から Maha/Antar/Pratyantar の3階層タイムラインを構築する。
/// </summary>
public static class VimshottariCalculator
{
    /// <summary>
    /// ヴィムショッタリ・ダシャーの支配惑星順。27ナクシャトラに対し9惑星が順に循環する(1周120年)。
    /// </summary>
    public static readonly IReadOnlyList<Graha> Order = new[]
    {
        Graha.Ketu, Graha.Venus, Graha.Sun, Graha.Moon, Graha.Mars,
        Graha.Rahu, Graha.Jupiter, Graha.Saturn, Graha.Mercury,
    };

    /// <summary>各惑星のフル期間(年)。合計120年。</summary>
    public static readonly IReadOnlyDictionary<Graha, double> FullYears = new Dictionary<Graha, double>
    {
        [Graha.Ketu] = 7, [Graha.Venus] = 20, [Graha.Sun] = 6, [Graha.Moon] = 10, [Graha.Mars] = 7,
        [Graha.Rahu] = 18, [Graha.Jupiter] = 16, [Graha.Saturn] = 19, [Graha.Mercury] = 17,
    };

    private const double DaysPerYear = 365.25;

    /// <summary>
    /// 誕生時刻と Moon のシデリアル黄経からタイムラインを構築する。
    /// Moon のナクシャトラ内経過割合から誕生時点の Maha Dasha 残期間を求め、経過分だけ誕生前に遡った起点から9期間を展開する。
    /// </summary>
    public static DashaTimeline BuildTimeline(double moonSiderealLongitude, DateTimeOffset birthUtc, DashaDisplayDepth depth)
    {
        const double nakLen = 360.0 / 27.0;                                   // 13.333333..°
        double nakStart = Math.Floor(moonSiderealLongitude / nakLen) * nakLen;
        // For example, a longitude of 20° gives a start of 13.333°, so the elapsed fraction is
        // 0.5.
        double elapsedFraction = (moonSiderealLongitude - nakStart) / nakLen; // 誕生時点でのナクシャトラ内経過割合 [0,1)
        int nakIndex = (int)(moonSiderealLongitude / nakLen);                 // 0..26
        // The index modulo 9 runs through the nine lords three times, so 20° gives index 1 and the
        // lord is Venus.
        Graha lord = Order[nakIndex % 9];

        double lordFullYears = FullYears[lord];
        // With Venus (20 years) at fraction 0.5, 10 years remain, so the first period began 10
        // years before birth.
        double balanceYears = (1d - elapsedFraction) * lordFullYears;              // 誕生時点で残っている期間
        DateTimeOffset mahaStart = birthUtc.AddDays(-(lordFullYears - balanceYears) * DaysPerYear); // 起点は誕生日より前になりうる

        int startIdx = Order.ToList().IndexOf(lord);
        var mahas = new List<DashaPeriod>(9);
        DateTimeOffset cursor = mahaStart;
        for (int k = 0; k < 9; k++)
        {
            Graha l = Order[(startIdx + k) % 9];
            double years = FullYears[l];
            DateTimeOffset s = cursor;
            DateTimeOffset e = cursor.AddDays(years * DaysPerYear);
            cursor = e;
            // Only the stored start is clipped to birth, while children still get the true start
            // s, so their boundaries stay aligned with the unclipped period.
            DateTimeOffset visibleStart = s < birthUtc ? birthUtc : s;
            var children = BuildChildren(l, s, years, birthUtc, DashaLevel.Antar, depth);
            mahas.Add(new DashaPeriod(DashaLevel.Maha, l, visibleStart, e, children));
        }
        return new DashaTimeline(mahas, balanceYears);
    }

    private static IReadOnlyList<DashaPeriod> BuildChildren(Graha parentLord, DateTimeOffset trueParentStart, double parentFullYears, DateTimeOffset birthUtc, DashaLevel childLevel, DashaDisplayDepth depth)
    {
        // Antar periods are always built, and Pratyantar periods only when the depth asks for all
        // three levels.
        if (childLevel == DashaLevel.Pratyantar && depth != DashaDisplayDepth.MahaAntarPratyantar) return Array.Empty<DashaPeriod>();

        int startIdx = Order.ToList().IndexOf(parentLord);
        var list = new List<DashaPeriod>(9);
        DateTimeOffset cursor = trueParentStart;
        for (int k = 0; k < 9; k++)
        {
            Graha l = Order[(startIdx + k) % 9];
            // A child's length is its lord's full years divided by 120, times the parent's length,
            // so Venus within Venus gives 20/120×20 ≈ 3.33 years, and the nine children always add
            // up to the parent's length.
            double childYears = FullYears[l] / 120.0 * parentFullYears;
            DateTimeOffset s = cursor;
            DateTimeOffset e = cursor.AddDays(childYears * DaysPerYear);
            cursor = e;
            // Branches ending on or before birth are dropped, so the first major period can have
            // fewer than nine children.
            if (e <= birthUtc) continue; // 過去(誕生以前に終わる)の枝は枝刈り
            DateTimeOffset visibleStart = s < birthUtc ? birthUtc : s;
            IReadOnlyList<DashaPeriod> grandChildren = childLevel == DashaLevel.Antar
                ? BuildChildren(l, s, childYears, birthUtc, DashaLevel.Pratyantar, depth)
                : Array.Empty<DashaPeriod>();
            list.Add(new DashaPeriod(childLevel, l, visibleStart, e, grandChildren));
        }
        return list;
    }

    /// <summary>任意時刻 asOf に対応する Maha/Antar/Pratyantar を返す。該当する Maha が無ければ null。</summary>
    public static (DashaPeriod Maha, DashaPeriod? Antar, DashaPeriod? Pratyantar)? FindActive(DashaTimeline timeline, DateTimeOffset asOfUtc)
    {
        // Intervals are half-open, so a boundary moment belongs to the later period, and moments
        // before birth or after the ninth major period return null.
        DashaPeriod? maha = timeline.MahaDashaPeriods.FirstOrDefault(m => asOfUtc >= m.StartUtc && asOfUtc < m.EndUtc);
        if (maha is null) return null;
        DashaPeriod? antar = maha.Children.FirstOrDefault(a => asOfUtc >= a.StartUtc && asOfUtc < a.EndUtc);
        // The Pratyantar is null when the depth left the Antar with no children.
        DashaPeriod? prat = antar?.Children.FirstOrDefault(p => asOfUtc >= p.StartUtc && asOfUtc < p.EndUtc);
        return (maha, antar, prat);
    }
}
