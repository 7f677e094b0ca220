/*
 * Holds one year's cell for a theme: its level, symbol and reason text, where level 0 counts as
 * normal for the row.
 */
using JyotishPro.Application.Operations;

namespace JyotishPro.Presentation.ViewModels;
public sealed record ThemeLifeMapCell(
    ThemeKind Theme,
    string ThemeLabel,
    int Year,
    int Level,
    string Symbol,
    string ReasonText);
