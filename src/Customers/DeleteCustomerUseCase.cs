/*
 * Deletes a customer by passing its id to the repository; the task finishes when that call does
 * and carries no value.
 */
namespace FortuneKit.Application.Customers;

public sealed class DeleteCustomerUseCase
{
    private readonly ICustomerRepository _repository;

    public DeleteCustomerUseCase(ICustomerRepository repository)
    {
        _repository = repository;
    }

    public Task ExecuteAsync(string customerId, CancellationToken cancellationToken = default)
    {
        return _repository.DeleteAsync(customerId, cancellationToken);
    }
}
