namespace JyotishPro.Core.Domain;

/// <summary>
/// 惑星の視線（グラハ・ドリシュティ）を表す値。
/// </summary>
public sealed record GrahaDrishti(
    Graha FromGraha,
    int FromHouse,
    IReadOnlyList<int> AspectedHouses);
