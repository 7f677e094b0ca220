/*
 * Outcome of the lecturer kit PDF.
 */
namespace JyotishPro.Application.Operations;

/// <summary>講師キットPDFの出力結果。</summary>
public sealed record LecturerKitPdfResult(
    string OutputPath,
    long BytesWritten,
    int PageCount,
    DateTimeOffset CreatedAt,
    string Message);
