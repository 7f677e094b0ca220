/*
 * One theme's score for one year: level 0-2 (strength) or 3 (adjust), a machine-readable reason
 * code and the Japanese reason sentence.
 */
namespace JyotishPro.Application.Operations;

/// <summary>テーマ×年の算定結果（段階・理由コード・理由文）。</summary>
public sealed record ThemeYearScore(ThemeKind Theme, int Year, int Level, string ReasonCode, string ReasonText);
