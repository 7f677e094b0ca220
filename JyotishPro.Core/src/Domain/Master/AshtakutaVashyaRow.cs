/*
 * Maps a zodiac sign and a degree range, held as text, to its attraction group.
 */
namespace JyotishPro.Core.Domain.Master;
public sealed record AshtakutaVashyaRow(
    string Rashi,
    string RashiEn,
    string DegreeRange,
    string VashyaGroup);
