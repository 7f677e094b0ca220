/*
 * Immutable positional records, one per reference-table row, with no logic, so each field keeps
 * its cell as given and any parsing or lookup is left to callers.
 */
namespace JyotishPro.Core.Domain.Master;

public sealed record YogaConditionRow(
    int No,
    string YogaName,
    string Category,
    string ConditionExpression,
    string SourceConfidence,
    string Remarks);

public sealed record ManglikDoshaRuleRow(
    string Item,
    string Content,
    string SourceConfidence);

/// <summary>
/// TotalCount and UnitAngle are strings, so they must be parsed before any arithmetic.
/// </summary>
public sealed record PanchangaFormulaRow(
    string Element,
    string TotalCount,
    string UnitAngle,
    string Formula,
    string Detail);

/// <summary>
/// As records, two rows with equal fields compare equal.
/// </summary>
public sealed record RashiMasterRow(
    int RashiNo,
    string SanskritName,
    string JapaneseKana,
    string JapaneseName,
    string Element,
    string Guna,
    string RulingPlanet,
    string Symbol,
    string Description);

public sealed record HouseMasterRow(
    int HouseNo,
    string SanskritName,
    string JapaneseKana,
    string JapaneseName,
    string Karakatva,
    string Description);
