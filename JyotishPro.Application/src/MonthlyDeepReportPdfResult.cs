namespace JyotishPro.Application.Operations;

/// <summary>月運深掘りレポートPDFの生成結果</summary>
/// <param name="OutputPath">出力PDFのパス</param>
/// <param name="BytesWritten">書き込んだバイト数</param>
/// <param name="PageCount">総ページ数</param>
/// <param name="CreatedAt">生成時刻</param>
/// <param name="Message">運用表示</param>
public sealed record MonthlyDeepReportPdfResult(
    string OutputPath,
    long BytesWritten,
    int PageCount,
    DateTimeOffset CreatedAt,
    string Message);
