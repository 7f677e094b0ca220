/*
 * Lists appointments, latest scheduled first, at most limit of them.
 */
namespace FortuneKit.Application.Practice;

/// <summary>予約を予定日時の新しい順に取得する。</summary>
public sealed class ListAppointmentsUseCase(IPracticeRepository repository)
{
    public Task<IReadOnlyList<AppointmentDto>> ExecuteAsync(int limit) => repository.ListAppointmentsAsync(limit);
}
