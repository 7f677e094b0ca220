/*
 * An appointment to book: customer name, time, fee in yen, theme, status and memo.
 */
namespace FortuneKit.Application.Practice;

/// <summary>予約登録の入力。</summary>
public sealed record CreateAppointmentRequest(
    string CustomerName,
    DateTimeOffset ScheduledAt,
    int Fee,
    string Theme,
    string Status,
    string Memo);
