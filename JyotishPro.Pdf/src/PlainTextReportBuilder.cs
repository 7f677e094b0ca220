/*
 * Renders a text report as plain text: a title block with the customer, theme, rule set and date,
 * the reading text, the summary rows of the groups in TextReportSections.RelevantSummaryGroups,
 * the practitioner's message placeholder, and the practitioner profile with its disclaimer.
 * RtfReportBuilder formats the same lines as rich text.
 */
using System.Text;
using JyotishPro.Application.Operations;

namespace JyotishPro.Pdf;

/// <summary>鑑定文の整形テキスト（.txt）を組み立てる。</summary>
public static class PlainTextReportBuilder
{
    public static string Build(TextReportExportRequest request) => string.Join("\r\n", BuildLines(request)) + "\r\n";

    /// <summary>Headings start with 【, ■ or ＝ so RtfReportBuilder can set them in bold.</summary>
    internal static IReadOnlyList<string> BuildLines(TextReportExportRequest request)
    {
        var profile = request.Profile ?? JyotishBranding.DefaultProfile;
        var lines = new List<string>
        {
            "＝＝ インド占星術 鑑定書 ＝＝",
            $"お名前：{request.CustomerName} 様",
            $"鑑定テーマ：{(string.IsNullOrWhiteSpace(request.Theme) ? "（未設定）" : request.Theme)}",
            $"採用流派：{request.RuleSetName}",
            $"作成日：{DateTime.Now:yyyy年M月d日}",
            "",
        };
        lines.AddRange((request.ReadingText ?? "").Replace("\r\n", "\n").Split('\n'));

        foreach (var group in TextReportSections.RelevantSummaryGroups)
        {
            var rows = (request.SummaryLines ?? []).Where(l => l.Group == group).ToList();
            if (rows.Count == 0)
            {
                continue;
            }

            lines.Add("");
            lines.Add($"■{group}");
            foreach (var row in rows)
            {
                var rowText = new StringBuilder($"・{row.Label}：{row.Value}");
                if (!string.IsNullOrWhiteSpace(row.Note))
                {
                    rowText.Append($"（{row.Note}）");
                }

                lines.Add(rowText.ToString());
            }
        }

        lines.Add("");
        lines.Add(TextReportSections.MessagePlaceholderHeading);
        lines.Add(TextReportSections.MessagePlaceholderBody);
        lines.Add("");
        lines.Add("■鑑定者");
        foreach (var value in new[] { profile.Brand, profile.PractitionerName, profile.ContactEmail })
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                lines.Add(value);
            }
        }

        lines.Add("");
        lines.Add("■免責事項");
        lines.Add(profile.Disclaimer);
        return lines;
    }
}
