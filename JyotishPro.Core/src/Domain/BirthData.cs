/*
 * Immutable wall-clock birth record with the place it happened. Longitude is east-positive; the
 * optional fold picks one side of a repeated local hour when clocks go back.
 */
namespace JyotishPro.Core.Domain;

/// <summary>出生データ（現地の壁時計時刻と出生地）。</summary>
public sealed record BirthData(
    int Year,
    int Month,
    int Day,
    int Hour,
    int Minute,
    int Second,
    string TimeZoneId,
    int? Fold,
    double Latitude,
    double Longitude,
    string PlaceName);
