/*
 * What the first-run diagnostics read about the PC.
 */
namespace FortuneKit.Diagnostics;

/// <summary>実行環境（OS・CPU・メモリ・空きディスク・.NET）の取得。</summary>
public interface IEnvironmentProbe
{
    string OsDescription { get; }

    int ProcessorCount { get; }

    /// <summary>このプロセスが使える物理メモリ（バイト）。</summary>
    long TotalMemoryBytes { get; }

    /// <summary>アプリのデータフォルダがあるドライブの空き容量（バイト）。</summary>
    long FreeDiskBytes { get; }

    string RuntimeDescription { get; }
}
