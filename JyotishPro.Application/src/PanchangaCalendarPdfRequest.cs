/*
 * Inputs of the one-year panchanga calendar PDF.
 */
using FortuneKit.Application.Operations;

namespace JyotishPro.Application.Operations;

/// <summary>パンチャンガ暦PDFの出力要求。</summary>
public sealed record PanchangaCalendarPdfRequest(
    int Year,
    string OutputDirectory,
    PractitionerProfile? Profile = null,
    bool IsTrial = false,
    string? DesignThemeId = null);
