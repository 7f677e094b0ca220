namespace JyotishPro.Presentation.Models;

/// <summary>
/// Pair-by-pair cell in the group compatibility heatmap, flattened for
/// DataGrid binding.
/// </summary>
public sealed record GroupPairRow(
    string NameA,
    string NameB,
    double TotalPoints,
    double MaxPoints,
    string Grade);
