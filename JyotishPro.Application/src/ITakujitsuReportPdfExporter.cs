/*
 * Contract for the purpose-based day selection PDF export, implemented in the PDF project.
 */
namespace JyotishPro.Application.Operations;

/// <summary>目的別択日レポートPDFの出力。</summary>
public interface ITakujitsuReportPdfExporter
{
    TakujitsuReportPdfResult Export(TakujitsuReportPdfRequest request);
}
