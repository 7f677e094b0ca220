/*
 * The first-run diagnostics the shell shows (DiagnosticsLines, RecommendedAiMode).
 */
namespace FortuneKit.Diagnostics;

/// <summary>初回起動時の自動診断を実行する。</summary>
public sealed class RunFirstDiagnosticsUseCase(IDiagnosticsService diagnostics)
{
    public DiagnosticsReport Execute() => diagnostics.Run();
}
