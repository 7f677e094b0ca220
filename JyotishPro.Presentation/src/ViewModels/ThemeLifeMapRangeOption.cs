namespace JyotishPro.Presentation.ViewModels;

/// <summary>
/// テーマ別ライフマップの範囲切替コンボの選択肢（表示範囲のモードと表示文字列）。
/// </summary>
public sealed record ThemeLifeMapRangeOption(ThemeLifeMapRangeMode Mode, string Label);
