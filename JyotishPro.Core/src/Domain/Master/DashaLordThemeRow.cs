using JyotishPro.Core.Domain;

namespace JyotishPro.Core.Domain.Master;

/// <summary>
/// ダシャー支配星テーマの1行分。
/// Vimshottari Dasha の Maha Dasha 主テーマを惑星単位で扱う。
/// </summary>
public sealed record DashaLordThemeRow(
    int GrahaNo,
    string SanskritName,
    string JapaneseName,
    int DashaYears,
    int DashaOrder,
    string Theme,
    string Description);
