/*
 * Outcome of a reading report export: the written file, its size, when it was made and a message.
 */
namespace FortuneKit.Application.Operations;

/// <summary>鑑定書の出力結果。</summary>
public sealed record ReportExportResultDto(string OutputPath, long BytesWritten, DateTimeOffset CreatedAt, string Message);
