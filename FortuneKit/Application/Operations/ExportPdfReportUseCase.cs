/*
 * Use case behind the "export PDF report" command: hands the request to the registered report
 * exporter.
 */
namespace FortuneKit.Application.Operations;

/// <summary>鑑定書PDFを出力する。</summary>
public sealed class ExportPdfReportUseCase(IReadingReportExporter exporter)
{
    public Task<ReportExportResultDto> ExecuteAsync(ReportExportRequest request, CancellationToken cancellationToken = default) =>
        exporter.ExportAsync(request, cancellationToken);
}
