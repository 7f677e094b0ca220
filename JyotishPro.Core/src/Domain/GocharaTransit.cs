namespace JyotishPro.Core.Domain;

/// <summary>
/// 現在トランジットしている1つの惑星と、出生時の月座からの位置関係。
/// </summary>
public sealed record GocharaTransit(
    Graha Graha,
    Rashi TransitingRashi,
    int HouseFromMoon,
    string Tendency);

/// <summary>
/// 指定時刻のトランジット全体のスナップショット。
/// </summary>
public sealed record GocharaSnapshot(
    DateTimeOffset AsOfUtc,
    IReadOnlyList<GocharaTransit> Transits);
