using FortuneKit.Application.Operations;
using JyotishPro.Core.Domain;
using JyotishPro.Rulesets;

namespace JyotishPro.Application.Operations;

/// <summary>
/// Input request for the Follow-up Center bulk letter PDF.
/// Carries per-customer letters plus the snapshot context
/// (today / month window / skipped list / disclaimer).
/// </summary>
public sealed record FollowUpCenterPdfRequest(
    DateOnly Today,
    DateOnly ToDate,
    int Months,
    int TotalCustomerCount,
    IReadOnlyList<FollowUpLetterInput> Letters,
    IReadOnlyList<string> SkippedCustomerNames,
    string Disclaimer,
    string OutputDirectory,
    PractitionerProfile? Profile = null,
    bool IsTrial = false,
    string? DesignThemeId = null);

/// <summary>
/// Result returned to the caller after the bulk letter PDF is finalized.
/// </summary>
public sealed record FollowUpCenterPdfResult(
    string OutputPath,
    long BytesWritten,
    int PageCount,
    int CustomerCount,
    int EventCount,
    DateTimeOffset CreatedAt,
    string Message);

/// <summary>
/// Input row for the consultation prep sheet PDF.
/// </summary>
public sealed record PrepSheetAppointmentInput(
    string CustomerName,
    DateTimeOffset ScheduledAt,
    string Theme,
    string Status,
    string Memo,
    JyotishReading? Reading,
    string? LagnaOneLine,
    string? MoonOneLine,
    string? CurrentDashaSummary,
    string? SadeSatiLabel,
    string? LastSessionLabel,
    string? LastMemoLabel,
    IReadOnlyList<JyotishChangeEvent> RecentChangeEvents,
    string? Note = null);
