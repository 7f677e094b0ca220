/*
 * Groups fourteen read-only lookup-table lists into one sealed record, so all the tables travel
 * together; no scoring or validation happens here.
 */
using System.Collections.Generic;

namespace JyotishPro.Core.Domain.Master;

/// <summary>
/// Record equality compares list references, so two copies with equal rows but separate lists are
/// not equal.
/// </summary>
public sealed record AshtakutaMasterTables(
    IReadOnlyList<AshtakutaVarnaRow> Varna,
    IReadOnlyList<AshtakutaVashyaRow> Vashya,
    IReadOnlyList<AshtakutaVashyaMatrixRow> VashyaMatrix,
    IReadOnlyList<AshtakutaTaraRow> Tara,
    IReadOnlyList<AshtakutaYoniRow> Yoni,
    IReadOnlyList<AshtakutaYoniMatrixRow> YoniMatrix,
    IReadOnlyList<AshtakutaGanaRow> Gana,
    IReadOnlyList<AshtakutaGanaMatrixRow> GanaMatrix,
    IReadOnlyList<AshtakutaGrahaMaitriRashiLordRow> GrahaMaitriRashiLord,
    IReadOnlyList<AshtakutaGrahaMaitriFriendshipRow> GrahaMaitriFriendship,
    IReadOnlyList<AshtakutaGrahaMaitriScoringRow> GrahaMaitriScoring,
    IReadOnlyList<AshtakutaBhakootRow> Bhakoot,
    IReadOnlyList<AshtakutaNadiRow> Nadi,
    IReadOnlyList<AshtakutaNadiScoringRow> NadiScoring);
