/*
 * Turns one booked appointment and an optional matched customer into the per-appointment input of
 * a preparation sheet. Build returns early, with chart fields left empty, when the customer is
 * unmatched, when the birthplace label cannot be resolved, or when the engine throws. Otherwise it
 * calculates the reading once and derives the ascendant, Moon, dasha and Sade Sati one-liners from
 * it. It then passes the engine and reading to the change-timeline builder for a date window that
 * ends on the target date. The private helpers resolve the birthplace label and shorten the last
 * note.
 */
using FortuneKit.Application.Customers;
using FortuneKit.Domain;
using JyotishPro.Core.Dasha;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Services;
namespace JyotishPro.Application.Operations;

/// <summary>
/// Profile, IsTrial and DesignThemeId default to null, false and null, so callers may omit them.
/// </summary>
public sealed record PrepSheetPdfRequest(
    DateOnly TargetDate,
    IReadOnlyList<PrepSheetAppointmentInput> Appointments,
    string OutputDirectory,
    FortuneKit.Application.Operations.PractitionerProfile? Profile = null,
    bool IsTrial = false,
    string? DesignThemeId = null);

public sealed record PrepSheetPdfResult(
    string OutputPath,
    long BytesWritten,
    int PageCount,
    DateTimeOffset CreatedAt,
    string Message);

public static class PrepSheetContentBuilder
{
    /// <summary>
    /// BirthTime may be null, and Build then uses noon. BirthPlaceLabel is parsed by
    /// ResolvePlaceFromLabel, either as a space-separated pair or as a single label.
    /// </summary>
    public sealed record CustomerLookup(
        string CustomerId,
        string DisplayName,
        DateOnly BirthDate,
        TimeOnly? BirthTime,
        Gender Gender,
        string BirthPlaceLabel);

