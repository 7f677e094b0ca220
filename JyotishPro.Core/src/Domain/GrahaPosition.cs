namespace JyotishPro.Core.Domain;

/// <summary>
/// 惑星のシデレアル位置を表す値（インド式黄道12宮 = ラーシで表記）。
/// </summary>
public sealed record GrahaPosition(
    Graha Graha,
    double SiderealLongitude,
    Rashi Rashi,
    double DegreeInRashi,
    Nakshatra Nakshatra,
    bool IsRetrograde,
    bool IsCombust,
    double SpeedLongitude);
