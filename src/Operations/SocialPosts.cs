/*
 * Holds a fixed list of social platforms with character limits, plus the request and result
 * records and a use case that hands the request to an injected generator unchanged. Platform and
 * MaxLength are separate fields in the request, and nothing here checks them against the catalog.
 */
namespace FortuneKit.Application.Operations;

// SNS投稿の媒体一覧と、媒体ごとの最大文字数。未知の id は既定の媒体に解決する。
public sealed record SocialPostPlatformInfo(string Id, string DisplayName, int MaxLength);

public static class SocialPostPlatformCatalog
{
    public const string DefaultId = "x";

    public static IReadOnlyList<SocialPostPlatformInfo> All { get; } =
    [
        new SocialPostPlatformInfo("x", "X（旧Twitter）", 140),
        new SocialPostPlatformInfo("instagram", "Instagram", 400),
        new SocialPostPlatformInfo("general", "汎用SNS", 300),
    ];

    /// <summary>
    /// Unlike the theme Normalize, this returns the catalog entry itself, so "Instagram" resolves
    /// to id "instagram" with limit 400. Null or "tiktok" gives the 140-character "x" entry. First
    /// throws if DefaultId is ever missing from All.
    /// </summary>
    public static SocialPostPlatformInfo Resolve(string id)
        => All.FirstOrDefault(p => string.Equals(p.Id, id, StringComparison.OrdinalIgnoreCase))
           ?? All.First(p => p.Id == DefaultId);
}

/// <summary>
/// ForbiddenTerms can be null as well as empty, so readers must handle both.
/// </summary>
public sealed record SocialPostRequest(
    string ProductLabel,
    string TopicSummary,
    string Platform,
    int MaxLength,
    IReadOnlyList<string> HashtagSeeds,
    IReadOnlyList<string>? ForbiddenTerms = null);

public sealed record SocialPostResult(
    string PostText,
    bool UsedLocalModel,
    string Mode,
    IReadOnlyList<string> Notes);

public sealed class GenerateSocialPostUseCase
{
    private readonly ISocialPostGenerator Generator;

    public GenerateSocialPostUseCase(ISocialPostGenerator generator)
    {
        Generator = generator;
    }

    public Task<SocialPostResult> ExecuteAsync(
        SocialPostRequest request,
        CancellationToken cancellationToken = default)
        => Generator.GenerateAsync(request, cancellationToken);
}
