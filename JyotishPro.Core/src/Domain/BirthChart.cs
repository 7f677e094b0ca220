/*
 * Immutable D1 chart frame: the birth record and settings it came from, the sidereal ascendant and
 * the rashi on each house (index 0 = house 1).
 */
namespace JyotishPro.Core.Domain;

/// <summary>出生図（ラグナとハウスのラーシ配置）。</summary>
public sealed record BirthChart(
    BirthData BirthData,
    ChartSettings Settings,
    HouseSystem HouseSystem,
    double AscendantSiderealLongitude,
    Rashi AscendantRashi,
    double AscendantDegreeInRashi,
    IReadOnlyList<Rashi> HouseRashis);
