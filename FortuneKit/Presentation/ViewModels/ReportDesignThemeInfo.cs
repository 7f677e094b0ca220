/*
 * A PDF design theme as the settings screen lists it: the id passed with export requests and its label.
 */
namespace FortuneKit.Presentation.ViewModels;

/// <summary>PDF鑑定書のデザインテーマ（ID と表示名）。</summary>
public sealed record ReportDesignThemeInfo(string Id, string DisplayName);
