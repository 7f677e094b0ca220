/*
 * Read-only access to the master tables the engine works from. It provides rule and lookup rows,
 * place data and descriptive text, plus finders that return null for a missing entry instead of
 * throwing.
 */
using System.Collections.Generic;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Domain.Master;

namespace JyotishPro.Core.Services;

/// <summary>
/// マスタ参照の抽象。
/// </summary>
public interface IJyotishMasterProvider
{
    /// <summary>
    /// Returns the same MasterIntegrityReport type that IJyotishEngine.VerifyMaster exposes.
    /// </summary>
    MasterIntegrityReport VerifyMaster();

    /// <summary>
    /// These are rows of the type PanchangaCalculator.Compute needs to resolve the Moon's sidereal
    /// longitude to a lunar mansion.
    /// </summary>
    IReadOnlyList<NakshatraMasterRow> NakshatraPadas { get; }
    IReadOnlyList<VargaRuleRow> VargaRules { get; }
    IReadOnlyList<DignityMasterRow> Dignities { get; }
    IReadOnlyList<FriendshipRow> Friendships { get; }
    IReadOnlyList<GrahaDrishtiRuleRow> DrishtiRules { get; }
    IReadOnlyList<YogaConditionRow> YogaConditions { get; }
    IReadOnlyList<ManglikDoshaRuleRow> ManglikDoshaRules { get; }
    IReadOnlyList<PanchangaFormulaRow> PanchangaFormulas { get; }
    AshtakutaMasterTables Ashtakuta { get; }

    IReadOnlyList<GeoPlace> BirthPlaces { get; }

    IReadOnlyList<RashiMasterRow> RashiMasters { get; }
    IReadOnlyList<HouseMasterRow> HouseMasters { get; }
    IReadOnlyList<GrahaMasterRow> GrahaMasters { get; }
    IReadOnlyList<DashaLordThemeRow> DashaLordThemes { get; }

    /// <summary>
    /// ナクシャトラの解説文。
    /// </summary>
    /// <param name="nakshatraNo">ナクシャトラ番号 1〜27。</param>
    /// <returns>解説文。見つからないときは null。</returns>
    string? FindNakshatraDescription(int nakshatraNo);

    /// <summary>
    /// ナクシャトラのパダ別注記。
    /// </summary>
    /// <param name="nakshatraNo">ナクシャトラ番号 1〜27。</param>
    /// <param name="pada">パダ 1〜4。</param>
    /// <returns>見つからないときは null。</returns>
    string? FindNakshatraPadaNote(int nakshatraNo, int pada);
}
