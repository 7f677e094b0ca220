/*
 * Records one reading in a customer's history.
 */
namespace FortuneKit.Application.Customers;

/// <summary>鑑定履歴を保存する。</summary>
public sealed class CreateReadingSessionUseCase(ICustomerRepository repository)
{
    public Task<ReadingSessionDto> ExecuteAsync(CreateReadingSessionRequest request) => repository.AddReadingSessionAsync(request);
}
