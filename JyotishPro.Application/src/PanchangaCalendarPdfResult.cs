/*
 * Outcome of the panchanga calendar PDF.
 */
namespace JyotishPro.Application.Operations;

/// <summary>パンチャンガ暦PDFの出力結果。</summary>
public sealed record PanchangaCalendarPdfResult(
    string OutputPath,
    long BytesWritten,
    int PageCount,
    DateTimeOffset CreatedAt,
    string Message);
