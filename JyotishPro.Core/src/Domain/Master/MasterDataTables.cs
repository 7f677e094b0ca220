/*
 * Declares four immutable positional records with value equality, one per reference table, each
 * ending in a confidence string; they hold values as given and do no parsing or validation.
 */
namespace JyotishPro.Core.Domain.Master;

/// <summary>
/// Only DivisionCount is typed as int; segment widths, sign lists and start rules stay as text.
/// </summary>
public sealed record VargaRuleRow(
    string Varga,
    int DivisionCount,
    string SegmentWidth,
    string SignCategory,
    string CategorySigns,
    string StartRule,
    string Notes,
    string SourceConfidence);

/// <summary>
/// Degrees and ranges are strings, so any numeric comparison needs parsing first.
/// </summary>
public sealed record DignityMasterRow(
    string Planet,
    string ExaltationSign,
    string ExaltationDegree,
    string DebilitationSign,
    string DebilitationDegree,
    string OwnSigns,
    string MoolatrikonaSign,
    string MoolatrikonaRange,
    string RemainderOwnHouseRange,
    string SourceConfidence);

public sealed record FriendshipRow(
    string Planet,
    string FriendsNaisargika,
    string NeutralsNaisargika,
    string EnemiesNaisargika,
    string SourceConfidence);

/// <summary>
/// Aspected houses are held in a single string, not a collection.
/// </summary>
public sealed record GrahaDrishtiRuleRow(
    string Planet,
    string AspectedHousesFromSelf,
    string Notes,
    string RulesetAxis,
    string SourceConfidence);
