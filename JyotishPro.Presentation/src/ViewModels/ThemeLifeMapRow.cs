/*
 * Builds one theme's row of yearly cells and derives its display label, adding a ※ marker only
 * when every cell is at level 0.
 */
using System.Collections.Generic;
using System.Linq;
using JyotishPro.Application.Operations;

namespace JyotishPro.Presentation.ViewModels;
/// <summary>
/// An empty Cells list never counts as all-normal, so its label stays unmarked.
/// </summary>
public sealed record ThemeLifeMapRow(
    ThemeKind Theme,
    string ThemeLabel,
    IReadOnlyList<ThemeLifeMapCell> Cells)
{
    // 全セルが Normal (Level 0) を示す行か
    public bool IsAllNormalInRange => Cells.Count > 0 && Cells.All(c => c.Level == ThemeScoreCalculator.LevelNormal);

    // ※が付くのは IsAllNormalInRange の行だけ
    public string DisplayLabel => IsAllNormalInRange ? ThemeLabel + "※" : ThemeLabel;
}
