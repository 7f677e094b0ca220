/*
 * A social-post draft: the post text and the mode, a status line naming how it was produced.
 */
namespace FortuneKit.Application.Operations;

/// <summary>SNS投稿の下書きと、その作成方法を示す状態文。</summary>
public sealed record SocialPostDraft(string Text, string Mode);
