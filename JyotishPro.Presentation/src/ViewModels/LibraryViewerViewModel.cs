/*
 * Loads the reading entries once, or none outside the premium edition, and fixes the totals and a
 * category list with per-category counts. The observable Entries list is rebuilt whenever the
 * category, the search text or the related-only flag changes. SetReading turns a chart into a set
 * of matching entries by querying several text libraries, and that set feeds the related-only
 * filter. RefreshEntries applies the category, related and keyword filters in that order and keeps
 * the selection pointing at a listed entry.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using JyotishPro.Core.Charting;
using JyotishPro.Core.Domain;
using JyotishPro.Presentation.Navigation;
using JyotishPro.Text.Library;

namespace JyotishPro.Presentation.ViewModels;

/// <summary>
/// 文章ライブラリ（閲覧用）。分野で絞り込み、キーワードで引く。
/// </summary>
public sealed partial class LibraryViewerViewModel : ObservableObject
{
    /// <summary>
    /// Key for the "all" row; RefreshEntries skips category filtering when the selected row has
    /// this name, so it must differ from every real category.
    /// </summary>
    public const string AllCategoryKey = "__ALL__";

    private readonly IReadOnlyList<PremiumReadingEntry> _allEntries;
    /// <summary>
    /// Null when no chart is set or the edition is not premium, in which case the related-only
    /// filter lets every entry through.
    /// </summary>
    private HashSet<PremiumReadingEntry>? _relatedEntries;

    public LibraryViewerViewModel()
    {
        // Outside the premium edition the list is empty, so both totals are zero and the
        // categories hold only the "all" row.
        _allEntries = AppEdition.IsPremium
            ? PremiumReadingLibrary.AllEntries().ToList()
            : new List<PremiumReadingEntry>();

        TotalCount = _allEntries.Count;
        // Sums body lengths only, excluding titles; Length counts UTF-16 code units.
        TotalCharCount = _allEntries.Sum(e => e.Body.Length);
        HeaderStats = $"収録：全{TotalCount}本・{TotalCharCount:N0}字";

        var categories = new List<LibraryCategoryItem> { new(AllCategoryKey, "すべて", TotalCount) };
        // Categories missing from CategoryOrder get int.MaxValue and sort after the known ones,
        // and the stable OrderBy keeps them in grouping order among themselves.
        categories.AddRange(_allEntries
            .GroupBy(e => e.SectionKey, StringComparer.Ordinal)
            .Select(g => new LibraryCategoryItem(g.Key, DisplayName(g.Key), g.Count()))
            .OrderBy(c => CategoryIndex(c.Name)));
        Categories = categories;
        Entries = new ObservableCollection<PremiumReadingEntry>();

        // Writing the field skips OnSelectedCategoryChanged, so the explicit call below is what
        // first fills Entries.
        _selectedCategory = Categories[0];
        RefreshEntries();
    }

    public int TotalCount { get; }
    public int TotalCharCount { get; }
    public string HeaderStats { get; }
    public IReadOnlyList<LibraryCategoryItem> Categories { get; }
    public ObservableCollection<PremiumReadingEntry> Entries { get; }

    /// <summary>カルテのチャートを渡すと「この鑑定に関わる記事」に絞れる。</summary>
    public void SetReading(JyotishReading? reading)
    {
        HasChart = reading is not null;
        // RelatedCount falls back to 0 whenever no set is built.
        _relatedEntries = reading is null || !AppEdition.IsPremium
            ? null
            : BuildRelatedEntries(reading);
        RelatedCount = _relatedEntries?.Count ?? 0;

        // Without a chart, the related filter is switched off so it cannot stay on with nothing to
        // match against.
        if (!HasChart)
        {
            RelatedOnly = false;
        }

        RefreshEntries();
    }

    [ObservableProperty]
    private LibraryCategoryItem _selectedCategory;

    [ObservableProperty]
    private string _searchText = "";

    [ObservableProperty]
    private PremiumReadingEntry? _selectedEntry;

    [ObservableProperty]
    private bool _hasChart;

    [ObservableProperty]
    private bool _relatedOnly;

    [ObservableProperty]
    private int _relatedCount;

    [ObservableProperty]
    private int _hitCount;

    partial void OnSelectedCategoryChanged(LibraryCategoryItem value) => RefreshEntries();

    partial void OnSearchTextChanged(string value) => RefreshEntries();

    partial void OnRelatedOnlyChanged(bool value) => RefreshEntries();

    private void RefreshEntries()
    {
        IEnumerable<PremiumReadingEntry> filtered = _allEntries;
        if (SelectedCategory is { } category && category.Name != AllCategoryKey)
        {
            filtered = filtered.Where(e => e.SectionKey == category.Name);
        }

        // With the flag on but no set, this step is skipped, so the list is not emptied.
        if (RelatedOnly && _relatedEntries is not null)
        {
            filtered = filtered.Where(_relatedEntries.Contains);
        }

        // Matching is ordinal and case-insensitive over title and body, so "moon" finds "Moon".
        var keyword = (SearchText ?? "").Trim();
        if (keyword.Length > 0)
        {
            filtered = filtered.Where(e =>
                e.Title.Contains(keyword, StringComparison.OrdinalIgnoreCase) ||
                e.Body.Contains(keyword, StringComparison.OrdinalIgnoreCase));
        }

        // Materializing runs the deferred query once, so the clear-and-add loop, the hit count and
        // the selection check all see the same results.
        var materialized = filtered.ToList();
        Entries.Clear();
        foreach (var entry in materialized)
        {
            Entries.Add(entry);
        }

        HitCount = materialized.Count;
        // Keeps the current selection while it is still listed; otherwise selects the first hit,
        // or null when nothing matches.
        if (SelectedEntry is null || !materialized.Contains(SelectedEntry))
        {
            SelectedEntry = materialized.FirstOrDefault();
        }
    }

    // カテゴリの表示名と、棚に並べる順。
    private static readonly Dictionary<string, string> CategoryDisplayNames =
        new(StringComparer.Ordinal)
        {
            ["惑星×星座"] = "惑星×星座",
            ["ナクシャトラ"] = "ナクシャトラ",
            ["ヨーガ"] = "ヨーガ",
            ["惑星×ハウス"] = "惑星×ハウス",
            ["ダシャーlord×分野"] = "ダシャーlord×分野",
            ["MD-ADペア"] = "MD-ADペア",
            ["サデサティ・ゴーチャラ"] = "サデサティ・ゴーチャラ",
            ["アシュタクータ"] = "アシュタクータ（相性用）",
            ["ラグナ"] = "ラグナ",
        };

    /// <summary>
    /// Sets the order of the category list; it uses the same keys as CategoryDisplayNames.
    /// </summary>
    private static readonly string[] CategoryOrder =
    {
        "惑星×星座", "ナクシャトラ", "ヨーガ", "惑星×ハウス",
        "ダシャーlord×分野", "MD-ADペア", "サデサティ・ゴーチャラ",
        "アシュタクータ", "ラグナ",
    };

    private static string DisplayName(string category) =>
        CategoryDisplayNames.TryGetValue(category, out var name) ? name : category;

    private static int CategoryIndex(string category)
    {
        var index = Array.IndexOf(CategoryOrder, category);
        return index < 0 ? int.MaxValue : index;
    }

    /// <summary>
    /// チャートの各要素（惑星×星座、月のナクシャトラ、成立ヨーガ、惑星×ハウス、ラグナ、
    /// サデサティの局面、現在のゴーチャラ）に当たる記事を集める。
    /// </summary>
    private static HashSet<PremiumReadingEntry> BuildRelatedEntries(JyotishReading reading)
    {
        var set = new HashSet<PremiumReadingEntry>();
        // Lookups can return null for no match; the set drops those, along with duplicates.
        void Add(PremiumReadingEntry? entry) { if (entry is not null) set.Add(entry); }

        foreach (var p in reading.Positions)
        {
            Add(GrahaRashiLibrary.Find(p.Graha, p.Rashi));
        }

        // The nakshatra entry comes from the Moon alone, so a chart without a Moon position adds
        // none.
        var moon = reading.Positions.FirstOrDefault(p => p.Graha == Graha.Moon);
        if (moon is not null)
        {
            Add(NakshatraLibrary.Find(moon.Nakshatra.Number));
        }

        foreach (var yoga in reading.Yogas.Where(y => y.IsFormed))
        {
            Add(YogaLibrary.Find(yoga.Id));
        }

        var chart = reading.Chart;
        foreach (var p in reading.Positions)
        {
            // Each planet's house is derived from its sign and the chart.
            Add(GrahaBhavaLibrary.Find(p.Graha, ChartGeometry.HouseOfRashi(p.Rashi, chart)));
        }

        Add(LagnaLibrary.Find(chart.AscendantRashi));
        // Only the "overview" text for the current Sade Sati phase is added.
        Add(SadeSatiGocharaLibrary.FindPhase(reading.SadeSati.Phase, "overview"));
        foreach (var transit in reading.CurrentGochara.Transits)
        {
            Add(SadeSatiGocharaLibrary.FindGochara(transit.Graha));
        }

        return set;
    }
}
