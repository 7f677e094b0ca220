/*
 * Inputs of the purpose-based day selection PDF: purpose, first day and number of days.
 */
using FortuneKit.Application.Operations;

namespace JyotishPro.Application.Operations;

/// <summary>目的別択日レポートPDFの出力要求。</summary>
public sealed record TakujitsuReportPdfRequest(
    string Purpose,
    DateOnly FromDate,
    int Days,
    string OutputDirectory,
    string? CustomerName = null,
    PractitionerProfile? Profile = null,
    bool IsTrial = false,
    string? DesignThemeId = null);
