/*
 * Inputs of the single-theme life map PDF: one reading, one theme and the years to score.
 */
using FortuneKit.Application.Operations;
using JyotishPro.Core.Domain;

namespace JyotishPro.Application.Operations;

/// <summary>テーマ別ライフマップ（個別）PDFの出力要求。</summary>
public sealed record ThemeDetailPdfRequest(
    string CustomerName,
    JyotishReading PersonReading,
    ThemeKind Theme,
    IReadOnlyList<int> Years,
    string OutputDirectory,
    PractitionerProfile? Profile = null,
    bool IsTrial = false,
    string? DesignThemeId = null);
