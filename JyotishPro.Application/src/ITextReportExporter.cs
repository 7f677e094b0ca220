/*
 * Contract for the plain-text or RTF reading report export, implemented in the PDF project.
 */
namespace JyotishPro.Application.Operations;

/// <summary>テキスト鑑定書（.txt / .rtf）の出力。</summary>
public interface ITextReportExporter
{
    TextReportExportResult Export(TextReportExportRequest request);
}
