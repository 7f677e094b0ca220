/*
 * Storage of appointments, with count and fee totals over a time range.
 */
namespace FortuneKit.Application.Practice;

/// <summary>予約の保存先。</summary>
public interface IPracticeRepository
{
    Task InitializeAsync();
    Task<AppointmentDto> CreateAppointmentAsync(CreateAppointmentRequest request);
    Task<IReadOnlyList<AppointmentDto>> ListAppointmentsAsync(int limit);

    /// <summary>from 以上 to 未満（null は無制限）に予定された予約の件数と料金合計。</summary>
    Task<(int Count, long Revenue)> SumAsync(DateTimeOffset? from, DateTimeOffset? to);
}
