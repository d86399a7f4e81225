/*
 * Posts a non-streaming chat to the local model's Ollama-compatible /api/chat.
 */
using System.Net.Http.Json;
using System.Text.Json;

namespace FortuneKit.Application.Operations;

public sealed class OllamaChatClient(string baseUrl, string model)
{
    private static readonly HttpClient Http = new();

    public async Task<string?> ChatAsync(IEnumerable<AiChatTurn> messages, CancellationToken cancellationToken = default)
    {
        try
        {
            using var response = await Http.PostAsJsonAsync(
                new Uri(new Uri(baseUrl), "/api/chat"), new { model, stream = false, messages }, cancellationToken);
            var reply = await response.EnsureSuccessStatusCode().Content.ReadFromJsonAsync<JsonElement>(cancellationToken);
            // The reply text sits at message.content.
            return reply.GetProperty("message").GetProperty("content").GetString();
        }
        catch (HttpRequestException)
        {
            // Refused connections and non-success statuses become null, which callers read as an
            // unreachable model; other exceptions propagate.
            return null;
        }
    }

    /// <summary>
    /// ContinueWith turns a failed request into false rather than an exception.
    /// </summary>
    public Task<bool> IsAvailableAsync()
        => Http.GetAsync(baseUrl).ContinueWith(answer => answer.IsCompletedSuccessfully && answer.Result.IsSuccessStatusCode);
}
