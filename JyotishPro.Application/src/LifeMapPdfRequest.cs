/*
 * Gathers the inputs for a life-map PDF: one person's reading, the years to cover, and an output
 * directory.
 */
using FortuneKit.Application.Operations;
using JyotishPro.Core.Domain;

namespace JyotishPro.Application.Operations;

/// <summary>
/// Every optional member defaults to null or false. A compatibility section takes a second pair of
/// readings and names.
/// </summary>
public sealed record LifeMapPdfRequest(
    string CustomerName,
    JyotishReading PersonReading,
    IReadOnlyList<int> Years,
    string OutputDirectory,
    PractitionerProfile? Profile = null,
    bool IsTrial = false,
    string? DesignThemeId = null,
    JyotishReading? CompatibilityReadingA = null,
    JyotishReading? CompatibilityReadingB = null,
    string? CompatibilityNameA = null,
    string? CompatibilityNameB = null);
