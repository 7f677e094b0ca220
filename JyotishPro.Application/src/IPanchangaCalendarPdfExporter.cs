/*
 * Contract for the one-year panchanga calendar PDF export, implemented in the PDF project.
 */
namespace JyotishPro.Application.Operations;

/// <summary>パンチャンガ暦PDFの出力。</summary>
public interface IPanchangaCalendarPdfExporter
{
    PanchangaCalendarPdfResult Export(PanchangaCalendarPdfRequest request);
}
