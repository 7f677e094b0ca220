/*
 * Supplies the geometry a chart needs from Astronomy Engine. That covers tropical ecliptic
 * longitude, latitude and daily motion of the seven visible planets, sidereal time and RAMC,
 * ascendant and midheaven, and the mean lunar node from a polynomial. Julian days (UT) become
 * Astronomy Engine times by counting days from J2000. Ascendant expects the RAMC produced by Ramc,
 * and every angle is returned normalized to 0–360 degrees. Rahu and Ketu are absent from the body
 * table, so their longitude must come from the node method.
 */
using JyotishPro.Core.Astronomy;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Services;
using CK = CosineKitty;

namespace JyotishPro.Core.Ephemeris;

/// <summary>CosineKitty Astronomy Engineに基づく暦表算出。</summary>
public sealed class AstronomyEngineEphemeris : IEphemerisSource
{
    /// <summary>この暦表プロバイダの識別子。</summary>
    public const string ProviderId = "astronomy_engine_mit_v1";

    /// <summary>ラーフ/ケートゥ以外の惑星をCosineKittyのBody列挙型へ対応付ける表。</summary>
    private static readonly IReadOnlyDictionary<Graha, CK.Body> BodyMap = new Dictionary<Graha, CK.Body>
    {
        [Graha.Sun] = CK.Body.Sun,
        [Graha.Moon] = CK.Body.Moon,
        [Graha.Mercury] = CK.Body.Mercury,
        [Graha.Venus] = CK.Body.Venus,
        [Graha.Mars] = CK.Body.Mars,
        [Graha.Jupiter] = CK.Body.Jupiter,
        [Graha.Saturn] = CK.Body.Saturn,
    };

    /// <summary>指定惑星の地心黄経と1日あたりの黄経速度を算出する。</summary>
    /// <param name="jdUt">ユリウス日(UT)。</param>
    /// <param name="graha">惑星（ラーフ/ケートゥ以外）。</param>
    /// <returns>トロピカル黄経（0-360度）、黄緯、黄経速度。</returns>
    /// <exception cref="NotSupportedException"><paramref name="graha"/>が対応表にない場合（ラーフ/ケートゥ）。</exception>
    public EphemerisPoint CalculateTropicalLongitude(double jdUt, Graha graha)
    {
        // Any graha missing from BodyMap, such as Rahu or Ketu, is rejected here before any time
        // conversion.
        if (!BodyMap.TryGetValue(graha, out CK.Body body))
        {
            throw new NotSupportedException($"{graha} はAstronomyEngineの直接対象外です（ラーフ/ケートゥは {nameof(MeanNorthNodeLongitude)} を使用）。");
        }

        CK.AstroTime time = TimeFromJd(jdUt);
        // Speed is a forward difference over one day, in degrees per day, not an instantaneous
        // derivative.
        CK.AstroTime tomorrow = time.AddDays(1.0);

        (double Longitude, double? Latitude) today = GeocentricEcliptic(body, time);
        (double Longitude, double? Latitude) next = GeocentricEcliptic(body, tomorrow);
        // If today is 359.5 and tomorrow is 0.7, the raw difference of -358.8 becomes +1.2. If
        // today is 10.0 and tomorrow is 9.8, the result is -0.2, which marks retrograde motion.
        double speed = SignedDelta(next.Longitude, today.Longitude);

        return new EphemerisPoint(today.Longitude, today.Latitude, speed);
    }

    /// <summary>グリニッジ恒星時を0-24時間で返す。</summary>
    public double SiderealTimeHours(double jdUt) => CK.Astronomy.SiderealTime(TimeFromJd(jdUt));

    /// <summary>RAMCを0-360度で返す。経度は東経を正とする。</summary>
    public double Ramc(double jdUt, double longitudeEast) =>
        AngleMath.Normalize360((SiderealTimeHours(jdUt) * 15.0) + longitudeEast);

    /// <summary>アセンダントの黄経を0-360度で返す。公式の解と反対側の点のうち、斜昇がRAMC+90度に近い方を採る。</summary>
    public double Ascendant(double ramcDeg, double latitude)
    {
        double ramcNorm = AngleMath.Normalize360(ramcDeg);
        double ramcRad = AngleMath.DegToRad(ramcNorm);
        double latRad = AngleMath.DegToRad(latitude);
        double eps = AngleMath.DegToRad(AngleMath.Obliquity);

        // This atan2 expression yields one of two opposite points on the ecliptic. Which one is
        // the rising point is settled below by comparing oblique ascensions.
        double rawAsc = AngleMath.Normalize360(AngleMath.RadToDeg(Math.Atan2(-Math.Cos(ramcRad), (Math.Sin(ramcRad) * Math.Cos(eps)) + (Math.Tan(latRad) * Math.Sin(eps)))));
        double rawDesc = AngleMath.Normalize360(rawAsc + 180.0);

        // Example at RAMC 0 and latitude 0: rawAsc is 270 and rawDesc is 90, with a target of 90.
        // Both points have an oblique ascension equal to their RA, giving errors of 180 and 0, so
        // 90 is returned.
        double targetAsc = AngleMath.Normalize360(ramcNorm + 90.0);  // アセンダントの斜昇はRAMC+90度
        double? ascError = ObliqueAscensionError(rawAsc, latitude, eps, targetAsc);
        double? descError = ObliqueAscensionError(rawDesc, latitude, eps, targetAsc);

        // If either candidate is circumpolar, oblique ascension cannot rank them. The fallback
        // picks the candidate lying 0–180 degrees ahead of the midheaven.
        if (ascError is null || descError is null)
        {
            // 斜昇が求まらない高緯度の場合: MCから0-180度先にある候補を採る
            double midheaven = Midheaven(ramcNorm);
            double deltaFromMidheaven = AngleMath.Normalize360(rawAsc - midheaven);
            return deltaFromMidheaven is > 0 and < 180 ? rawAsc : rawDesc;
        }

        // A tie goes to rawAsc.
        return ascError.Value <= descError.Value ? rawAsc : rawDesc;
    }

