namespace JyotishPro.Core.Domain;

/// <summary>月基準のサデサティの現在状態。</summary>
/// <param name="IsActive">現在サデサティ期間中か</param>
/// <param name="Phase">現在の段階（サデサティ外なら None）</param>
/// <param name="PhaseStartUtc">現在の段階の開始（サデサティ外なら null）</param>
/// <param name="PhaseEndUtc">現在の段階の終了（サデサティ外なら null）</param>
/// <param name="OverallStartUtc">直近のサデサティ期間全体の開始（該当なしなら null）</param>
/// <param name="OverallEndUtc">直近のサデサティ期間全体の終了</param>
public sealed record SadeSatiStatus(
    bool IsActive,
    SadeSatiPhase Phase,
    DateTimeOffset? PhaseStartUtc,
    DateTimeOffset? PhaseEndUtc,
    DateTimeOffset? OverallStartUtc,
    DateTimeOffset? OverallEndUtc);
