/*
 * Outcome of the day selection PDF, with the number of recommended days.
 */
namespace JyotishPro.Application.Operations;

/// <summary>目的別択日レポートPDFの出力結果。</summary>
public sealed record TakujitsuReportPdfResult(
    string OutputPath,
    long BytesWritten,
    int PageCount,
    int RecommendedCount,
    DateTimeOffset CreatedAt,
    string Message);
