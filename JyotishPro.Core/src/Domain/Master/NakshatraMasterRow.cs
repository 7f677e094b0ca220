/*
 * Holds one lunar-mansion entry as a positional record; equality compares all fourteen fields.
 */
namespace JyotishPro.Core.Domain.Master;

/// <summary>
/// Nothing here checks degree order or pada range.
/// </summary>
public sealed record NakshatraMasterRow(
    int NakshatraNo,
    string SanskritName,
    string JapaneseKana,
    double StartDegZodiac,
    double EndDegZodiac,
    string StartSign,
    double StartSignDeg,
    string EndSign,
    double EndSignDeg,
    string RulingPlanet,
    int Pada,
    double PadaStartDeg,
    double PadaEndDeg,
    string PadaNavamshaSign);
