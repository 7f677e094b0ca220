namespace JyotishPro.Presentation.Models;

/// <summary>
/// 惑星位置の 1 行。
/// </summary>
public sealed record PlanetPositionRow(
    string GrahaCode,
    string GrahaName,
    string RashiName,
    string DegreeText,
    int NakshatraNo,
    string NakshatraKana,
    int Pada,
    string RulingPlanetName,
    bool IsRetrograde,
    bool IsCombust,
    bool IsAscendant = false);
