/*
 * Registers a customer under a new id and returns it as stored.
 */
namespace FortuneKit.Application.Customers;

/// <summary>顧客を登録する。</summary>
public sealed class CreateCustomerUseCase(ICustomerRepository repository)
{
    public Task<CustomerDetailDto> ExecuteAsync(CreateCustomerRequest request) => repository.CreateAsync(request);
}
