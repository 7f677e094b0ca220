/*
 * One booked appointment: id, customer name, scheduled time (local offset), fee in yen, theme,
 * status and memo.
 */
namespace FortuneKit.Application.Practice;

/// <summary>予約 1 件。</summary>
public sealed record AppointmentDto(
    string AppointmentId,
    string CustomerName,
    DateTimeOffset ScheduledAt,
    int Fee,
    string Theme,
    string Status,
    string Memo);
