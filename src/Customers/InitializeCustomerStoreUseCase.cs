/*
 * Starts store initialization by returning the repository's own task, so awaiting it waits for
 * that call to finish.
 */
namespace FortuneKit.Application.Customers;

public sealed class InitializeCustomerStoreUseCase
{
    private readonly ICustomerRepository _repository;

    public InitializeCustomerStoreUseCase(ICustomerRepository repository)
    {
        _repository = repository;
    }

    public Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        return _repository.InitializeAsync(cancellationToken);
    }
}
