/*
 * Inputs of the family compatibility matrix PDF: 3-6 members with calculated readings.
 */
using FortuneKit.Application.Operations;

namespace JyotishPro.Application.Operations;

/// <summary>家族相性マトリクスPDFの出力要求。</summary>
public sealed record FamilyMatrixPdfRequest(
    string FamilyName,
    IReadOnlyList<FamilyMatrixMember> Members,
    string OutputDirectory,
    PractitionerProfile? Profile = null,
    bool IsTrial = false,
    string? DesignThemeId = null);
