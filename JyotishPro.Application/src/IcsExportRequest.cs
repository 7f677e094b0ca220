/*
 * Inputs of the iCalendar export: the appointments and the window [FromDate, FromDate+Days).
 */
using FortuneKit.Application.Practice;

namespace JyotishPro.Application.Operations;

/// <summary>予約カレンダー（.ics）の出力要求。</summary>
public sealed record IcsExportRequest(
    IReadOnlyList<AppointmentDto> Appointments,
    DateOnly FromDate,
    int Days,
    string OutputDirectory);
