/*
 * Deletes a customer with its reading sessions; false when there was no such customer.
 */
namespace FortuneKit.Application.Customers;

/// <summary>顧客を削除する（鑑定履歴も削除）。</summary>
public sealed class DeleteCustomerUseCase(ICustomerRepository repository)
{
    public Task<bool> ExecuteAsync(string customerId) => repository.DeleteAsync(customerId);
}
