/*
 * Outcome of the family compatibility matrix PDF, with the number of pairs scored.
 */
namespace JyotishPro.Application.Operations;

/// <summary>家族相性マトリクスPDFの出力結果。</summary>
public sealed record FamilyMatrixPdfResult(
    string OutputPath,
    long BytesWritten,
    int PageCount,
    int PairCount,
    DateTimeOffset CreatedAt,
    string Message);
