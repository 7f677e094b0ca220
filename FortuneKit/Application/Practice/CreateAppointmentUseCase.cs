/*
 * Books an appointment under a new id and returns it.
 */
namespace FortuneKit.Application.Practice;

/// <summary>予約を登録する。</summary>
public sealed class CreateAppointmentUseCase(IPracticeRepository repository)
{
    public Task<AppointmentDto> ExecuteAsync(CreateAppointmentRequest request) => repository.CreateAppointmentAsync(request);
}
