/*
 * Overwrites a customer's fields and returns it as stored; null when there is no such customer.
 */
namespace FortuneKit.Application.Customers;

/// <summary>顧客情報を更新する（無ければ null）。</summary>
public sealed class UpdateCustomerUseCase(ICustomerRepository repository)
{
    public Task<CustomerDetailDto?> ExecuteAsync(string customerId, CreateCustomerRequest request) => repository.UpdateAsync(customerId, request);
}
