/*
 * Builds sorted dictionary rows for every nakshatra pada and yoga once, then keeps two observable
 * filtered lists and their selections in step with the search texts. Changing a search text fires
 * a generated change hook that refills the list, rewrites the summary and moves the selection to
 * the first visible row when the old one drops out. Chart screens jump in through SelectNakshatra,
 * which clears the search first, or through SearchAndSelectYoga, which only sets the yoga text.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using JyotishPro.Presentation.Models;
using JyotishPro.Core.Services;

namespace JyotishPro.Presentation.ViewModels;

/// <summary>
/// ライブラリ画面の分類サマリ（分野 / 件数）
/// </summary>
public sealed record LibraryCategoryItem(string Name, string DisplayName, int Count);

/// <summary>
/// ナクシャトラ検索・一覧（全108パダ）
/// </summary>
public sealed partial class DictionaryViewModel : ObservableObject
{
    /// <summary>
    /// Master rows are built once in the constructor and never changed by filtering, so every
    /// refresh starts from the full sorted set.
    /// </summary>
    private readonly IReadOnlyList<NakshatraDictionaryRow> _allNakshatras;
    private readonly IReadOnlyList<YogaDictionaryRow> _allYogas;

    public ObservableCollection<NakshatraDictionaryRow> FilteredNakshatras { get; } = [];

    [ObservableProperty] private string _nakshatraSearchText = "";
    [ObservableProperty] private NakshatraDictionaryRow? _selectedNakshatra;
    [ObservableProperty] private string _nakshatraResultSummary = "";

    public ObservableCollection<YogaDictionaryRow> FilteredYogas { get; } = [];

    [ObservableProperty] private string _yogaSearchText = "";
    [ObservableProperty] private YogaDictionaryRow? _selectedYoga;
    [ObservableProperty] private string _yogaResultSummary = "";

    public DictionaryViewModel(IJyotishMasterProvider master)
    {
        ArgumentNullException.ThrowIfNull(master);

        // Rows are ordered by nakshatra number, then by pada, so the first row of each nakshatra
        // is its lowest pada; SelectNakshatra's fallback relies on this.
        _allNakshatras =
        [
            .. master.NakshatraPadas
                .OrderBy(n => n.NakshatraNo)
                .ThenBy(n => n.Pada)
                .Select(n => new NakshatraDictionaryRow(
                    n.NakshatraNo,
                    n.SanskritName,
                    n.JapaneseKana,
                    n.RulingPlanet,
                    n.Pada,
                    n.PadaNavamshaSign,
                    $"第{n.Pada}パダ（{n.PadaStartDeg:0.0}度-{n.PadaEndDeg:0.0}度）。支配星: {n.RulingPlanet}。ナヴァームシャ: {n.PadaNavamshaSign}"))
        ];

        _allYogas =
        [
            .. master.YogaConditions
                .OrderBy(y => y.No)
                .Select(y => new YogaDictionaryRow(y.No, y.YogaName, y.Category, y.ConditionExpression, y.Remarks))
        ];

        // Both filters run after the master lists exist, and because the search texts start empty,
        // both views start out with every row.
        RefreshNakshatraFilter();
        RefreshYogaFilter();
        SelectedNakshatra = FilteredNakshatras.FirstOrDefault();
        SelectedYoga = FilteredYogas.FirstOrDefault();
    }

    public void RefreshNakshatraFilter()
    {
        // A null text counts as empty, and text that is only whitespace shows every row; otherwise
        // the trimmed, invariantly lowercased keyword is matched by ordinal Contains against each
        // row's SearchHaystack.
        string keyword = (NakshatraSearchText ?? "").Trim().ToLowerInvariant();
        IReadOnlyList<NakshatraDictionaryRow> matched =
            keyword.Length == 0
                ? _allNakshatras
                : [.. _allNakshatras.Where(n => n.SearchHaystack.Contains(keyword, StringComparison.Ordinal))];

        FilteredNakshatras.Clear();
        foreach (var n in matched)
        {
            FilteredNakshatras.Add(n);
        }

        NakshatraResultSummary = keyword.Length == 0
            ? "全27宿108パダ"
            : $"該当 {matched.Count} 件（全108パダ中）";

        // A selection that is still visible is kept; otherwise the first match becomes selected,
        // or null when nothing matches.
        if (SelectedNakshatra is not null && !FilteredNakshatras.Contains(SelectedNakshatra))
        {
            SelectedNakshatra = FilteredNakshatras.FirstOrDefault();
        }
        else if (SelectedNakshatra is null)
        {
            SelectedNakshatra = FilteredNakshatras.FirstOrDefault();
        }
    }

    /// <summary>
    /// 出生地 / チャート画面のナクシャトラ・パダ表示から辞書へジャンプ。
    /// </summary>
    public void SelectNakshatra(int nakshatraNo, int pada = 1)
    {
        // Clearing the text refilters through the change hook so the target row is listed; if the
        // text was already empty, no change fires, but the list already holds every row.
        NakshatraSearchText = "";
        // An exact number-and-pada match wins; otherwise the first row of that nakshatra, its
        // lowest pada. An unknown number leaves the selection as it was.
        var match = _allNakshatras.FirstOrDefault(n => n.NakshatraNo == nakshatraNo && n.Pada == pada)
            ?? _allNakshatras.FirstOrDefault(n => n.NakshatraNo == nakshatraNo);
        if (match is not null)
        {
            SelectedNakshatra = FilteredNakshatras.FirstOrDefault(n => n == match) ?? match;
        }
    }

    public void RefreshYogaFilter()
    {
        string keyword = (YogaSearchText ?? "").Trim().ToLowerInvariant();
        IReadOnlyList<YogaDictionaryRow> matched =
            keyword.Length == 0
                ? _allYogas
                : [.. _allYogas.Where(y => y.SearchHaystack.Contains(keyword, StringComparison.Ordinal))];

        FilteredYogas.Clear();
        foreach (var y in matched)
        {
            FilteredYogas.Add(y);
        }

        YogaResultSummary = keyword.Length == 0
            ? $"全{_allYogas.Count}種"
            : $"該当 {matched.Count} 種（全{_allYogas.Count}種中）";

        if (SelectedYoga is not null && !FilteredYogas.Contains(SelectedYoga))
        {
            SelectedYoga = FilteredYogas.FirstOrDefault();
        }
        else if (SelectedYoga is null)
        {
            SelectedYoga = FilteredYogas.FirstOrDefault();
        }
    }

    /// <summary>
    /// チャート等から呼び出すクロスリンク用の検索セット。
    /// </summary>
    public void SearchAndSelectYoga(string keyword)
    {
        // Filtering and reselection happen in the change hook; assigning the same text again
        // raises no change and does nothing.
        YogaSearchText = keyword;
    }

    partial void OnNakshatraSearchTextChanged(string value) => RefreshNakshatraFilter();

    partial void OnYogaSearchTextChanged(string value) => RefreshYogaFilter();
}
