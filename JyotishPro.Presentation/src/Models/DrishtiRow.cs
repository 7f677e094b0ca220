namespace JyotishPro.Presentation.Models;

/// <summary>
/// 凝視の 1 行。
/// </summary>
public sealed record DrishtiRow(
    string GrahaCode,
    string GrahaName,
    int FromHouse,
    string AspectedHousesText);
