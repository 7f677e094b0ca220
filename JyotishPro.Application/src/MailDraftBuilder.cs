/*
 * Fits a generated reading text into a mail draft of about the target length. The reading is cut
 * into its 【heading】 sections; the category's sections come first (the theme deep dive for a
 * topic, the overview for the general category), the closing disclaimer is left out, and whole
 * sections are taken until the draft would pass the upper bound (target +10%), where the last one
 * is cut at a sentence end. An unknown category id resolves to the general category.
 */
using System.Text;
using JyotishPro.Application.Readings;

namespace JyotishPro.Application.Operations;

/// <summary>鑑定本文からメール鑑定のドラフト（目標字数の±10%）を組み立てる。</summary>
public static class MailDraftBuilder
{
    /// <summary>メール鑑定の相談分野（ID・表示名・鑑定本文のテーマ）。</summary>
    public sealed record CategoryOption(string Id, string Label, string ReadingTheme);

    /// <summary>組み立てたドラフト。</summary>
    public sealed record MailDraft(string Text, int TargetChars, int CharCount, int LowerBound, int UpperBound, IReadOnlyList<string> UsedHeadings);

    public static IReadOnlyList<CategoryOption> Categories { get; } =
    [
        new("general", "総合運", "総合"),
        new("love", "恋愛・結婚", "恋愛・結婚"),
        new("work", "仕事・転職", "仕事・転職"),
        new("money", "金運", "金運"),
        new("health", "健康", "健康"),
        new("relations", "人間関係", "対人"),
    ];

    /// <summary>IDから分野を引く。未知のIDは総合運。</summary>
    public static CategoryOption ResolveCategory(string? id) =>
        Categories.FirstOrDefault(c => c.Id == id) ?? Categories[0];

    /// <summary>ID・表示名・鑑定テーマ名のどれかで分野を引く（大文字小文字・前後空白を無視）。未知の語は総合運。</summary>
    public static CategoryOption ResolveCategoryFromLoose(string? text)
    {
        var t = (text ?? "").Trim();
        return Categories.FirstOrDefault(c =>
                   c.Id.Equals(t, StringComparison.OrdinalIgnoreCase) || c.Label == t || c.ReadingTheme == t)
               ?? Categories[0];
    }

    public static MailDraft Build(string readingText, string categoryId, int targetChars)
    {
        int lower = targetChars * 9 / 10, upper = targetChars * 11 / 10;
        // Each body keeps its non-blank lines, trimmed.
        var sections = ReadingTextSections.Split(readingText)
            .Select(s => (s.Heading, Body: string.Join("\n", s.Body.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))))
            .Where(s => !s.Heading.StartsWith("鑑定にあたって", StringComparison.Ordinal)).ToList();
        var lead = ResolveCategory(categoryId).Id == "general" ? "総論" : "テーマ別深掘り";
        var ordered = sections.Where(s => s.Heading.StartsWith(lead, StringComparison.Ordinal))
            .Concat(sections.Where(s => !s.Heading.StartsWith(lead, StringComparison.Ordinal)));

        var sb = new StringBuilder();
        var used = new List<string>();
        foreach (var (heading, body) in ordered)
        {
            var head = $"【{heading}】\n";
            var room = upper - sb.Length - head.Length - 1;
            var text = body.Length <= room ? body : CutAtSentence(body, room);
            if (text.Length == 0) continue;
            sb.Append(head).Append(text).Append('\n');
            used.Add(heading);
            if (sb.Length >= lower) break;
        }

        var draft = sb.ToString().TrimEnd();
        return new MailDraft(draft, targetChars, draft.Length, lower, upper, used);
    }

    /// <summary>最大 max 字までで最後の「。」の直後で切る（無ければ空）。</summary>
    private static string CutAtSentence(string body, int max)
    {
        if (max <= 0) return "";
        var end = body[..Math.Min(max, body.Length)].LastIndexOf('。');
        return end < 0 ? "" : body[..(end + 1)];
    }
}
