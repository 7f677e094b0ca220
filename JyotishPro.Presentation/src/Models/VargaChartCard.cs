namespace JyotishPro.Presentation.Models;

/// <summary>
/// One Divisional Chart tile on the Details screen. Pairs a short
/// divisional label (e.g. "D9", "D10") with the pre-rendered SVG body.
/// </summary>
public sealed record VargaChartCard(string Label, string Svg);
