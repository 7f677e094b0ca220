/*
 * Reads one customer by id; null when there is no such customer.
 */
namespace FortuneKit.Application.Customers;

/// <summary>顧客を 1 件取得する（無ければ null）。</summary>
public sealed class GetCustomerUseCase(ICustomerRepository repository)
{
    public Task<CustomerDetailDto?> ExecuteAsync(string customerId) => repository.GetAsync(customerId);
}
