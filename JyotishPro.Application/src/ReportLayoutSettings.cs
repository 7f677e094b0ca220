/*
 * The practitioner's PDF report layout: order and visibility of the standard and lifetime
 * chapters, plus an optional custom chapter.
 */
namespace JyotishPro.Application.Operations;

/// <summary>PDF鑑定書のレイアウト（標準章・生涯章の並びと表示、独自章）。</summary>
public sealed record ReportLayoutSettings(
    IReadOnlyList<ReportChapterSetting> StandardChapters,
    IReadOnlyList<ReportChapterSetting> LifetimeChapters,
    string? CustomChapterTitle = null,
    string? CustomChapterBody = null);
