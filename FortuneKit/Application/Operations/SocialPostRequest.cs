/*
 * What a social-post draft is made from: the shell's topic summary (no name; null before a reading
 * exists), the hashtag seeds, and the terms (customer names) the draft must not contain.
 */
namespace FortuneKit.Application.Operations;

/// <summary>SNS投稿下書きの材料。</summary>
public sealed record SocialPostRequest(
    string? TopicSummary,
    IReadOnlyList<string> HashtagSeeds,
    IReadOnlyList<string>? ForbiddenTerms);
