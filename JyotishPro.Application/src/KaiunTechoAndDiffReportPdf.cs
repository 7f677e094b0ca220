/*
 * Immutable records for two PDF outputs: a caller fills a request, and the matching result reports
 * the file's path, size, page count and creation time.
 */
using FortuneKit.Application.Operations;
using JyotishPro.Core.Domain;
using JyotishPro.Rulesets;

namespace JyotishPro.Application.Operations;

/// <summary>
/// Profile, IsTrial and DesignThemeId are optional, so callers who omit them get null, false and
/// null.
/// </summary>
public sealed record KaiunTechoPdfRequest(
    string CustomerName,
    int Year,
    JyotishReading PersonReading,
    string OutputDirectory,
    FortuneKit.Application.Operations.PractitionerProfile? Profile = null,
    bool IsTrial = false,
    string? DesignThemeId = null);

public sealed record KaiunTechoPdfResult(
    string OutputPath,
    long BytesWritten,
    int PageCount,
    DateTimeOffset CreatedAt,
    string Message);

/// <summary>
/// The event lists are exposed as IReadOnlyList, so the record offers no way to add or remove
/// events.
/// </summary>
public sealed record DiffReportPdfRequest(
    string CustomerName,
    DateTimeOffset FromDate,
    DateTimeOffset ToDate,
    bool HasPriorReading,
    IReadOnlyList<JyotishChangeEvent> SinceLastEvents,
    IReadOnlyList<JyotishChangeEvent> UpcomingEvents,
    string CurrentStatusLine,
    string OutputDirectory,
    FortuneKit.Application.Operations.PractitionerProfile? Profile = null,
    bool IsTrial = false,
    string? DesignThemeId = null);

/// <summary>
/// Same shape as KaiunTechoPdfResult but a separate type, so the two results cannot be swapped by
/// mistake.
/// </summary>
public sealed record DiffReportPdfResult(
    string OutputPath,
    long BytesWritten,
    int PageCount,
    DateTimeOffset CreatedAt,
    string Message);
