/*
 * Drafts a social-media post with the local llama-server from the topic summary and hashtag seeds
 * (the forbidden terms are never sent), then removes any forbidden term from the answer. When the
 * server is unavailable or gives no answer, the offline composer drafts the post.
 */
using FortuneKit.Application.Operations;

namespace FortuneKit.LocalAi;

/// <summary>端末内AIでSNS投稿の下書きを作る（使えなければ定型の下書き）。</summary>
public sealed class LlamaServerSocialPostGenerator(LlamaServerHost host, OfflineSocialPostComposer offlineComposer) : ISocialPostGenerator
{
    private const string SystemPrompt =
        "あなたは占い師のSNS投稿の下書きを作る日本語のライターです。" +
        "渡された要点だけを使い、140字程度の親しみやすい敬体の投稿文を1つ書いてください。" +
        "個人名・生年月日など個人を特定できる情報は書かないこと。断定や誇張はしないこと。" +
        "最後の行に渡されたハッシュタグをそのまま並べ、投稿文の本文のみを出力すること。";

    public async Task<SocialPostDraft> GenerateAsync(SocialPostRequest request, CancellationToken ct = default)
    {
        var user = $"要点: {request.TopicSummary}\nハッシュタグ: {OfflineSocialPostComposer.Hashtags(request.HashtagSeeds)}";
        var text = await host.CompleteAsync(SystemPrompt, user, ct) is { } answer
            ? OfflineSocialPostComposer.RemoveForbiddenTerms(answer, request.ForbiddenTerms).Trim()
            : "";
        return text.Length > 0
            ? new SocialPostDraft(text, "端末内AIで下書きを作成しました。")
            : offlineComposer.Compose(request);
    }
}
