/*
 * Creates the customer tables when they do not exist yet.
 */
namespace FortuneKit.Application.Customers;

/// <summary>顧客データの保存先を用意する。</summary>
public sealed class InitializeCustomerStoreUseCase(ICustomerRepository repository)
{
    public Task ExecuteAsync() => repository.InitializeAsync();
}
