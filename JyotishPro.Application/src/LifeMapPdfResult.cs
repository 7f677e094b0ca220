/*
 * Outcome of the theme life map PDF; an empty path means the export failed and Message says why.
 */
namespace JyotishPro.Application.Operations;

/// <summary>テーマ別ライフマップPDFの出力結果。</summary>
public sealed record LifeMapPdfResult(
    string OutputPath,
    long BytesWritten,
    int PageCount,
    DateTimeOffset CreatedAt,
    string Message);
