/*
 * The first-run diagnostics result: display lines and the AI mode recommended for this PC.
 */
namespace FortuneKit.Diagnostics;

/// <summary>初回診断の結果（表示行と推奨AIモード）。</summary>
public sealed record DiagnosticsReport(IReadOnlyList<string> Lines, string RecommendedAiMode);
