namespace JyotishPro.Presentation.Models;

/// <summary>
/// 品位の 1 行。
/// </summary>
public sealed record DignityRow(
    string GrahaCode,
    string GrahaName,
    string StatusName,
    string DegreeText,
    bool IsRetrograde,
    bool IsCombust,
    string Notes);
