/*
 * Restores the application's data from a backup file.
 */
namespace FortuneKit.Application.Operations;

/// <summary>バックアップから復元する。</summary>
public sealed class RestoreBackupUseCase(IApplicationBackupService backup)
{
    public Task ExecuteAsync(string backupPath) => backup.RestoreBackupAsync(backupPath);
}
