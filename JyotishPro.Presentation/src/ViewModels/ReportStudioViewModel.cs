/*
 * Drives the premium report studio: the order and visibility of the standard and lifetime PDF
 * chapters plus one custom message chapter, loaded from and saved to IReportLayoutStore. The PDF
 * exporter reads the same store, so a saved layout applies from the next PDF on. Chapters come
 * from ReportLayoutCatalog; a saved layout keeps its order, drops keys the catalog no longer
 * knows and gets newer catalog chapters appended as shown.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JyotishPro.Application.Operations;

namespace JyotishPro.Presentation.ViewModels;

/// <summary>PDF鑑定書スタジオ（章の順序・表示とオリジナル章）。</summary>
public sealed partial class ReportStudioViewModel : ObservableObject
{
    private readonly IReportLayoutStore _store;

    public ReportStudioViewModel(IReportLayoutStore store)
    {
        _store = store;
        Apply(_store.Load() ?? ReportLayoutCatalog.CreateDefault());
    }

    public ObservableCollection<ReportStudioChapterItem> StandardChapters { get; } = new();

    public ObservableCollection<ReportStudioChapterItem> LifetimeChapters { get; } = new();

    [ObservableProperty] private string _customChapterTitle = "";
    [ObservableProperty] private string _customChapterBody = "";
    [ObservableProperty] private string _statusMessage = "章の順序と表示を整えて「保存」すると、次に作るPDFから反映されます。";

    private void Apply(ReportLayoutSettings settings)
    {
        Fill(StandardChapters, ReportLayoutCatalog.StandardChapters, settings.StandardChapters);
        Fill(LifetimeChapters, ReportLayoutCatalog.LifetimeChapters, settings.LifetimeChapters);
        CustomChapterTitle = settings.CustomChapterTitle ?? "";
        CustomChapterBody = settings.CustomChapterBody ?? "";
    }

    private static void Fill(ObservableCollection<ReportStudioChapterItem> target, IReadOnlyList<ReportChapterInfo> catalog, IReadOnlyList<ReportChapterSetting>? saved)
    {
        target.Clear();
        foreach (var setting in saved ?? [])
        {
            var info = catalog.FirstOrDefault(c => c.Key == setting.Key);
            if (info is not null && target.All(t => t.Key != setting.Key))
                target.Add(new ReportStudioChapterItem(info, setting.Enabled));
        }

        foreach (var info in catalog.Where(c => target.All(t => t.Key != c.Key)))
            target.Add(new ReportStudioChapterItem(info, true));
    }

    [RelayCommand]
    private void MoveUp(ReportStudioChapterItem? item) => Move(item, -1);

    [RelayCommand]
    private void MoveDown(ReportStudioChapterItem? item) => Move(item, 1);

    /// <summary>同じ一覧の中で1つ上下へ動かす。端では何もしない。</summary>
    private void Move(ReportStudioChapterItem? item, int delta)
    {
        if (item is null) return;
        var list = StandardChapters.Contains(item) ? StandardChapters : LifetimeChapters;
        var from = list.IndexOf(item);
        var to = from + delta;
        if (from >= 0 && to >= 0 && to < list.Count) list.Move(from, to);
    }

    [RelayCommand]
    private void Save()
    {
        _store.Save(new ReportLayoutSettings(
            StandardChapters.Select(c => new ReportChapterSetting(c.Key, c.Enabled)).ToList(),
            LifetimeChapters.Select(c => new ReportChapterSetting(c.Key, c.Enabled)).ToList())
        {
            CustomChapterTitle = CustomChapterTitle.Trim(),
            CustomChapterBody = CustomChapterBody.Trim(),
        });
        StatusMessage = "鑑定書のレイアウトを保存しました。次に作るPDFから反映されます。";
    }

    /// <summary>既定（全章表示・カタログ順・オリジナル章なし）に戻す。保存するまで PDF は変わらない。</summary>
    [RelayCommand]
    private void ResetToDefault()
    {
        Apply(ReportLayoutCatalog.CreateDefault());
        StatusMessage = "既定のレイアウトに戻しました（保存すると反映されます）。";
    }
}
