/*
 * Declares the asynchronous store for customers and their reading sessions. Customers can be set
 * up, counted, created, updated, deleted, fetched by id and searched. Create, update and fetch
 * return a CustomerDetailDto, while search returns the lighter CustomerListItemDto. Sessions can
 * only be created and listed, and every call takes an optional cancellation token.
 */
namespace FortuneKit.Application.Customers;

public interface ICustomerRepository
{
    Task InitializeAsync(CancellationToken cancellationToken = default);
    Task<int> CountAsync(CancellationToken cancellationToken = default);
    Task<CustomerDetailDto> CreateAsync(CreateCustomerRequest request, CancellationToken cancellationToken = default);
    Task<CustomerDetailDto> UpdateAsync(UpdateCustomerRequest request, CancellationToken cancellationToken = default);
    Task DeleteAsync(string customerId, CancellationToken cancellationToken = default);
    Task<CustomerDetailDto> GetByIdAsync(string customerId, CancellationToken cancellationToken = default);
    Task<IReadOnlyList<CustomerListItemDto>> SearchAsync(CustomerSearchQuery query, CancellationToken cancellationToken = default);
    Task<ReadingSessionDto> CreateReadingSessionAsync(CreateReadingSessionRequest request, CancellationToken cancellationToken = default);
    /// <summary>
    /// With no arguments this passes an empty customer id and a limit of 100.
    /// </summary>
    Task<IReadOnlyList<ReadingSessionDto>> ListReadingSessionsAsync(string customerId = "", int limit = 100, CancellationToken cancellationToken = default);
    /// <summary>
    /// The paged variant has no defaults, so callers must supply the customer id, the limit and the
    /// offset.
    /// </summary>
    Task<IReadOnlyList<ReadingSessionDto>> ListReadingSessionsPageAsync(string customerId, int limit, int offset, CancellationToken cancellationToken = default);
}