    /// <summary>
    /// isAmbiguousMatch is read only when customer is null. In every other path it has no effect.
    /// </summary>
    public static PrepSheetAppointmentInput Build(
        IJyotishEngine engine,
        ChartSettings settings,
        FortuneKit.Application.Practice.AppointmentDto appointment,
        CustomerLookup? customer,
        DateOnly targetDate,
        ReadingSessionDto? lastSession,
        CockpitNoteEntry? lastNote,
        bool isAmbiguousMatch = false)
    {
        // With no customer, the note is set only for an ambiguous match. An ordinary unmatched
        // appointment gets neither chart data nor a note.
        if (customer is null)
        {
            return new PrepSheetAppointmentInput(
                appointment.CustomerName,
                appointment.ScheduledAt,
                appointment.Theme,
                appointment.Status,
                appointment.Memo,
                Reading: null,
                LagnaOneLine: null, MoonOneLine: null,
                CurrentDashaSummary: null,
                SadeSatiLabel: null,
                LastSessionLabel: null,
                LastMemoLabel: null,
                RecentChangeEvents: Array.Empty<JyotishChangeEvent>(),
                Note: isAmbiguousMatch
                    ? "同姓同名の顧客が複数登録されているため、自動での命式突合を見送りました。顧客管理から対象者を確認し、必要であれば手動で鑑定を実行してください。"
                    : null);
        }

        var place = ResolvePlaceFromLabel(customer.BirthPlaceLabel);
        // Unlike the engine failure below, an unresolved birthplace yields a note that names the
        // customer's display name.
        if (place is null)
        {
            return new PrepSheetAppointmentInput(
                appointment.CustomerName,
                appointment.ScheduledAt,
                appointment.Theme,
                appointment.Status,
                appointment.Memo,
                Reading: null,
                LagnaOneLine: null, MoonOneLine: null,
                CurrentDashaSummary: null,
                SadeSatiLabel: null,
                LastSessionLabel: null,
                LastMemoLabel: null,
                RecentChangeEvents: Array.Empty<JyotishChangeEvent>(),
                Note: $"「{customer.DisplayName}」の出生地が未設定のため命式を計算できません。顧客管理で出生地を登録してください。");
        }

        JyotishReading reading;
        string lagnaLine;
        string moonLine;
        string dashaLine;
        string sadeSatiLabel;
        string? lastSessionLabel;
        string? lastMemoLabel;
        List<JyotishChangeEvent> events;

        try
        {
            // Seconds are passed as 0, and the place label joins prefecture and name with no
            // separator.
            var birth = new BirthData(
                customer.BirthDate.Year, customer.BirthDate.Month, customer.BirthDate.Day,
                (customer.BirthTime ?? new TimeOnly(12, 0)).Hour,
                (customer.BirthTime ?? new TimeOnly(12, 0)).Minute,
                0,
                place.TimeZoneId,
                0,
                place.Latitude,
                place.Longitude,
                place.Prefecture + place.Name);
            reading = engine.Calculate(birth, settings);
        }
        catch (Exception)
        {
            // 不明な gazetteer エントリや不正な座標で engine が例外を投げても準備シート全体の生成を落とさないよう、
            // 命式の詳細は単一の注記ではなく空欄化して印刷可能性を維持する。
            return new PrepSheetAppointmentInput(
                appointment.CustomerName,
                appointment.ScheduledAt,
                appointment.Theme,
                appointment.Status,
                appointment.Memo,
                Reading: null,
                LagnaOneLine: null, MoonOneLine: null,
                CurrentDashaSummary: null,
                SadeSatiLabel: null,
                LastSessionLabel: null,
                LastMemoLabel: null,
                RecentChangeEvents: Array.Empty<JyotishChangeEvent>(),
                Note: null);
        }

        var lagna = reading.Chart.AscendantRashi;

        // The degree is formatted to one decimal, so 12.36 prints as 12.4.
        lagnaLine = $"ラグナ　{JyotishGlossary.JapaneseName(lagna)}（{reading.Chart.AscendantDegreeInRashi:F1}度）";

        // First throws if Positions has no Moon entry, so the reading must always contain one.
        var moon = reading.Positions.First(p => p.Graha == Graha.Moon);
        moonLine = $"月　{JyotishGlossary.JapaneseName(moon.Rashi)}　第{moon.Nakshatra.Number}宿 {moon.Nakshatra.JapaneseKana} 第{moon.Nakshatra.Pada}パダ";

        // The dasha is evaluated at the reading's transit as-of instant, not at targetDate. A null
        // result means that instant falls outside the timeline, and the fixed message is shown
        // instead.
        dashaLine = CurrentDashaSummary.Describe(reading.VimshottariTimeline, reading.CurrentGochara.AsOfUtc)
                    ?? "評価基準日はヴィムショッタリ・ダシャーの表示範囲外です。";

        sadeSatiLabel = reading.SadeSati.IsActive
            ? $"サデサティ該当中（{JyotishGlossary.JapaneseName(reading.SadeSati.Phase)}）"
            : "サデサティ非該当";

        // The window starts at midnight of the last session's local calendar day, or six months
        // before the target date when there is no session. Both values are built with a zero UTC
        // offset.
        var fromDate = lastSession is not null
            ? new DateTimeOffset(DateOnly.FromDateTime(lastSession.CreatedAt.LocalDateTime).ToDateTime(TimeOnly.MinValue), TimeSpan.Zero)
            : new DateTimeOffset(targetDate.AddMonths(-6).ToDateTime(TimeOnly.MinValue), TimeSpan.Zero);

        var toDate = new DateTimeOffset(targetDate.ToDateTime(TimeOnly.MinValue), TimeSpan.Zero);
        // If the last session was on the target date or later, the start would not precede the
        // end. It is pulled back to one day before the target date, so the window is never empty.
        if (fromDate >= toDate) fromDate = toDate.AddDays(-1);
        // Only the first three events are kept, in the order the timeline builder returns them.
        events = JyotishChangeTimelineBuilder.Build(engine, reading, fromDate, toDate).Take(3).ToList();

        // The label shows the session's local date followed by its theme.
        lastSessionLabel = lastSession is not null
            ? $"{lastSession.CreatedAt.ToLocalTime():yyyy/MM/dd} {lastSession.Theme}"
            : null;
        lastMemoLabel = lastNote is not null ? Truncate(lastNote.Text, 220) : null;

        return new PrepSheetAppointmentInput(
            appointment.CustomerName,
            appointment.ScheduledAt,
            appointment.Theme,
            appointment.Status,
            appointment.Memo,
            reading,
            LagnaOneLine: lagnaLine,
            MoonOneLine: moonLine,
            CurrentDashaSummary: dashaLine,
            SadeSatiLabel: sadeSatiLabel,
            LastSessionLabel: lastSessionLabel,
            LastMemoLabel: lastMemoLabel,
            RecentChangeEvents: events,
            Note: null);
    }

    /// <summary>
    /// The label is first split at the first space into two parts for a city lookup. If that finds
    /// nothing, or the label has no space, the whole label is resolved instead.
    /// </summary>
    private static GeoPlace? ResolvePlaceFromLabel(string? label)
    {
        if (string.IsNullOrWhiteSpace(label)) return null;
        var trimmed = label.Trim();
        var parts = trimmed.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 2)
        {
            var city = BirthPlaceGazetteer.ResolveCity(parts[0], parts[1]);
            if (city is not null) return city;
        }
        return BirthPlaceGazetteer.Resolve(label);
    }

    /// <summary>
    /// Input is trimmed first. For example, a 300-character note becomes its first 220 characters
    /// plus an ellipsis, while a note of 220 characters or fewer is returned unchanged.
    /// </summary>
    private static string Truncate(string text, int maxLength)
    {
        var normalized = text.Trim();
        return normalized.Length <= maxLength ? normalized : normalized[..maxLength] + "…";
    }
}

public sealed record JyotishChangeEvent(
    DateTimeOffset Date,
    string Category,
    string Title,
    string Detail);
