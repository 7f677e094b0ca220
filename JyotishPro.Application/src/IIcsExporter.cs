/*
 * Contract for the iCalendar appointment export, implemented in the PDF project.
 */
namespace JyotishPro.Application.Operations;

/// <summary>予約の iCalendar (.ics) 出力。</summary>
public interface IIcsExporter
{
    IcsExportResult Export(IcsExportRequest request);
}
