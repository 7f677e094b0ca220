/*
 * Contract for the monthly deep report PDF export, implemented in the PDF project.
 */
namespace JyotishPro.Application.Operations;

/// <summary>月運深掘りレポートPDFの出力。</summary>
public interface IMonthlyDeepReportPdfExporter
{
    MonthlyDeepReportPdfResult Export(MonthlyDeepReportPdfRequest request);
}
