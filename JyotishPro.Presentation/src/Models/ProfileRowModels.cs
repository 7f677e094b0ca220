/*
 * Immutable positional records, each holding one table row for a profile screen. Every field is
 * set once through the constructor, and rows compare equal when all their fields match.
 */
namespace JyotishPro.Presentation.Models;

public sealed record VargaMatrixRow(
    string GrahaCode,
    string GrahaName,
    string D1,
    string D2,
    string D3,
    string D7,
    string D9,
    string D10,
    string D12);

/// <summary>
/// Start, end and duration arrive as already formatted text, so this row holds no date values to
/// sort or compare.
/// </summary>
public sealed record DashaRow(
    string LevelLabel,
    int    Depth,
    string LordCode,
    string LordName,
    string StartText,
    string EndText,
    string DurationText,
    bool   IsCurrent);

public sealed record YogaRow(
    string Name,
    string Category,
    bool   IsFormed,
    string ConditionSummary,
    string Notes);

public sealed record KutaRow(
    string KutaName,
    double Points,
    double MaxPoints,
    string Detail);

public sealed record GocharaRow(
    string GrahaCode,
    string GrahaName,
    string RashiName,
    int    HouseFromMoon,
    string Tendency);
