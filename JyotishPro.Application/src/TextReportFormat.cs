/*
 * The file formats of the text report export.
 */
namespace JyotishPro.Application.Operations;

/// <summary>テキスト鑑定書の出力形式（.txt / .rtf）。</summary>
public enum TextReportFormat
{
    PlainText,
    Rtf,
}
