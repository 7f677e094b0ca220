/*
 * Keeps customers and their reading sessions in two SQLite tables. Birth dates are stored as day
 * numbers, birth times as ticks, instants as UTC ticks. Search matches the text inside the name or
 * kana, newest customer first, with the theme of each customer's latest session. Deleting a
 * customer deletes its sessions (foreign key cascade).
 */
using FortuneKit.Application.Customers;
using FortuneKit.Data.Sqlite;
using FortuneKit.Domain;
using Microsoft.Data.Sqlite;

namespace FortuneKit.Data.Customers;

/// <summary>顧客・鑑定履歴の SQLite 保存。</summary>
public sealed class SqliteCustomerRepository(ISqliteConnectionFactory connections) : ICustomerRepository
{
    public async Task InitializeAsync()
    {
        await using var connection = await connections.OpenAsync();
        // IF NOT EXISTS lets this run on every start without touching existing rows. The other
        // methods assume these tables exist, so it has to complete first. ON DELETE CASCADE only
        // takes effect because SqliteConnectionFactory opens connections with foreign keys
        // enforced. The index on (customer_id, created_at) serves the latest-theme subquery in
        // SearchAsync and the ordering in ListReadingSessionsAsync.
        await SqliteCommands.Create(connection, """
            CREATE TABLE IF NOT EXISTS customers (
                customer_id TEXT PRIMARY KEY,
                display_name TEXT NOT NULL,
                kana TEXT NOT NULL,
                birth_day INTEGER NOT NULL,
                birth_time INTEGER NULL,
                gender TEXT NOT NULL,
                birth_place TEXT NOT NULL,
                notes TEXT NOT NULL,
                created_at INTEGER NOT NULL,
                updated_at INTEGER NOT NULL);
            CREATE TABLE IF NOT EXISTS reading_sessions (
                session_id TEXT PRIMARY KEY,
                customer_id TEXT NOT NULL REFERENCES customers(customer_id) ON DELETE CASCADE,
                created_at INTEGER NOT NULL,
                ruleset_id TEXT NOT NULL,
                theme TEXT NOT NULL,
                display_name TEXT NOT NULL,
                birth_date_text TEXT NOT NULL,
                gender_text TEXT NOT NULL,
                reading_text TEXT NOT NULL,
                chart_snapshot_json TEXT NOT NULL);
            CREATE INDEX IF NOT EXISTS ix_reading_sessions_customer ON reading_sessions(customer_id, created_at);
            """).ExecuteNonQueryAsync();
    }

    /// <summary>
    /// The text is trimmed, and empty text matches every customer. Otherwise instr does a
    /// case-sensitive substring test on the name or the kana, so "田" matches "山田". Limit and Offset
    /// page through the results, newest customer first. rowid breaks ties between rows created in
    /// the same tick.
    /// </summary>
    public async Task<IReadOnlyList<CustomerSummaryDto>> SearchAsync(CustomerSearchQuery query)
    {
        await using var connection = await connections.OpenAsync();
        // The correlated subquery returns the theme of the customer's newest session. It yields
        // NULL when the customer has no sessions, which column 6 maps to null.
        await using var command = SqliteCommands.Create(connection, """
            SELECT c.customer_id, c.display_name, c.kana, c.birth_day, c.birth_time, c.gender,
                   (SELECT s.theme FROM reading_sessions s WHERE s.customer_id = c.customer_id
                    ORDER BY s.created_at DESC, s.rowid DESC LIMIT 1)
            FROM customers c
            WHERE @text = '' OR instr(c.display_name, @text) > 0 OR instr(c.kana, @text) > 0
            ORDER BY c.created_at DESC, c.rowid DESC
            LIMIT @limit OFFSET @offset
            """, ("@text", query.Text.Trim()), ("@limit", query.Limit), ("@offset", query.Offset));
        var items = new List<CustomerSummaryDto>();
        await using var reader = await command.ExecuteReaderAsync();
        while (await reader.ReadAsync())
        {
            // Gender is stored as the enum name, so Enum.Parse throws on any text that is not a
            // Gender member name. The birth day is turned back from its day number.
            items.Add(new CustomerSummaryDto(
                reader.GetString(0), reader.GetString(1), reader.GetString(2),
                DateOnly.FromDayNumber(reader.GetInt32(3)), ReadTime(reader, 4), Enum.Parse<Gender>(reader.GetString(5)),
                reader.IsDBNull(6) ? null : reader.GetString(6)));
        }

        return items;
    }

    /// <summary>
    /// Only the columns CustomerDetailDto carries are read, so kana and notes are not returned. A
    /// missing id gives null rather than an exception.
    /// </summary>
    public async Task<CustomerDetailDto?> GetAsync(string customerId)
    {
        await using var connection = await connections.OpenAsync();
        await using var command = SqliteCommands.Create(connection,
            "SELECT customer_id, display_name, birth_day, birth_time, gender, birth_place FROM customers WHERE customer_id = @id", ("@id", customerId));
        await using var reader = await command.ExecuteReaderAsync();
        if (!await reader.ReadAsync())
        {
            return null;
        }

        return new CustomerDetailDto(
            reader.GetString(0), reader.GetString(1), DateOnly.FromDayNumber(reader.GetInt32(2)),
            ReadTime(reader, 3), Enum.Parse<Gender>(reader.GetString(4)), reader.GetString(5));
    }

