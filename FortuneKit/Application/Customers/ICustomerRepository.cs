/*
 * Storage of customers and their reading sessions.
 */
namespace FortuneKit.Application.Customers;

/// <summary>顧客と鑑定履歴の保存先。</summary>
public interface ICustomerRepository
{
    Task InitializeAsync();
    Task<IReadOnlyList<CustomerSummaryDto>> SearchAsync(CustomerSearchQuery query);
    Task<CustomerDetailDto?> GetAsync(string customerId);
    Task<CustomerDetailDto> CreateAsync(CreateCustomerRequest request);
    /// <summary>
    /// Takes the same request type as CreateAsync as the full set of new fields; the nullable
    /// result leaves room for an id with no stored customer.
    /// </summary>
    Task<CustomerDetailDto?> UpdateAsync(string customerId, CreateCustomerRequest request);
    Task<bool> DeleteAsync(string customerId);
    Task<ReadingSessionDto> AddReadingSessionAsync(CreateReadingSessionRequest request);
    /// <summary>
    /// limit caps how many sessions come back, and ListReadingSessionsUseCase passes the caller's
    /// value through unchanged.
    /// </summary>
    Task<IReadOnlyList<ReadingSessionDto>> ListReadingSessionsAsync(string customerId, int limit);
}
