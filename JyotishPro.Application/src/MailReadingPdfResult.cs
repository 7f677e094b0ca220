/*
 * Outcome of the mail reading PDF, with the draft body's character count.
 */
namespace JyotishPro.Application.Operations;

/// <summary>メール鑑定PDFの出力結果。</summary>
public sealed record MailReadingPdfResult(
    string OutputPath,
    long BytesWritten,
    int PageCount,
    int CharCount,
    DateTimeOffset CreatedAt,
    string Message);
