/*
 * Passes the search query and cancellation token unchanged to the repository and returns its list
 * of rows as given, with no extra filtering.
 */
namespace FortuneKit.Application.Customers;

public sealed class SearchCustomersUseCase
{
    private readonly ICustomerRepository _repository;

    public SearchCustomersUseCase(ICustomerRepository repository)
    {
        _repository = repository;
    }

    public Task<IReadOnlyList<CustomerListItemDto>> ExecuteAsync(
        CustomerSearchQuery query,
        CancellationToken cancellationToken = default)
    {
        return _repository.SearchAsync(query, cancellationToken);
    }
}
