/*
 * Turns the probe's figures into display lines and recommends the local (lightweight) AI when the
 * PC has at least 4 logical processors and 6 GiB usable memory (an 8 GB PC reports a little under
 * 8 GiB after the OS's reservation); otherwise the offline mode, where texts are shaped without AI.
 */
namespace FortuneKit.Diagnostics;

/// <summary>環境を診断し、このPCに勧めるAIモードを決める。</summary>
public sealed class DiagnosticsService(IEnvironmentProbe probe) : IDiagnosticsService
{
    public const string LocalAiMode = "端末内の軽量AI";
    public const string OfflineMode = "オフライン（AIなし）";
    private const long MinAiMemoryBytes = 6L << 30;
    private const int MinAiProcessors = 4;

    public DiagnosticsReport Run()
    {
        var mode = probe.TotalMemoryBytes >= MinAiMemoryBytes && probe.ProcessorCount >= MinAiProcessors
            ? LocalAiMode
            : OfflineMode;
        return new DiagnosticsReport(
        [
            "OS: " + probe.OsDescription,
            $"CPU: {probe.ProcessorCount} 論理コア",
            $"メモリ: {probe.TotalMemoryBytes / (double)(1L << 30):F1} GB",
            $"空きディスク: {probe.FreeDiskBytes / (double)(1L << 30):F1} GB",
            ".NET: " + probe.RuntimeDescription,
            "推奨AIモード: " + mode,
        ], mode);
    }
}
