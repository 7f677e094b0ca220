/*
 * Turns a birth record into a full reading. The local birth time becomes UTC and then a Julian
 * day, and planet positions are built once for that instant. The chart, divisional charts,
 * dignities, aspects, yogas, periods and almanac are all derived from those positions and the
 * master tables. Transits and Saturn's phase are measured from the natal Moon's sign at a separate
 * instant, so they can be recomputed later from a stored reading without rebuilding the birth
 * chart. The ephemeris and master provider are fixed at construction and shared by every call.
 */
using JyotishPro.Core.Astronomy;
using JyotishPro.Core.Calendar;
using JyotishPro.Core.Charting;
using JyotishPro.Core.Compatibility;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Dasha;
using JyotishPro.Core.Transits;
using JyotishPro.Core.Yogas;

namespace JyotishPro.Core.Services;

/// <summary>生年月日から<see cref="JyotishReading"/>を計算するファサード。</summary>
/// <remarks>
/// 暦表は<see cref="IEphemerisSource"/>、規定表は<see cref="IJyotishMasterProvider"/>から取得する。
/// </remarks>
public sealed class JyotishEngine : IJyotishEngine
{
    /// <summary>暦表データソース。</summary>
    public IEphemerisSource Ephemeris { get; }

    /// <summary>アルゴリズム規定表プロバイダ。</summary>
    public IJyotishMasterProvider Master { get; }

    /// <summary>依存性を注入して初期化する。</summary>
    public JyotishEngine(IEphemerisSource ephemeris, IJyotishMasterProvider master)
    {
        Ephemeris = ephemeris;
        Master = master;
    }

    /// <inheritdoc/>
    public MasterIntegrityReport VerifyMaster() => Master.VerifyMaster();

    /// <summary>生年月日からチャート、ダシャ、Varga、品位、アスペクト、Gochara、Sade Sati、Yoga、パンチャンガを一式算出する。</summary>
    public JyotishReading Calculate(BirthData birth, ChartSettings settings, DateTimeOffset? asOfUtc = null)
    {
        // The wall-clock birth time and its zone are converted to UTC before any astronomy. The
        // same UTC value later starts the dasha timeline and dates the almanac, so all three agree
        // on the birth instant.
        UtcConversion conversion = LocalTimeConverter.ToUtc(birth.Year, birth.Month, birth.Day, birth.Hour, birth.Minute, birth.Second, birth.TimeZoneId, birth.Fold);
        // This one Julian day feeds both the planet positions and the ascendant. That keeps the
        // houses and the planets on the same instant and the same ayanamsa date.
        double jdUt = JulianDay.FromUtc(conversion.UtcDateTime);

        // These are the D1 positions. Every later step, including the varga lists, reads from this
        // list instead of querying the ephemeris again.
        IReadOnlyList<GrahaPosition> positions = PositionBuilder.BuildPositions(jdUt, settings.Ayanamsa, settings.Node, Ephemeris, Master.NakshatraPadas);
        BirthChart chart = BuildBirthChart(birth, settings, jdUt);

        // The varga lists only relabel sign and degree. Each entry keeps the D1 sidereal
        // longitude.
        IReadOnlyDictionary<VargaChart, IReadOnlyList<GrahaPosition>> vargaPositions = BuildVargaPositions(positions);
        IReadOnlyList<Dignity> dignities = DignityCalculator.ComputeAll(positions, Master.Dignities, Master.Friendships, Master.Ashtakuta.GrahaMaitriRashiLord);
        IReadOnlyList<GrahaDrishti> drishti = DrishtiCalculator.ComputeAll(positions, chart, Master.DrishtiRules);

        // First throws if no Moon entry exists. The dasha timeline is anchored on the Moon's
        // sidereal longitude at birth.
        GrahaPosition moon = positions.First(p => p.Graha == Graha.Moon);
        DashaTimeline dasha = VimshottariCalculator.BuildTimeline(moon.SiderealLongitude, conversion.UtcDateTime, settings.DashaDepth);

        // When asOfUtc is null the current clock is used, so transit results vary between calls
        // unless a time is passed. Transits and Saturn's phase share this one instant.
        DateTimeOffset gocharaAsOf = asOfUtc ?? DateTimeOffset.UtcNow;
        GocharaSnapshot gochara = BuildGochara(positions, settings, gocharaAsOf);
        SadeSatiStatus sadeSati = BuildSadeSati(positions, settings, gocharaAsOf);

        IReadOnlyList<Yoga> yogas = YogaEvaluator.ComputeAll(chart, positions, dignities, drishti, Master.Dignities, Master.Ashtakuta.GrahaMaitriRashiLord, Master.YogaConditions);
        // The almanac is computed for the birth instant with the chart's ayanamsa.
        // ComputePanchanga instead always uses Lahiri.
        Panchanga panchanga = PanchangaCalculator.Compute(conversion.UtcDateTime, settings.Ayanamsa, Ephemeris, Master.NakshatraPadas);

        return new JyotishReading(chart, positions, vargaPositions, dignities, drishti, dasha, gochara, sadeSati, yogas, panchanga);
    }

    /// <summary>既存の<see cref="JyotishReading"/>を再計算せず、指定時刻のゴーチャラだけ算出する。</summary>
    public GocharaSnapshot ComputeGochara(JyotishReading reading, DateTimeOffset asOfUtc)
        => BuildGochara(reading.Positions, reading.Chart.Settings, asOfUtc);

