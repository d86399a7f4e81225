/*
 * Forwards a create request to the repository and returns the detail record it produces; this
 * class adds no validation or mapping.
 */
namespace FortuneKit.Application.Customers;

public sealed class CreateCustomerUseCase
{
    private readonly ICustomerRepository _repository;

    public CreateCustomerUseCase(ICustomerRepository repository)
    {
        _repository = repository;
    }

    public Task<CustomerDetailDto> ExecuteAsync(CreateCustomerRequest request, CancellationToken cancellationToken = default)
    {
        return _repository.CreateAsync(request, cancellationToken);
    }
}
