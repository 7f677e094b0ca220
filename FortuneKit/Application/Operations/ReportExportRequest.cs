/*
 * Everything a reading report needs: customer, theme, ruleset, the reading text, the summary
 * table rows, the output folder, the edition, branding, chart images (SVG) and the design theme.
 */
namespace FortuneKit.Application.Operations;

/// <summary>鑑定書（PDF）の出力要求。</summary>
public sealed record ReportExportRequest(
    string CustomerName,
    string Theme,
    string RuleSetName,
    string ReadingText,
    IReadOnlyList<ReadingLineDto>? SummaryLines,
    string OutputDirectory,
    ReportExportKind Kind = ReportExportKind.Full,
    PractitionerProfile? Profile = null,
    IReadOnlyList<string>? ChartSvgs = null,
    bool IsTrial = false,
    string? DesignThemeId = null);
