/*
 * Creates the appointment table when it does not exist yet.
 */
namespace FortuneKit.Application.Practice;

/// <summary>予約データの保存先を用意する。</summary>
public sealed class InitializePracticeStoreUseCase(IPracticeRepository repository)
{
    public Task ExecuteAsync() => repository.InitializeAsync();
}