    /// <summary>黄経lambdaDegの点の斜昇とtargetDegとの最短角距離を求める。周極となり斜昇が定義できない場合はnull。</summary>
    private static double? ObliqueAscensionError(double lambdaDeg, double latitude, double epsRad, double targetDeg)
    {
        double lambda = AngleMath.DegToRad(lambdaDeg);
        double latRad = AngleMath.DegToRad(latitude);

        // 黄経を赤道座標(RA, Dec)へ変換
        double ra = AngleMath.RadToDeg(Math.Atan2(Math.Sin(lambda) * Math.Cos(epsRad), Math.Cos(lambda)));
        double dec = Math.Asin(Math.Sin(lambda) * Math.Sin(epsRad));

        // The ascensional difference needs tan(latitude)×tan(declination) within ±1. At latitude
        // 70 this is about 2.75×0.43 ≈ 1.19 near the solstitial points, so null is returned there.
        double cosValue = Math.Tan(latRad) * Math.Tan(dec);
        if (Math.Abs(cosValue) > 1.0)
        {
            return null;  // 周極となり斜昇が定義できない
        }

        double halfDuration = AngleMath.RadToDeg(Math.Asin(cosValue));
        // Oblique ascension is RA minus the ascensional difference.
        double oblique = AngleMath.Normalize360(ra - halfDuration);
        // Shifting by 180, normalizing, then shifting back maps the difference into -180..180. A
        // difference of 270 therefore counts as 90 apart, not 270.
        double delta = AngleMath.Normalize360(oblique - targetDeg + 180.0) - 180.0;  // 円周上の最短角距離
        return Math.Abs(delta);
    }

    /// <summary>MC（天頂点）の黄経を0-360度で返す。</summary>
    public double Midheaven(double ramcDeg)
    {
        // 赤経がRAMCとなる黄道上の点: tan(λ) = sin(RAMC) / (cos(RAMC)×cos(ε))。
        double ramcRad = AngleMath.DegToRad(AngleMath.Normalize360(ramcDeg));
        double eps = AngleMath.DegToRad(AngleMath.Obliquity);
        // Dividing sin by cos ε keeps the quadrant from atan2. For example, RAMC 90 gives 90 and
        // RAMC 180 gives 180.
        return AngleMath.Normalize360(AngleMath.RadToDeg(Math.Atan2(Math.Sin(ramcRad) / Math.Cos(eps), Math.Cos(ramcRad))));
    }

    /// <summary>平均北ノードの黄経を0-360度で返す（J2000からのユリウス世紀数による多項式）。</summary>
    public double MeanNorthNodeLongitude(double jdUt)
    {
        // 3次多項式
        double centuryT = (jdUt - JulianDay.J2000Jd) / 36525.0;
        double longitude =
            125.04452
            - (1934.136261 * centuryT)
            + (0.0020708 * centuryT * centuryT)
            + (centuryT * centuryT * centuryT / 450000.0);
        // Callers derive Rahu and Ketu from this single longitude.
        return AngleMath.Normalize360(longitude);
    }

    private static CK.AstroTime TimeFromJd(double jdUt)
    {
        // CK.AstroTimeはJ2000(2451545.0)からの日数で保持する
        return new CK.AstroTime(jdUt - JulianDay.J2000Jd);
    }

    private static (double Longitude, double? Latitude) GeocentricEcliptic(CK.Body body, CK.AstroTime time)
    {
        // The Moon uses a dedicated geocentric ecliptic routine. The planets go through an
        // equatorial vector that is then rotated to ecliptic coordinates.
        if (body == CK.Body.Moon)
        {
            // 月はEclipticGeoMoonで地心黄道座標を直接得る
            CK.Spherical moon = CK.Astronomy.EclipticGeoMoon(time);
            return (AngleMath.Normalize360(moon.lon), moon.lat);
        }

        // 惑星は光行差補正ありの地心ベクトルを黄道座標へ変換する。
        CK.AstroVector vector = CK.Astronomy.GeoVector(body, time, CK.Aberration.Corrected);
        CK.Ecliptic ec = CK.Astronomy.EquatorialToEcliptic(vector);
        return (AngleMath.Normalize360(ec.elon), ec.elat);
    }

    private static double SignedDelta(double next, double current)
    {
        // Normalizing first lets the wrap past 0/360 be handled by one comparison.
        double delta = AngleMath.Normalize360(next - current);
        if (delta > 180.0)
        {
            delta -= 360.0;  // 180度を超える差は負方向の移動とみなす
        }
        return delta;
    }
}
