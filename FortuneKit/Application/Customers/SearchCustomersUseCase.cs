/*
 * Lists customers whose name or kana contains the query text, newest first, one page at a time.
 */
namespace FortuneKit.Application.Customers;

/// <summary>顧客を検索する。</summary>
public sealed class SearchCustomersUseCase(ICustomerRepository repository)
{
    public Task<IReadOnlyList<CustomerSummaryDto>> ExecuteAsync(CustomerSearchQuery query) => repository.SearchAsync(query);
}
