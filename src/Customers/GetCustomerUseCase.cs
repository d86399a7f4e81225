/*
 * Fetches one customer by passing the id straight to the repository and returning whatever detail
 * record it yields.
 */
namespace FortuneKit.Application.Customers;

public sealed class GetCustomerUseCase
{
    private readonly ICustomerRepository _repository;

    public GetCustomerUseCase(ICustomerRepository repository)
    {
        _repository = repository;
    }

    public Task<CustomerDetailDto> ExecuteAsync(string customerId, CancellationToken cancellationToken = default)
    {
        return _repository.GetByIdAsync(customerId, cancellationToken);
    }
}
