/*
 * Outcome of the single-theme PDF; an empty path means the export failed and Message says why.
 */
namespace JyotishPro.Application.Operations;

/// <summary>テーマ別ライフマップ（個別）PDFの出力結果。</summary>
public sealed record ThemeDetailPdfResult(
    string OutputPath,
    long BytesWritten,
    int PageCount,
    DateTimeOffset CreatedAt,
    string Message);
