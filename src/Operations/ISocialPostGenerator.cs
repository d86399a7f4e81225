/*
 * Turns a SocialPostRequest into a SocialPostResult asynchronously, with optional cancellation.
 */
namespace FortuneKit.Application.Operations;

public interface ISocialPostGenerator
{
    Task<SocialPostResult> GenerateAsync(SocialPostRequest request, CancellationToken cancellationToken = default);
}
