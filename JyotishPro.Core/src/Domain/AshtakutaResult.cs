/*
 * Immutable Ashtakuta compatibility result: the eight kuta scores, their total out of the maximum,
 * and the Manglik check of each partner.
 */
namespace JyotishPro.Core.Domain;

/// <summary>アシュタクータ相性判定の結果。</summary>
public sealed record AshtakutaResult(
    IReadOnlyList<KutaScore> Kutas,
    double TotalPoints,
    double MaxPoints,
    ManglikDoshaResult GroomManglik,
    ManglikDoshaResult BrideManglik);
