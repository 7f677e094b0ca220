/*
 * One chapter of the PDF report layout: its catalogue key and whether it is printed.
 */
namespace JyotishPro.Application.Operations;

/// <summary>PDF出力の章1件の表示設定（キーと表示／非表示）。並び順はリスト順。</summary>
public sealed record ReportChapterSetting(string Key, bool Enabled);
