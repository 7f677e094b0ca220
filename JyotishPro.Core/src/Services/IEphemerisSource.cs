/*
 * Contract for the astronomical source. Implementations return tropical values, and callers such
 * as PanchangaCalculator subtract the ayanamsa themselves.
 */
using JyotishPro.Core.Domain;

namespace JyotishPro.Core.Services;

/// <summary>
/// 天体位置の計算抽象。
/// 全黄経は tropical（西洋）で返す。サイデリアル変換は呼び出し側が Ayanamsa を噛ませて行う。
/// </summary>
public interface IEphemerisSource
{
    EphemerisPoint CalculateTropicalLongitude(double julianDayUt, Graha graha);

    /// <summary>恒星時（時）。</summary>
    double SiderealTimeHours(double julianDayUt);

    /// <summary>
    /// Its result is the value that Ascendant and Midheaven take as ramcDeg.
    /// </summary>
    double Ramc(double julianDayUt, double longitudeEast);

    /// <summary>アセンダント（東の地平線との黄道交点）。</summary>
    double Ascendant(double ramcDeg, double latitude);

    /// <summary>MC（南中黄経）。</summary>
    double Midheaven(double ramcDeg);

    /// <summary>平均北交点（Mean North Node）の tropical 黄経。</summary>
    double MeanNorthNodeLongitude(double julianDayUt);
}
