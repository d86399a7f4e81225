/*
 * Defines the contract for the local AI chat: a request carries a system prompt, the earlier turns
 * and the new question. The result pairs the answer with a UsedAi flag.
 */
namespace FortuneKit.Application.Operations;

public sealed record AiChatTurn(string Role, string Content);

public sealed record AiChatRequest(
    string SystemPrompt,
    IReadOnlyList<AiChatTurn> History,
    string Question);

public sealed record AiChatResult(string Answer, bool UsedAi);

public sealed class AskAiAssistantUseCase(ILocalAiChat chat)
{
    public Task<AiChatResult> ExecuteAsync(AiChatRequest request, CancellationToken cancellationToken = default)
        => chat.AskAsync(request, cancellationToken);
}
