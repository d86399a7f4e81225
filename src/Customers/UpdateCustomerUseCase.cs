/*
 * Forwards an update request to the repository unchanged and returns the resulting detail record;
 * this class adds no checks of its own.
 */
namespace FortuneKit.Application.Customers;

public sealed class UpdateCustomerUseCase
{
    private readonly ICustomerRepository _repository;

    public UpdateCustomerUseCase(ICustomerRepository repository)
    {
        _repository = repository;
    }

    public Task<CustomerDetailDto> ExecuteAsync(UpdateCustomerRequest request, CancellationToken cancellationToken = default)
    {
        return _repository.UpdateAsync(request, cancellationToken);
    }
}
