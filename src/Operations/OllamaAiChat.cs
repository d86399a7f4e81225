/*
 * The AI assistant on the local model; UsedAi is false when the model can't be reached.
 */
namespace FortuneKit.Application.Operations;

public sealed class OllamaAiChat(OllamaChatClient client) : ILocalAiChat
{
    public async Task<AiChatResult> AskAsync(AiChatRequest request, CancellationToken cancellationToken = default)
    {
        var answer = await client.ChatAsync(
            [new("system", request.SystemPrompt), .. request.History ?? [], new("user", request.Question)], cancellationToken);
        return answer is null
            ? new AiChatResult("ローカルAIに接続できません（FORTUNEKIT_AI_URL）。", false)
            : new AiChatResult(answer, true);
    }
}
