/*
 * Rates each transiting planet by counting its sign's house from the natal Moon sign and checking
 * that house against a per-planet list of favourable houses. Compute turns every position into a
 * transit record labelled 順調 or 注意 and wraps the records with the given timestamp.
 */
using JyotishPro.Core.Domain;

namespace JyotishPro.Core.Transits;

/// <summary>
/// 吉凶は月からの相対ハウスで判定する。
/// </summary>
public static class GocharaCalculator
{
    public static readonly IReadOnlyDictionary<Graha, IReadOnlyList<int>> FavorableHousesFromMoon = new Dictionary<Graha, IReadOnlyList<int>>
    {
        [Graha.Sun] = [3, 6, 10, 11],
        [Graha.Moon] = [1, 3, 6, 7, 10, 11],
        [Graha.Mars] = [3, 6, 10, 11],
        [Graha.Mercury] = [2, 4, 6, 8, 10, 11],
        [Graha.Jupiter] = [2, 5, 7, 9, 11],
        [Graha.Venus] = [1, 2, 3, 4, 5, 8, 9, 11, 12],
        [Graha.Saturn] = [3, 6, 11],
        [Graha.Rahu] = [3, 6, 11],
        [Graha.Ketu] = [3, 6, 11],
    };

    public static GocharaSnapshot Compute(IReadOnlyList<GrahaPosition> transitPositions, Rashi natalMoonRashi, DateTimeOffset asOfUtc)
    {
        var transits = transitPositions.Select(p =>
        {
            int house = HouseFromMoon(p.Rashi, natalMoonRashi);
            // The indexer throws KeyNotFoundException for a planet absent from the table, so every
            // Graha passed in needs an entry.
            bool favorable = FavorableHousesFromMoon[p.Graha].Contains(house);
            return new GocharaTransit(p.Graha, p.Rashi, house, favorable ? "順調" : "注意");
        }).ToList();
        return new GocharaSnapshot(asOfUtc, transits);
    }

    /// <summary>
    /// The Moon's own sign is house 1, and adding 12 keeps the difference non-negative: transit
    /// sign 2 and Moon sign 10 give (2-10+12)%12+1 = 5.
    /// </summary>
    private static int HouseFromMoon(Rashi transiting, Rashi natalMoonRashi) => ((int)transiting - (int)natalMoonRashi + 12) % 12 + 1;
}
