/*
 * Port for drafting a social-media post from a topic summary; the draft must never contain the
 * request's forbidden terms (the customer's name).
 */
namespace FortuneKit.Application.Operations;

/// <summary>SNS投稿の下書きを作る。</summary>
public interface ISocialPostGenerator
{
    Task<SocialPostDraft> GenerateAsync(SocialPostRequest request, CancellationToken ct = default);
}
