/*
 * Lists a customer's reading sessions, newest first, at most limit of them.
 */
namespace FortuneKit.Application.Customers;

/// <summary>顧客の鑑定履歴を新しい順に取得する。</summary>
public sealed class ListReadingSessionsUseCase(ICustomerRepository repository)
{
    public Task<IReadOnlyList<ReadingSessionDto>> ExecuteAsync(string customerId, int limit) => repository.ListReadingSessionsAsync(customerId, limit);
}
