/*
 * Outcome of the iCalendar export, with the number of events written.
 */
namespace JyotishPro.Application.Operations;

/// <summary>予約カレンダー（.ics）の出力結果。</summary>
public sealed record IcsExportResult(
    string OutputPath,
    long BytesWritten,
    int EventCount,
    DateTimeOffset CreatedAt,
    string Message);
