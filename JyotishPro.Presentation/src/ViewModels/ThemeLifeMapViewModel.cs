/*
 * Builds the Premium-only yearly outlook table and exports it to PDF. SetReading stores the
 * reading and calls Refresh. Refresh turns the year list from BuildYearList into column headers
 * and, through ThemeScoreCalculator, into one row of cells per theme, then rebuilds the
 * compatibility row. SetCompatibility and a range change rebuild the same state, so the headers,
 * rows and compatibility row come from one range. Selecting a cell updates the reason text and
 * re-checks whether the detail jump is allowed. ExportPdf sends the reading, the same year list
 * and the compatibility pair, but only while its row is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FortuneKit.Application.Startup;
using FortuneKit.Presentation.Services;
using JyotishPro.Application.Operations;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Services;
using JyotishPro.Presentation.Models;
using JyotishPro.Presentation.Navigation;

namespace JyotishPro.Presentation.ViewModels;

/// <summary>
/// テーマ別・流れの目安表 ViewModel（本人の表＋相性行、3範囲切替、ラベル＋符号、
/// セル選択→テーマ別ディテール遷移、テーマ別ライフマップPDF書き出し）。
/// </summary>
public sealed partial class ThemeLifeMapViewModel : ObservableObject
{
    /// <summary>画面の免責文。</summary>
    public const string DisclaimerText = "流れの目安であり、出来事を断定するものではありません。";

    /// <summary>大きな動きがゼロのテーマ行に付く注記。</summary>
    public const string NoMovementRowFootnote = "※ 印のテーマは、この期間に大きな動きが見られません。";

    private readonly IJyotishEngine _engine;
    private readonly IJyotishMasterProvider _master;
    private readonly ILifeMapPdfExporter _pdfExporter;
    private readonly ISaveLocationPicker _saveLocationPicker;
    private readonly IAppStateStore _appState;
    /// <summary>
    /// Stays null outside Premium, and Refresh, RefreshCompatibilityRow and ExportPdf all treat
    /// null as having no table to build.
    /// </summary>
    private JyotishReading? _reading;
    /// <summary>
    /// A null value, or any edition other than Premium, hides the compatibility row.
    /// </summary>
    private CompatibilityView? _compatibility;

    /// <summary>表が適用する3つの期間プリセット（既定は最初の「今後10年」）。</summary>
    public IReadOnlyList<ThemeLifeMapRangeOption> RangeOptions { get; }

    /// <summary>
    /// Any change runs OnSelectedRangeOptionChanged, which rebuilds the whole table for the new
    /// range.
    /// </summary>
    [ObservableProperty] private ThemeLifeMapRangeOption _selectedRangeOption;
    [ObservableProperty] private bool _hasChart;
    [ObservableProperty] private string _customerName = "";
    [ObservableProperty] private ThemeLifeMapCell? _selectedCell;
    [ObservableProperty] private ThemeLifeMapRow? _compatibilityRow;
    [ObservableProperty] private bool _hasCompatibilityRow;
    [ObservableProperty] private string _selectedReasonDisplay = "表のセルを選ぶと、その年・そのテーマの根拠がここに表示されます。";
    [ObservableProperty] private string _pdfStatusMessage = "";
    /// <summary>
    /// Refresh sets this from each row's IsAllNormalInRange and resets it to false whenever it
    /// builds no table.
    /// </summary>
    [ObservableProperty] private bool _hasAnyAllNormalRow;

    public ThemeLifeMapViewModel(
        IJyotishEngine engine,
        IJyotishMasterProvider master,
        ILifeMapPdfExporter pdfExporter,
        ISaveLocationPicker saveLocationPicker,
        IAppStateStore appState)
    {
        _engine = engine;
        _master = master;
        _pdfExporter = pdfExporter;
        _saveLocationPicker = saveLocationPicker;
        _appState = appState;

        RangeOptions = new[]
        {
            new ThemeLifeMapRangeOption(ThemeLifeMapRangeMode.TenYears, "今後10年"),
            new ThemeLifeMapRangeOption(ThemeLifeMapRangeMode.TwentyYears, "今後20年"),
            new ThemeLifeMapRangeOption(ThemeLifeMapRangeMode.Lifetime, "一生（5年刻み）"),
        };
        // Assigning the backing field instead of the property keeps construction from running the
        // change handler, and with it Refresh.
        _selectedRangeOption = RangeOptions[0];
    }

    /// <summary>現在の種別が Premium（Studio）かどうか。</summary>
    public bool IsPremiumEdition => AppEdition.IsPremium;

    /// <summary>表の年（列）ヘッダー。Premium では Refresh が埋め、他種別では空。</summary>
    public ObservableCollection<string> YearHeaders { get; } = new();

    /// <summary>テーマ行（表示順固定）。Premium では Refresh が再構築する。</summary>
    public ObservableCollection<ThemeLifeMapRow> Rows { get; } = new();

    /// <summary>選択セルのテーマと年でテーマ別ディテールへの遷移を依頼するイベント。</summary>
    public event Action<ThemeKind, int>? NavigateToThemeDetailRequested;

    /// <summary>命式と表示名を受け取り、表を作り直す。</summary>
    public void SetReading(JyotishReading reading, string? customerId, string? displayName)
    {
        // Premium 以外では命式も顧客名も保持しない（表を作らない）。
        _reading = AppEdition.IsPremium ? reading : null;
        HasChart = reading != null;
        CustomerName = AppEdition.IsPremium ? displayName! : "";
        // Clearing the selection first resets the reason text and disables the detail jump through
        // OnSelectedCellChanged, so no cell from the old table stays selected.
        SelectedCell = null;
        // Refresh also rebuilds the compatibility row, so the pair shown earlier is redrawn for
        // the new reading.
        Refresh();
    }

    /// <summary>相性の組み合わせを受け取り、相性行を作り直す。</summary>
    public void SetCompatibility(CompatibilityView? compatibility)
    {
        // Premium 以外では相性を保持も表示もしない。
        _compatibility = AppEdition.IsPremium ? compatibility : null;
        // Needs _reading as well, so a pair set before any reading stays hidden until SetReading
        // runs.
        RefreshCompatibilityRow();
    }

    /// <summary>ライフマップのセルが選ばれたとき、その根拠表示を更新する。</summary>
    [RelayCommand]
    private void SelectCell(ThemeLifeMapCell cell)
    {
        SelectedCell = cell;
    }

    /// <summary>選択セルのテーマ・年でテーマ別ディテールへの遷移を依頼する。</summary>
    [RelayCommand(CanExecute = nameof(CanOpenSelectedThemeDetail))]
    private void OpenSelectedThemeDetail()
    {
        var cell = SelectedCell;
        // Overall has no detail screen, so it is checked here as well as in the CanExecute
        // test.
        if (cell is not null && cell.Theme != ThemeKind.Overall)
            NavigateToThemeDetailRequested?.Invoke(cell.Theme, cell.Year);
    }

    /// <summary>遷移先のあるテーマのセルが選ばれているとき、詳細画面への遷移ボタンを有効にする。</summary>
    public bool CanOpenSelectedThemeDetail => SelectedCell is not null && SelectedCell.Theme != ThemeKind.Overall;

    partial void OnSelectedRangeOptionChanged(ThemeLifeMapRangeOption value)
    {
        // Clearing the selection resets the reason text and disables the detail jump, so no cell
        // from the old range stays selected.
        SelectedCell = null;
        Refresh();
    }

    partial void OnSelectedCellChanged(ThemeLifeMapCell? value)
    {
        // For example, a 2030 cell labelled X with reason R shows "2030年・X：R".
        SelectedReasonDisplay = value is null
            ? "表のセルを選ぶと、その年・そのテーマの根拠がここに表示されます。"
            : $"{value.Year}年・{value.ThemeLabel}：{value.ReasonText}";
        // CanOpenSelectedThemeDetail is computed and has no backing field, so its change notice
        // and the command's CanExecute state must be raised by hand here.
        OnPropertyChanged(nameof(CanOpenSelectedThemeDetail));
        OpenSelectedThemeDetailCommand.NotifyCanExecuteChanged();
    }

    [RelayCommand]
    private void ExportPdf()
    {
        // Premium 以外ではPDFを作らない。
        if (!AppEdition.IsPremium)
        {
            PdfStatusMessage = "テーマ別ライフマップPDFはプロプレミアム版限定の機能です。";
            return;
        }
        if (_reading is null)
        {
            PdfStatusMessage = "PDFは命式計算後に作成できます。";
            return;
        }

        // A saved folder takes precedence over the default under Documents.
        var folder = _appState.GetLastPdfFolder() ?? DefaultPdfFolder();
        if (_appState.GetAskPdfLocationEachTime())
        {
            var picked = _saveLocationPicker.PickFolder("テーマ別ライフマップPDFの保存先を選択", folder);
            // A null result means the dialog was cancelled, and nothing is saved or written.
            if (picked == null)
            {
                PdfStatusMessage = "PDF作成をキャンセルしました（保存先が選択されていません）。";
                return;
            }
            folder = picked;
        }
        // The folder is saved even when no dialog was shown, so the next export starts from it.
        _appState.SetLastPdfFolder(folder);

        try
        {
            // 相性行が表示中のときだけ相性行をPDFに含める。
            var compatibility = HasCompatibilityRow ? _compatibility : null;
            // Uses the year list of the selected range, so the PDF columns match the table on
            // screen.
            var request = new LifeMapPdfRequest(
                CustomerName,
                _reading,
                BuildYearList(_reading, SelectedRangeOption.Mode),
                folder,
                null,
                false,
                null,
                compatibility is null ? null : compatibility.ReadingA,
                compatibility is null ? null : compatibility.ReadingB,
                compatibility is null ? null : compatibility.NameA,
                compatibility is null ? null : compatibility.NameB);
            // Any exception from the exporter is caught below and shown as status text, so the
            // command never throws.
            var result = _pdfExporter.Export(request);
            PdfStatusMessage = result.Message + "\n" + result.OutputPath;
        }
        catch (Exception ex)
        {
            PdfStatusMessage = "PDF作成でエラーが発生しました: " + ex.Message;
        }
    }

    /// <summary>
    /// Used only when no folder has been saved before.
    /// </summary>
    private static string DefaultPdfFolder() => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
        "JyotishPro",
        "Exports",
        "テーマ別ライフマップ");

    private void Refresh()
    {
        Rows.Clear();
        YearHeaders.Clear();
        // 命式がないとき・Premium 以外では表を作らない（前の表はここでクリアされる）。
        if (_reading is null || !AppEdition.IsPremium)
        {
            HasAnyAllNormalRow = false;
            // Still called so that a missing reading or a non-Premium edition also hides the
            // compatibility row.
            RefreshCompatibilityRow();
            return;
        }

        var reading = _reading;

        var years = BuildYearList(reading, SelectedRangeOption.Mode);
        foreach (var year in years)
            YearHeaders.Add($"{year}年");

        // Scores for every theme and year are computed once, then looked up for each cell.
        var scores = ThemeScoreCalculator.Compute(_engine, _master, reading, years);

        foreach (var theme in ThemeScoreCalculator.AllThemes)
        {
            var themeLabel = ThemeScoreCalculator.DisplayName(theme);
            var cells = years
                .Select(year =>
                {
                    // First requires the calculator to return a score for every theme and year
                    // pair; a missing pair throws InvalidOperationException.
                    var score = scores.First(s => s.Theme == theme && s.Year == year);
                    return new ThemeLifeMapCell(theme, themeLabel, year, score.Level, SymbolFor(score.Level), score.ReasonText);
                })
                .ToList();
            // Row order follows AllThemes, so the rows keep a fixed display order.
            Rows.Add(new ThemeLifeMapRow(theme, themeLabel, cells));
        }

        HasAnyAllNormalRow = Rows.Any(r => r.IsAllNormalInRange);
        // Rebuilt last because it uses the same reading and range as the rows above.
        RefreshCompatibilityRow();
    }

    /// <summary>相性や表示年が変わった時に、相性行を作り直す。</summary>
    private void RefreshCompatibilityRow()
    {
        // 命式・相性がないとき・Premium 以外では相性行を隠す。
        if (_reading is null || !AppEdition.IsPremium || _compatibility is null)
        {
            HasCompatibilityRow = false;
            CompatibilityRow = null;
            return;
        }

        // Uses the same year list as the main table, so both share the same columns.
        var years = BuildYearList(_reading, SelectedRangeOption.Mode);
        // An empty list hides the row instead of showing it with no cells.
        if (years.Count == 0)
        {
            HasCompatibilityRow = false;
            CompatibilityRow = null;
            return;
        }

        var compatibility = _compatibility!;
        // ToDictionary throws ArgumentException if the calculator returns the same year twice.
        var overlapScores = ThemeScoreCalculator
            .ComputeCompatibilityOverlap(
                _engine,
                _master,
                compatibility.ReadingA,
                compatibility.NameA,
                compatibility.ReadingB,
                compatibility.NameB,
                years)
            .ToDictionary(s => s.Year);

        // Only the second person's name goes into the label.
        var themeName = $"相性（{compatibility.NameB}様）";
        // Years with no overlap score are left out, not filled, so this row can be shorter than
        // the headers.
        var cells = years
            .Where(overlapScores.ContainsKey)
            .Select(year =>
            {
                var score = overlapScores[year];
                return new ThemeLifeMapCell(
                    ThemeKind.Overlap,
                    themeName,
                    year,
                    score.Level,
                    SymbolFor(score.Level),
                    score.ReasonText);
            })
            .ToList();

        // If no year has a score, the row is hidden.
        if (cells.Count == 0)
        {
            HasCompatibilityRow = false;
            CompatibilityRow = null;
            return;
        }

        // The row is assigned before the flag, so a view bound to the flag never sees a stale row.
        CompatibilityRow = new ThemeLifeMapRow(ThemeKind.Overlap, themeName, cells);
        HasCompatibilityRow = true;
    }

    /// <summary>ライフマップに出す年のリストを組み立てる。10年=今年から10年、20年=同じく20年、
    /// 一生=生年の5年後から100年後までを5年刻み。</summary>
    internal static IReadOnlyList<int> BuildYearList(JyotishReading reading, ThemeLifeMapRangeMode mode)
    {
        // Uses the local clock, so in 2025 the ten-year range is 2025 to 2034 and the twenty-year
        // range ends in 2044.
        var currentYear = DateTime.Now.Year;
        // Any other mode falls back to the ten-year range.
        return mode switch
        {
            ThemeLifeMapRangeMode.TenYears => Enumerable.Range(currentYear, 10).ToList(),
            ThemeLifeMapRangeMode.TwentyYears => Enumerable.Range(currentYear, 20).ToList(),
            ThemeLifeMapRangeMode.Lifetime => BuildLifetimeYears(reading),
            _ => Enumerable.Range(currentYear, 10).ToList()
        };
    }

    // 一生モードは5年刻み。
    private static IReadOnlyList<int> BuildLifetimeYears(JyotishReading reading)
    {
        var birthYear = reading.Chart.BirthData.Year;
        var years = new List<int>();
        // Birth year 1980 gives twenty columns: 1985, 1990 and so on up to 2080.
        for (var age = 5; age <= 100; age += 5)
            years.Add(birthYear + age);
        return years;
    }

    /// <summary>
    /// Levels 1 to 3 get their own symbols, and every other level, zero included, gets a dot.
    /// </summary>
    private static string SymbolFor(int level) => level switch
    {
        ThemeScoreCalculator.LevelRising => "○",
        ThemeScoreCalculator.LevelStrong => "◎",
        ThemeScoreCalculator.LevelAdjust => "△",
        _ => "・"
    };
}
