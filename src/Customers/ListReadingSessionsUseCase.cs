/*
 * Lists reading sessions through the repository in two ways: capped at a limit that defaults to
 * 100 with an empty customer id, or as a page set by limit and offset.
 */
namespace FortuneKit.Application.Customers;

public sealed class ListReadingSessionsUseCase
{
    private readonly ICustomerRepository _repository;

    public ListReadingSessionsUseCase(ICustomerRepository repository)
    {
        _repository = repository;
    }

    public Task<IReadOnlyList<ReadingSessionDto>> ExecuteAsync(string customerId = "", int limit = 100, CancellationToken cancellationToken = default)
    {
        return _repository.ListReadingSessionsAsync(customerId, limit, cancellationToken);
    }

    /// <summary>
    /// Under usual offset paging, limit 20 with offset 40 asks for the third page of 20.
    /// </summary>
    public Task<IReadOnlyList<ReadingSessionDto>> ExecutePageAsync(string customerId, int limit, int offset, CancellationToken cancellationToken = default)
    {
        return _repository.ListReadingSessionsPageAsync(customerId, limit, offset, cancellationToken);
    }
}
