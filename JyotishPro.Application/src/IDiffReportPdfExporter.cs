/*
 * Contract for the repeat-customer difference report PDF export, implemented in the PDF project.
 */
namespace JyotishPro.Application.Operations;

/// <summary>リピーター差分レポートPDFの出力。</summary>
public interface IDiffReportPdfExporter
{
    DiffReportPdfResult Export(DiffReportPdfRequest request);
}
