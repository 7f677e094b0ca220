/*
 * Use case behind the social-post command: drafts a post from the shell's topic summary, hashtag
 * seeds and forbidden terms.
 */
namespace FortuneKit.Application.Operations;

/// <summary>SNS投稿の下書きを作る。</summary>
public sealed class GenerateSocialPostUseCase(ISocialPostGenerator generator)
{
    public Task<SocialPostDraft> ExecuteAsync(SocialPostRequest request, CancellationToken ct = default) =>
        generator.GenerateAsync(request, ct);
}
