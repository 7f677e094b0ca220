/*
 * Runs the environment check behind the first-run screen.
 */
namespace FortuneKit.Diagnostics;

/// <summary>環境診断。</summary>
public interface IDiagnosticsService
{
    DiagnosticsReport Run();
}
