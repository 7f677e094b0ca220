/*
 * Composes a social-post draft without AI: one line per "label: value" part of the topic summary
 * (parts separated by ／), a closing line and the hashtags, with every forbidden term (and each
 * space-separated part of it, e.g. a given name) removed. RemoveForbiddenTerms is shared with the
 * AI generator.
 */
using System.Text;
using FortuneKit.Application.Operations;

namespace FortuneKit.LocalAi;

/// <summary>AIを使わずにSNS投稿の下書きを組み立てる。</summary>
public sealed class OfflineSocialPostComposer
{
    public SocialPostDraft Compose(SocialPostRequest request)
    {
        var sb = new StringBuilder("星の巡りから、いまのテーマを読み解きました。\n");
        foreach (var part in (request.TopicSummary ?? "").Split('／', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var colon = part.IndexOfAny([':', '：']);
            sb.Append("・").AppendLine(colon < 0 ? part : $"{part[..colon].Trim()}：{part[(colon + 1)..].Trim()}");
        }
        sb.AppendLine("流れを知ることは、自分らしい選択の助けになります。気になる方はお気軽にご相談ください。");
        sb.AppendLine().Append(Hashtags(request.HashtagSeeds));
        return new SocialPostDraft(RemoveForbiddenTerms(sb.ToString(), request.ForbiddenTerms), "定型文で下書きを作成しました（端末内AIは使用していません）。");
    }

    /// <summary>種語をハッシュタグ列（空白区切り、先頭 #）にする。</summary>
    public static string Hashtags(IReadOnlyList<string> seeds) =>
        string.Join(" ", seeds.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => "#" + string.Concat(s.TrimStart('#').Where(c => !char.IsWhiteSpace(c)))));

    /// <summary>禁止語とその空白区切りの各部分（姓・名など）を本文から取り除く。</summary>
    public static string RemoveForbiddenTerms(string text, IReadOnlyList<string>? terms)
    {
        var words = (terms ?? [])
            .SelectMany(t => t.Split([' ', '　'], StringSplitOptions.RemoveEmptyEntries).Append(t.Trim()))
            .Where(w => w.Length > 0)
            .Distinct()
            .OrderByDescending(w => w.Length);
        foreach (var w in words)
            text = text.Replace(w, "", StringComparison.OrdinalIgnoreCase);
        return text;
    }
}
