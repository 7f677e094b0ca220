/*
 * Contract for rendering a reading report as page images (PNG bytes) without writing a file.
 */
namespace FortuneKit.Application.Operations;

/// <summary>鑑定書のページ画像プレビュー。</summary>
public interface IReadingReportPreviewer
{
    Task<IReadOnlyList<byte[]>> RenderPagesAsync(ReportExportRequest request, CancellationToken cancellationToken = default);
}
