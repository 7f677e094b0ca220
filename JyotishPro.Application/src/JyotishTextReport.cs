/*
 * Carries the inputs and outcome of a text report export, and defines the report's summary group
 * headings and the practitioner message heading and placeholder text. Nothing here writes a file:
 * the result record only pairs an output path with a byte count, a creation time and a message.
 */
using FortuneKit.Application.Operations;

namespace JyotishPro.Application.Operations;

/// <summary>テキスト鑑定書の出力要求。</summary>
public sealed record TextReportExportRequest(
    string CustomerName,
    string Theme,
    string RuleSetName,
    string ReadingText,
    IReadOnlyList<ReadingLineDto> SummaryLines,
    string OutputDirectory,
    TextReportFormat Format,
    PractitionerProfile? Profile = null);

public sealed record TextReportExportResult(
    string OutputPath,
    long BytesWritten,
    DateTimeOffset CreatedAt,
    string Message);

/// <summary>鑑定書本体の見出しの定義。</summary>
public static class TextReportSections
{
    /// <summary>ファイル出力へ載せる現況サマリの見出しグループ。</summary>
    public static readonly IReadOnlyList<string> RelevantSummaryGroups =
    [
        "命式",
        "グラハ",
        "ダシャー現況",
    ];

    /// <summary>鑑定士メッセージ欄の見出し。</summary>
    public const string MessagePlaceholderHeading = "■鑑定士からのメッセージ";

    /// <summary>鑑定士が自身の言葉で加筆する欄のプレースホルダ。</summary>
    public const string MessagePlaceholderBody = "（ここに鑑定士ご自身の言葉で編集・加筆してご納品ください）";
}
