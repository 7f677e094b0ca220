/*
 * Holds one zodiac sign's names with its social class and that class's numeric rank.
 */
namespace JyotishPro.Core.Domain.Master;
public sealed record AshtakutaVarnaRow(
    string Rashi,
    string RashiEn,
    string Varna,
    int VarnaRank);
