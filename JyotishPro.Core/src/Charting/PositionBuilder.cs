/*
 * Turns ephemeris output for one moment into sidereal positions: first the seven classical planets
 * in a fixed order, then Rahu from the mean node and Ketu opposite it. Every longitude goes
 * through the same step that sets sign, degree in sign and nakshatra, while the retrograde and
 * combust flags are decided per planet. Combustion compares against the Sun's longitude captured
 * during the loop, so the Sun must come first.
 */
using JyotishPro.Core.Astronomy;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Domain.Master;
using JyotishPro.Core.Services;

namespace JyotishPro.Core.Charting;

public static class PositionBuilder
{
    /// <summary>
    /// Orbs are in degrees. Sun and Moon have no entry, so the Moon is never marked combust.
    /// </summary>
    public static readonly IReadOnlyDictionary<Graha, double> CombustionOrbDeg = new Dictionary<Graha, double>
    {
        [Graha.Mars] = 17, [Graha.Mercury] = 14, [Graha.Jupiter] = 11, [Graha.Venus] = 10, [Graha.Saturn] = 15,
    };

    private static readonly Graha[] ClassicalOrder =
        { Graha.Sun, Graha.Moon, Graha.Mars, Graha.Mercury, Graha.Jupiter, Graha.Venus, Graha.Saturn };

    /// <summary>
    /// 7惑星＋両ノードの恒星黄経・ラーシ・ナクシャトラ・逆行状態・コンバスタを構築する。
    /// ノードは Mean のみ対応。
    /// </summary>
    public static IReadOnlyList<GrahaPosition> BuildPositions(
        double julianDayUt,
        AyanamsaType ayanamsa,
        NodeType node,
        IEphemerisSource ephemeris,
        IReadOnlyList<NakshatraMasterRow> nakshatraPadas)
    {
        // Any node setting other than Mean throws before the ephemeris is called.
        if (node != NodeType.MeanNode)
            throw new NotSupportedException("トゥルー・ノードはv1未実装（決定録§11-3・検証チェックリスト§4-2）。ChartSettings.Node は現状 Mean のみ対応。");

        var results = new List<GrahaPosition>(9);
        double siderealSun = 0;

        foreach (var g in ClassicalOrder)
        {
            var point = ephemeris.CalculateTropicalLongitude(julianDayUt, g);
            double sidereal = Ayanamsa.ToSidereal(point.Longitude, ayanamsa, julianDayUt);
            // Stores the Sun's sidereal value; each later planet compares its own sidereal
            // longitude against it.
            if (g == Graha.Sun) siderealSun = sidereal;

            // A negative daily speed marks a planet retrograde, but never the Sun or the Moon.
            bool isRetro = point.SpeedLongitude < 0 && g is not (Graha.Sun or Graha.Moon);
            // Example: Mars at 110 with the Sun at 100 is 10 degrees away, inside its 17-degree
            // orb, so it is combust.
            bool combust = g != Graha.Sun && CombustionOrbDeg.TryGetValue(g, out double orb)
                && AngleMath.AngularDistance(sidereal, siderealSun) <= orb;

            results.Add(BuildOne(g, sidereal, nakshatraPadas, isRetro, combust, point.SpeedLongitude));
        }

        // ケートゥ恒星黄経＝ラーフ＋180度。
        double rahuSidereal = Ayanamsa.ToSidereal(ephemeris.MeanNorthNodeLongitude(julianDayUt), ayanamsa, julianDayUt);
        double ketuSidereal = AngleMath.Normalize360(rahuSidereal + 180.0);

        // The nodes are always flagged retrograde and never combust, and they carry the fixed mean
        // daily motion instead of an ephemeris speed.
        results.Add(BuildOne(Graha.Rahu, rahuSidereal, nakshatraPadas, isRetrograde: true, combust: false,
            speed: MeanNodeDailyMotionDeg));
        results.Add(BuildOne(Graha.Ketu, ketuSidereal, nakshatraPadas, isRetrograde: true, combust: false,
            speed: MeanNodeDailyMotionDeg));

        return results;
    }

    // 平均ノードの1日あたり移動量（近似値）。
    private const double MeanNodeDailyMotionDeg = -0.0529539;

    private static GrahaPosition BuildOne(
        Graha graha,
        double siderealLongitude,
        IReadOnlyList<NakshatraMasterRow> nakshatraPadas,
        bool isRetrograde,
        bool combust,
        double speed)
    {
        var rashi = AngleMath.SignOf(siderealLongitude);
        double degreeInRashi = AngleMath.DegreeInSign(siderealLongitude);
        var nakshatra = NakshatraLookup.Resolve(siderealLongitude, nakshatraPadas);
        return new GrahaPosition(graha, siderealLongitude, rashi, degreeInRashi, nakshatra, isRetrograde, combust, speed);
    }
}
