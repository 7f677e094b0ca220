/*
 * Immutable records with value equality and no validation, so callers must supply display-ready
 * values.
 */
namespace JyotishPro.Presentation.ViewModels;

public sealed record ThemeDetailBarPoint(int Year, int Level, string Symbol, double BarHeight, string ReasonText);
public sealed record ThemeHighlightCard(string Title, string ValueText, string DetailText);
