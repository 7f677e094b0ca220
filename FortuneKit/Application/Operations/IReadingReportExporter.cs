/*
 * Contract for writing a reading report file.
 */
namespace FortuneKit.Application.Operations;

/// <summary>鑑定書ファイルの出力。</summary>
public interface IReadingReportExporter
{
    Task<ReportExportResultDto> ExportAsync(ReportExportRequest request, CancellationToken cancellationToken = default);
}
