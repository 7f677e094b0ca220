/*
 * Declares immutable positional records, one per reference-table row; they hold no logic, so
 * equality compares every field by value.
 */
namespace JyotishPro.Core.Domain.Master;

public sealed record AshtakutaGanaMatrixRow(
    string GroomGana,
    string BrideGana,
    double Points);

public sealed record AshtakutaGrahaMaitriRashiLordRow(
    string Rashi,
    string RashiEn,
    string Lord);

public sealed record AshtakutaGrahaMaitriFriendshipRow(
    string Graha,
    string Friend,
    string Neutral,
    string Enemy);

/// <summary>
/// Holds the relation in each direction as separate fields, so a row matches one ordered pair of
/// relations.
/// </summary>
public sealed record AshtakutaGrahaMaitriScoringRow(
    string RelationAToB,
    string RelationBToA,
    double Points,
    string Note);

public sealed record AshtakutaBhakootRow(
    string RashiDistancePair,
    string Dosha,
    double Points,
    string CancellationException);

public sealed record AshtakutaNadiRow(
    int NakshatraNo,
    string NakshatraName,
    string Nadi);

/// <summary>
/// Points is text here, unlike the numeric Points in the other rows, so it must be parsed before
/// use in a sum.
/// </summary>
public sealed record AshtakutaNadiScoringRow(
    string Condition,
    string Points,
    string Note);
