/*
 * One chapter row in the report studio: the catalog's key, name and description with a bindable
 * show/hide flag.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using JyotishPro.Application.Operations;

namespace JyotishPro.Presentation.ViewModels;

/// <summary>鑑定書スタジオの章1行（表示／非表示を切り替えられる）。</summary>
public sealed partial class ReportStudioChapterItem(ReportChapterInfo info, bool enabled) : ObservableObject
{
    public string Key => info.Key;

    public string DisplayName => info.DisplayName;

    public string Description => info.Description;

    [ObservableProperty] private bool _enabled = enabled;
}
