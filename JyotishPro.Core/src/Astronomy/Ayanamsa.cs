/*
 * Converts tropical longitudes to sidereal by subtracting an offset. The offset grows linearly
 * from a fixed value at each method's epoch, at one shared precession rate. The three methods
 * differ only in their epoch and starting value.
 */
using System;
using JyotishPro.Core.Domain;

namespace JyotishPro.Core.Astronomy;

public static class Ayanamsa
{
    // 歳差: 50.2388475″/年。
    private const double PrecessionRateDegPerYear = 0.013955235416666666;

    private const double JulianYearDays = 365.25;

    // 元期時点のアヤナームシャ値。
    private const double LahiriEpochJd = 2451545.0;   // J2000.0
    private const double LahiriEpochValueDeg = 23.853333333333335; // 23°51′12″

    private const double RamanEpochJd = 2415020.0;    // J1900.0
    private const double RamanEpochValueDeg = 21.014444444444443; // 21°00′52″

    private const double KpEpochJd = 2415020.0;       // J1900.0
    private const double KpEpochValueDeg = 22.36388888888889; // 22°21′50″

    /// <summary>
    /// Any AyanamsaType without a case here throws NotSupportedException, and that exception also
    /// surfaces through ToSidereal.
    /// </summary>
    public static double AyanamsaDegrees(AyanamsaType type, double julianDayUt) => type switch
    {
        AyanamsaType.Lahiri => LinearModel(julianDayUt, LahiriEpochJd, LahiriEpochValueDeg),
        AyanamsaType.Raman => LinearModel(julianDayUt, RamanEpochJd, RamanEpochValueDeg),
        AyanamsaType.Kp => LinearModel(julianDayUt, KpEpochJd, KpEpochValueDeg),
        _ => throw new NotSupportedException($"未対応のアヤナームシャ方式: {type}"),
    };

    public static double ToSidereal(double tropicalLongitudeDeg, AyanamsaType type, double julianDayUt)
        => AngleMath.Normalize360(tropicalLongitudeDeg - AyanamsaDegrees(type, julianDayUt));

    private static double LinearModel(double julianDayUt, double epochJd, double epochValueDeg)
    {
        // Years are counted in Julian years of 365.25 days; ten years after J2000, Lahiri gives
        // 23.8533 + 10 × 0.013955 ≈ 23.9929°.
        var years = (julianDayUt - epochJd) / JulianYearDays;
        return epochValueDeg + years * PrecessionRateDegPerYear;
    }
}
