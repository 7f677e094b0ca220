/*
 * Writes an encrypted backup of the application's data into a folder and returns the file path.
 */
namespace FortuneKit.Application.Operations;

/// <summary>バックアップを作成する。</summary>
public sealed class CreateBackupUseCase(IApplicationBackupService backup)
{
    public Task<string> ExecuteAsync(string destinationFolder) => backup.CreateBackupAsync(destinationFolder);
}
