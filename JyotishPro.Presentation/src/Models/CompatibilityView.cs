using JyotishPro.Core.Domain;

namespace JyotishPro.Presentation.Models;

/// <summary>
/// Holds the pair of readings + resulting Ashtakuta for the pairwise
/// Compatibility screen.
/// </summary>
public sealed record CompatibilityView(
    string NameA,
    string NameB,
    JyotishReading ReadingA,
    JyotishReading ReadingB,
    AshtakutaResult Result);