    /// <summary>
    /// The id is a GUID in "N" form, which is 32 hex digits with no hyphens. created_at and
    /// updated_at get the same tick. The returned DTO is built from the request rather than read
    /// back from the database.
    /// </summary>
    public async Task<CustomerDetailDto> CreateAsync(CreateCustomerRequest request)
    {
        var id = Guid.NewGuid().ToString("N");
        var now = DateTimeOffset.UtcNow.UtcTicks;
        await using var connection = await connections.OpenAsync();
        // The parameter array spreads Fields between the id and the timestamp, so the names in
        // VALUES must match the names Fields produces.
        await SqliteCommands.Create(connection, """
            INSERT INTO customers (customer_id, display_name, kana, birth_day, birth_time, gender, birth_place, notes, created_at, updated_at)
            VALUES (@id, @name, @kana, @day, @time, @gender, @place, @notes, @now, @now)
            """, [("@id", id), .. Fields(request), ("@now", now)]).ExecuteNonQueryAsync();
        return Detail(id, request);
    }

    /// <summary>
    /// created_at is left as it was and only updated_at moves. Zero affected rows means no customer
    /// has that id, and the method then returns null.
    /// </summary>
    public async Task<CustomerDetailDto?> UpdateAsync(string customerId, CreateCustomerRequest request)
    {
        await using var connection = await connections.OpenAsync();
        var rows = await SqliteCommands.Create(connection, """
            UPDATE customers SET display_name = @name, kana = @kana, birth_day = @day, birth_time = @time,
                gender = @gender, birth_place = @place, notes = @notes, updated_at = @now
            WHERE customer_id = @id
            """, [("@id", customerId), .. Fields(request), ("@now", DateTimeOffset.UtcNow.UtcTicks)]).ExecuteNonQueryAsync();
        return rows > 0 ? Detail(customerId, request) : null;
    }

    /// <summary>
    /// Returns true only when a row was removed. That customer's sessions disappear through the
    /// cascade, not through a separate delete.
    /// </summary>
    public async Task<bool> DeleteAsync(string customerId)
    {
        await using var connection = await connections.OpenAsync();
        return await SqliteCommands.Create(connection, "DELETE FROM customers WHERE customer_id = @id", ("@id", customerId))
            .ExecuteNonQueryAsync() > 0;
    }

    /// <summary>
    /// createdAt is taken once, so the stored ticks and the returned DTO carry the same instant.
    /// Because foreign keys are enforced, a CustomerId with no customer row makes the insert fail
    /// with a constraint error.
    /// </summary>
    public async Task<ReadingSessionDto> AddReadingSessionAsync(CreateReadingSessionRequest request)
    {
        var createdAt = DateTimeOffset.UtcNow;
        await using var connection = await connections.OpenAsync();
        await SqliteCommands.Create(connection, """
            INSERT INTO reading_sessions (session_id, customer_id, created_at, ruleset_id, theme, display_name,
                birth_date_text, gender_text, reading_text, chart_snapshot_json)
            VALUES (@id, @customer, @at, @ruleset, @theme, @name, @birth, @gender, @text, @json)
            """,
            ("@id", Guid.NewGuid().ToString("N")), ("@customer", request.CustomerId), ("@at", createdAt.UtcTicks),
            ("@ruleset", request.RuleSetId), ("@theme", request.Theme), ("@name", request.DisplayName),
            ("@birth", request.BirthDateText), ("@gender", request.GenderText), ("@text", request.ReadingText),
            ("@json", request.ChartSnapshotJson)).ExecuteNonQueryAsync();
        return new ReadingSessionDto(createdAt, request.Theme, request.RuleSetId, request.ChartSnapshotJson, request.ReadingText);
    }

    public async Task<IReadOnlyList<ReadingSessionDto>> ListReadingSessionsAsync(string customerId, int limit)
    {
        await using var connection = await connections.OpenAsync();
        await using var command = SqliteCommands.Create(connection, """
            SELECT created_at, theme, ruleset_id, chart_snapshot_json, reading_text FROM reading_sessions
            WHERE customer_id = @customer ORDER BY created_at DESC, rowid DESC LIMIT @limit
            """, ("@customer", customerId), ("@limit", limit));
        var sessions = new List<ReadingSessionDto>();
        await using var reader = await command.ExecuteReaderAsync();
        while (await reader.ReadAsync())
        {
            // Stored UTC ticks come back as a DateTimeOffset with a zero offset, not in local
            // time.
            sessions.Add(new ReadingSessionDto(
                new DateTimeOffset(reader.GetInt64(0), TimeSpan.Zero),
                reader.GetString(1), reader.GetString(2), reader.GetString(3), reader.GetString(4)));
        }

        return sessions;
    }

    /// <summary>
    /// The birth date is stored as DateOnly.DayNumber, counting days from 0001-01-01, so 2000-01-01
    /// becomes 730119. A birth time of 09:30 becomes 342000000000 ticks. A null time passes null,
    /// which SqliteCommands turns into DBNull.
    /// </summary>
    private static (string, object?)[] Fields(CreateCustomerRequest request) =>
    [
        ("@name", request.DisplayName), ("@kana", request.Kana), ("@day", request.BirthDate.DayNumber),
        ("@time", request.BirthTime?.Ticks), ("@gender", request.Gender.ToString()), ("@place", request.BirthPlace),
        ("@notes", request.Notes),
    ];

    private static CustomerDetailDto Detail(string customerId, CreateCustomerRequest request) =>
        new(customerId, request.DisplayName, request.BirthDate, request.BirthTime, request.Gender, request.BirthPlace);

    /// <summary>
    /// A NULL column gives null. Otherwise the ticks written by Fields are rebuilt into a TimeOnly.
    /// </summary>
    private static TimeOnly? ReadTime(SqliteDataReader reader, int ordinal) =>
        reader.IsDBNull(ordinal) ? null : new TimeOnly(reader.GetInt64(ordinal));
}
