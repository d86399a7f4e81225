/*
 * Takes plain text and asynchronously returns a LocalTextPolishResultDto, with optional
 * cancellation.
 */
namespace FortuneKit.Application.Operations;

public interface ILocalTextPolisher
{
    Task<LocalTextPolishResultDto> PolishAsync(string text, CancellationToken cancellationToken = default);
}
