/*
 * Records a reading session by forwarding the request to the same customer repository and
 * returning the session record it creates, unchanged.
 */
namespace FortuneKit.Application.Customers;

public sealed class CreateReadingSessionUseCase
{
    private readonly ICustomerRepository _repository;

    public CreateReadingSessionUseCase(ICustomerRepository repository)
    {
        _repository = repository;
    }

    public Task<ReadingSessionDto> ExecuteAsync(CreateReadingSessionRequest request, CancellationToken cancellationToken = default)
    {
        return _repository.CreateReadingSessionAsync(request, cancellationToken);
    }
}
