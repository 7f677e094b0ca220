/*
 * Keeps appointments in one SQLite table, the scheduled instant as UTC ticks (read back in local
 * time). Listing is latest scheduled first; sums count appointments and add fees over a half-open
 * time range.
 */
using FortuneKit.Application.Practice;
using FortuneKit.Data.Sqlite;

namespace FortuneKit.Data.Practice;

/// <summary>予約の SQLite 保存。</summary>
public sealed class SqlitePracticeRepository(ISqliteConnectionFactory connections) : IPracticeRepository
{
    /// <summary>
    /// IF NOT EXISTS makes repeated calls harmless. The scheduled_at index backs both the
    /// newest-first listing and the range filter in SumAsync.
    /// </summary>
    public async Task InitializeAsync()
    {
        await using var connection = await connections.OpenAsync();
        await SqliteCommands.Create(connection, """
            CREATE TABLE IF NOT EXISTS appointments (
                appointment_id TEXT PRIMARY KEY,
                customer_name TEXT NOT NULL,
                scheduled_at INTEGER NOT NULL,
                fee INTEGER NOT NULL,
                theme TEXT NOT NULL,
                status TEXT NOT NULL,
                memo TEXT NOT NULL,
                created_at INTEGER NOT NULL);
            CREATE INDEX IF NOT EXISTS ix_appointments_scheduled ON appointments(scheduled_at);
            """).ExecuteNonQueryAsync();
    }

    public async Task<AppointmentDto> CreateAppointmentAsync(CreateAppointmentRequest request)
    {
        // The instant is stored as UTC ticks, so 10:00+09:00 and 01:00Z store the same value. The
        // returned ScheduledAt is converted to local time to match what ListAppointmentsAsync
        // reads back.
        var appointment = new AppointmentDto(Guid.NewGuid().ToString("N"), request.CustomerName, request.ScheduledAt.ToLocalTime(),
            request.Fee, request.Theme, request.Status, request.Memo);
        await using var connection = await connections.OpenAsync();
        await SqliteCommands.Create(connection, """
            INSERT INTO appointments (appointment_id, customer_name, scheduled_at, fee, theme, status, memo, created_at)
            VALUES (@id, @name, @at, @fee, @theme, @status, @memo, @now)
            """,
            ("@id", appointment.AppointmentId), ("@name", request.CustomerName), ("@at", request.ScheduledAt.UtcTicks),
            ("@fee", request.Fee), ("@theme", request.Theme), ("@status", request.Status), ("@memo", request.Memo),
            ("@now", DateTimeOffset.UtcNow.UtcTicks)).ExecuteNonQueryAsync();
        return appointment;
    }

    /// <summary>
    /// Appointments are listed latest scheduled first, with rowid ordering appointments that share
    /// the same instant.
    /// </summary>
    public async Task<IReadOnlyList<AppointmentDto>> ListAppointmentsAsync(int limit)
    {
        await using var connection = await connections.OpenAsync();
        await using var command = SqliteCommands.Create(connection, """
            SELECT appointment_id, customer_name, scheduled_at, fee, theme, status, memo FROM appointments
            ORDER BY scheduled_at DESC, rowid DESC LIMIT @limit
            """, ("@limit", limit));
        var items = new List<AppointmentDto>();
        await using var reader = await command.ExecuteReaderAsync();
        while (await reader.ReadAsync())
        {
            // The stored ticks are read as UTC with a zero offset and then shown in the machine's
            // local time, so the original offset of the request is not kept.
            items.Add(new AppointmentDto(
                reader.GetString(0), reader.GetString(1), new DateTimeOffset(reader.GetInt64(2), TimeSpan.Zero).ToLocalTime(),
                reader.GetInt32(3), reader.GetString(4), reader.GetString(5), reader.GetString(6)));
        }

        return items;
    }

    /// <summary>
    /// from is inclusive and to is exclusive, and a null bound leaves that side open. For example,
    /// from 1 April to 1 May counts April only, and an appointment exactly at 1 May falls into the
    /// next range. COALESCE turns the NULL sum of an empty match into 0.
    /// </summary>
    public async Task<(int Count, long Revenue)> SumAsync(DateTimeOffset? from, DateTimeOffset? to)
    {
        await using var connection = await connections.OpenAsync();
        await using var command = SqliteCommands.Create(connection, """
            SELECT COUNT(*), COALESCE(SUM(fee), 0) FROM appointments
            WHERE (@from IS NULL OR scheduled_at >= @from) AND (@to IS NULL OR scheduled_at < @to)
            """, ("@from", from?.UtcTicks), ("@to", to?.UtcTicks));
        await using var reader = await command.ExecuteReaderAsync();
        // An aggregate query without GROUP BY returns exactly one row even when nothing matches,
        // so the result of ReadAsync is not checked.
        await reader.ReadAsync();
        return (reader.GetInt32(0), reader.GetInt64(1));
    }
}
