namespace JyotishPro.Core.Domain;

/// <summary>格数計算の 1 格ごとの得点と備考。</summary>
public sealed record KutaScore(KutaType Type, double Points, double MaxPoints, string Detail);

/// <summary>マングリク・ドーシャ（火星の障り）の判定結果。</summary>
public sealed record ManglikDoshaResult(
    bool IsManglikFromLagna,
    bool IsManglikFromMoon,
    IReadOnlyList<string> CancellationReasons);
