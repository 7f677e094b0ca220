/*
 * Makes and restores backups of the application's data.
 */
namespace FortuneKit.Application.Operations;

/// <summary>データのバックアップと復元。</summary>
public interface IApplicationBackupService
{
    /// <summary>バックアップファイルを destinationFolder に作り、そのパスを返す。</summary>
    Task<string> CreateBackupAsync(string destinationFolder);

    /// <summary>バックアップファイルからデータを復元する。バックアップでないファイルは例外（データは変えない）。</summary>
    Task RestoreBackupAsync(string backupPath);
}
