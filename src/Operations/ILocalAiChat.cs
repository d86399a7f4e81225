/*
 * Sends an AiChatRequest asynchronously and returns an AiChatResult, with optional cancellation.
 */
namespace FortuneKit.Application.Operations;

public interface ILocalAiChat
{
    Task<AiChatResult> AskAsync(AiChatRequest request, CancellationToken cancellationToken = default);
}
