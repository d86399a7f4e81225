/*
 * Writes a social post on the local model, or by rules when it can't be reached.
 */
namespace FortuneKit.Application.Operations;

public sealed class OllamaSocialPostGenerator(OllamaChatClient client) : ISocialPostGenerator
{
    public async Task<SocialPostResult> GenerateAsync(SocialPostRequest request, CancellationToken cancellationToken = default)
    {
        var platform = SocialPostPlatformCatalog.Resolve(request.Platform);
        // A MaxLength of zero or less falls back to the platform's limit.
        var limit = request.MaxLength > 0 ? request.MaxLength : platform.MaxLength;
        // Each seed gets one leading # and loses its spaces: "##tarot day" becomes "#tarotday".
        var hashtags = string.Join(" ", (request.HashtagSeeds ?? []).Select(seed => "#" + seed.TrimStart('#').Replace(" ", "")));
        var answer = await client.ChatAsync(
            [new("user", $"{platform.DisplayName}向けの{limit}文字以内の投稿文\n商品: {request.ProductLabel}\n話題: {request.TopicSummary}\nハッシュタグ: {hashtags}")],
            cancellationToken);
        // Without a model answer, the body comes from product and topic and the hashtags go on a
        // tail line; with one, tail stays empty since the hashtags were only in the prompt.
        var body = answer?.Trim() ?? $"【{request.ProductLabel}】{request.TopicSummary}";
        var tail = answer is null ? "\n" + hashtags : "";
        var notes = new List<string>();

        foreach (var term in (request.ForbiddenTerms ?? []).Where(term => term.Length > 0 && (body.Contains(term) || tail.Contains(term))))
        {
            // Removal repeats because deleting can join a new occurrence: with term "ab", "aabb"
            // becomes "ab", then "".
            while (body.Contains(term) || tail.Contains(term))
            {
                (body, tail) = (body.Replace(term, ""), tail.Replace(term, ""));
            }

            notes.Add($"使えない語「{term}」を除きました。");
        }

        if (body.Length + tail.Length > limit)
        {
            // Limit 10 with a 4-character tail keeps 5 body characters plus "…", filling the limit
            // exactly.
            body = body[..Math.Max(0, limit - tail.Length - 1)] + "…";
            notes.Add($"{limit}文字に収まるよう本文を短くしました。");
        }

        var post = body + tail;
        return new SocialPostResult(post[..Math.Min(post.Length, limit)], answer is not null, answer is null ? "rules" : "local-model", notes);
    }
}