    /// <summary>サデ・サティの指定時刻における状態を算出する。</summary>
    public SadeSatiStatus ComputeSadeSati(JyotishReading reading, DateTimeOffset asOfUtc)
        => BuildSadeSati(reading.Positions, reading.Chart.Settings, asOfUtc);

    /// <summary>UT指定時刻のパンチャンガをラヒリ・アヤナムシャで算出する。</summary>
    public Panchanga ComputePanchanga(DateTimeOffset dateUtc)
        => PanchangaCalculator.Compute(dateUtc, AyanamsaType.Lahiri, Ephemeris, Master.NakshatraPadas);

    /// <summary>新郎新婦のホロスコープが揃った後に明示的に呼び出すアシュタクータ。</summary>
    public AshtakutaResult ComputeAshtakuta(JyotishReading groom, JyotishReading bride)
        => AshtakutaCalculator.Compute(groom, bride, Master.Ashtakuta, groom.Chart.Settings.ApplyManglikDosha);

    /// <summary>RAMCとアセンダントからチャート情報（ラグナのサイン・度数と各ハウスのサイン）を組み立てる。</summary>
    private BirthChart BuildBirthChart(BirthData birth, ChartSettings settings, double jdUt)
    {
        // RAMC uses the birth longitude, east positive. The ascendant then depends on it and on
        // the birth latitude.
        double ramc = Ephemeris.Ramc(jdUt, birth.Longitude);
        double tropicalAscendant = Ephemeris.Ascendant(ramc, birth.Latitude);
        // The tropical ascendant is shifted by the ayanamsa for the same Julian day as the
        // planets.
        double siderealAscendant = Ayanamsa.ToSidereal(tropicalAscendant, settings.Ayanamsa, jdUt);

        Rashi ascendantRashi = AngleMath.SignOf(siderealAscendant);
        double degreeInRashi = AngleMath.DegreeInSign(siderealAscendant);

        // 設定がWholeSignならホールサイン、それ以外はイコールハウスでハウス境界を求める。
        IReadOnlyList<double> houseBoundaries = settings.PrimaryHouseSystem == HouseSystem.WholeSign
            ? HouseCalculator.WholeSign(siderealAscendant)
            : HouseCalculator.Equal(siderealAscendant);
        // Each house boundary is reduced to the sign containing it. The list order follows the
        // boundary order from the house calculator.
        var housesSigns = houseBoundaries.Select(AngleMath.SignOf).ToList();

        return new BirthChart(birth, settings, settings.PrimaryHouseSystem, siderealAscendant, ascendantRashi, degreeInRashi, housesSigns);
    }

    /// <summary>
    /// Builds one position list per member of the VargaChart enum, so a newly added enum value gets
    /// a chart automatically.
    /// </summary>
    private static IReadOnlyDictionary<VargaChart, IReadOnlyList<GrahaPosition>> BuildVargaPositions(IReadOnlyList<GrahaPosition> d1Positions)
    {
        var result = new Dictionary<VargaChart, IReadOnlyList<GrahaPosition>>();
        foreach (VargaChart varga in Enum.GetValues<VargaChart>())
        {
            if (varga == VargaChart.D1)
            {
                // D1 reuses the input list itself rather than a copy.
                result[varga] = d1Positions;
                continue;
            }

            IReadOnlyList<GrahaPosition> divided = d1Positions.Select(p =>
            {
                Rashi dividedRashi = VargaCalculator.Compute(varga, p.SiderealLongitude);
                double dividedDegree = VargaCalculator.DegreeInVargaSign(varga, p.SiderealLongitude);
                // The with-expression copies each record and replaces only the sign and the degree
                // within it. The graha, the sidereal longitude and the other fields stay as in D1.
                return p with { Rashi = dividedRashi, DegreeInRashi = dividedDegree };
            }).ToList();

            result[varga] = divided;
        }

        return result;
    }

    /// <summary>
    /// Computes fresh transit positions with the natal ayanamsa and node settings, then compares
    /// them with the natal Moon's sign.
    /// </summary>
    private GocharaSnapshot BuildGochara(IReadOnlyList<GrahaPosition> natalPositions, ChartSettings settings, DateTimeOffset asOfUtc)
    {
        // The offset is normalized to UTC before the Julian day is taken, so inputs with any
        // offset give the same result for the same instant.
        double transitJd = JulianDay.FromUtc(asOfUtc.ToUniversalTime());
        IReadOnlyList<GrahaPosition> transitPositions = PositionBuilder.BuildPositions(transitJd, settings.Ayanamsa, settings.Node, Ephemeris, Master.NakshatraPadas);
        Rashi moonRashi = natalPositions.First(p => p.Graha == Graha.Moon).Rashi;
        return GocharaCalculator.Compute(transitPositions, moonRashi, asOfUtc);
    }

    /// <summary>
    /// Only the natal Moon's sign is needed. Saturn's position at asOfUtc is left to the calculator
    /// through the shared ephemeris.
    /// </summary>
    private SadeSatiStatus BuildSadeSati(IReadOnlyList<GrahaPosition> natalPositions, ChartSettings settings, DateTimeOffset asOfUtc)
    {
        Rashi moonRashi = natalPositions.First(p => p.Graha == Graha.Moon).Rashi;
        return SadeSatiCalculator.Compute(moonRashi, asOfUtc, settings.Ayanamsa, Ephemeris);
    }
}
