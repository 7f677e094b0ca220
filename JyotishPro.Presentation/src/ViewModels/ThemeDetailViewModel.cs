/*
 * Drives the detail screen for one life theme. SetReading stores the computed reading (premium
 * edition only) and calls Refresh. Refresh asks ThemeScoreCalculator for a level for each year in
 * the chosen range, then rebuilds the bars, the rising and adjusting year lists, the highlight
 * cards, the profile text and the no-movement notice. The generated change hooks re-run Refresh
 * when the range option changes and rebuild the year note when the selected year changes. The
 * _reading field is the state they all read; while it is null, every derived list and card is
 * emptied. ExportPdf builds its request from the same reading and range.
 */
using System.Collections.ObjectModel;
using JyotishPro.Application.Operations;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Services;
using JyotishPro.Presentation.Navigation;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FortuneKit.Application.Startup;
using FortuneKit.Presentation.Services;

namespace JyotishPro.Presentation.ViewModels;

/// <summary>
/// テーマ別ライフマップの<b>詳細</b>（今後10年／20年／一生のグラフ＋範囲切替コンボ＋下部説明）。
/// 無料＝見出しと説明文＋ロック表示、プレミアム＝集計を表示（<see cref="SetReading"/> で切替）。
/// </summary>
public sealed partial class ThemeDetailViewModel : ObservableObject
{
    /// <summary>詳細画面下部に固定表示する免責。</summary>
    public const string DisclaimerText = "流れの目安であり、出来事を断定するものではありません。";

    /// <summary>健康テーマで<b>運勢の免責に加えて</b>表示する免責。</summary>
    public const string HealthDisclaimerText = "体調を整えたい年・生活で気をつけたい傾向の目安です。病名・体の部位・発症時期を示すものではありません。";

    /// <summary>結婚テーマで<b>運勢の免責に加えて</b>表示する免責。</summary>
    public const string RelationshipDisclaimerText = "関係が動きやすい年の目安です。婚期・出産の時期を断定するものではありません。";

    /// <summary>海外・移住テーマ（<see cref="ThemeKind.Moving"/>）専用の免責: 方位までは判定しない点を説明する。</summary>
    public const string MovingDisclaimerText = "住まい・移動の動きが出やすい時期の目安です。インド占星術では方位までは判定しません（方位が出せるのは九星気学です）。";

    private readonly IJyotishEngine _engine;
    private readonly IJyotishMasterProvider _master;
    private readonly IThemeDetailPdfExporter _pdfExporter;
    private readonly ISaveLocationPicker _saveLocationPicker;
    private readonly IAppStateStore _appState;
    /// <summary>
    /// Set only by SetReading, and always null in the free edition, so a non-null value means both
    /// premium and a computed reading.
    /// </summary>
    private JyotishReading? _reading;

    public ThemeDetailViewModel(
        IJyotishEngine engine,
        IJyotishMasterProvider master,
        ThemeKind theme,
        IThemeDetailPdfExporter pdfExporter,
        ISaveLocationPicker saveLocationPicker,
        IAppStateStore appState)
    {
        _engine = engine;
        _master = master;
        _pdfExporter = pdfExporter;
        _saveLocationPicker = saveLocationPicker;
        _appState = appState;
        Theme = theme;
        ThemeLabel = ThemeScoreCalculator.DisplayName(theme);
        RangeOptions = new[]
        {
            new ThemeLifeMapRangeOption(ThemeLifeMapRangeMode.TenYears, "今後10年"),
            new ThemeLifeMapRangeOption(ThemeLifeMapRangeMode.TwentyYears, "今後20年"),
            new ThemeLifeMapRangeOption(ThemeLifeMapRangeMode.Lifetime, "一生（5年刻み）"),
        };
        // Assigned through the field so the generated change hook does not fire here; going
        // through the property would run Refresh before Bars is created and fail on Bars.Clear.
        _selectedRangeOption = RangeOptions[0];
        Bars = new ObservableCollection<ThemeDetailBarPoint>();
    }

    public ThemeKind Theme { get; }

    public string ThemeLabel { get; }

    /// <summary>このテーマ固有の免責（該当テーマでのみ、共通免責に<b>加えて</b>画面に表示）。無ければ空。</summary>
    public string ExtraDisclaimer =>
        Theme switch
        {
            ThemeKind.Health => HealthDisclaimerText,
            ThemeKind.Relationship => RelationshipDisclaimerText,
            ThemeKind.Moving => MovingDisclaimerText,
            _ => string.Empty,
        };

    /// <summary>このテーマ固有の免責があるか。</summary>
    public bool HasExtraDisclaimer => !string.IsNullOrEmpty(ExtraDisclaimer);

    /// <summary>プレミアム版か（無料では常に<c>false</c>）。</summary>
    public bool IsPremiumEdition => AppEdition.IsPremium;

    /// <summary>範囲切替コンボ（全テーマ共通の標準3択）。</summary>
    public IReadOnlyList<ThemeLifeMapRangeOption> RangeOptions { get; }

    /// <summary>全年が平常の時だけ表示する補足文があるか。</summary>
    public bool HasNoMovementNotice => !string.IsNullOrEmpty(NoMovementNoticeText);

    /// <summary>年ごとの強弱グラフ。</summary>
    public ObservableCollection<ThemeDetailBarPoint> Bars { get; }

    // ---- 表示範囲（一生＝全期間を5年刻み／今後10年／今後20年） ----
    [ObservableProperty]
    private ThemeLifeMapRangeOption _selectedRangeOption;

    partial void OnSelectedRangeOptionChanged(ThemeLifeMapRangeOption value)
    {
        // Switching the range rebuilds everything from the stored reading; nothing is cached per
        // range.
        Refresh();
    }

    [ObservableProperty]
    private bool _hasChart;

    /// <summary>年次一覧で選ばれた年（未選択＝0）。</summary>
    [ObservableProperty]
    private int _selectedYear;

    partial void OnSelectedYearChanged(int value)
    {
        // The note is rebuilt from Bars, so it reflects whichever range is currently shown.
        UpdateSelectedYearNote();
    }

    /// <summary>PDF に印字する顧客名（有料版）。</summary>
    [ObservableProperty]
    private string _customerName = string.Empty;

    /// <summary>PDF 出力の結果メッセージ。</summary>
    [ObservableProperty]
    private string _pdfStatusMessage = string.Empty;

    // ---- 下部の詳細（今年の位置・次に強まる年・整えたい年のカード、強まる年／整えたい年の一覧。無料はロック表示、プレミアム＝集計を表示） ----

    /// <summary>「次に強まる年」のカード本文。</summary>
    [ObservableProperty]
    private ThemeHighlightCard _nextRisingCard = null!;

    /// <summary>「整えたい年」のカード本文。</summary>
    [ObservableProperty]
    private ThemeHighlightCard _nextAdjustCard = null!;

    /// <summary>「今年の位置」カード本文。</summary>
    [ObservableProperty]
    private ThemeHighlightCard _currentPositionCard = null!;

    /// <summary>「強まる年／やや強まる年」に当たる年の一覧。無料では常に空。</summary>
    public ObservableCollection<ThemeDetailBarPoint> RisingYears { get; } = new();

    /// <summary>「整えたい年」に当たる年の一覧。無料では常に空。</summary>
    public ObservableCollection<ThemeDetailBarPoint> AdjustYears { get; } = new();

    /// <summary>この方の型を示す短文。プレミアムは命式計算後にセットし、それ以外は案内文。</summary>
    [ObservableProperty]
    private string _profileSummary = "顧客を選び、命式を計算するとこの方の型が表示されます。";

    /// <summary>全年が平常（<see cref="ThemeScoreCalculator.IsAllNormal"/>）の時だけセットする補足文。</summary>
    [ObservableProperty]
    private string? _noMovementNoticeText;

    /// <summary>年次一覧で選んで開いた年の状態を示す短文。年が未選択なら <c>null</c>。</summary>
    [ObservableProperty]
    private string? _selectedYearNote;

    /// <summary>選択年の短文があるか。</summary>
    public bool HasSelectedYearNote => !string.IsNullOrEmpty(SelectedYearNote);

    /// <summary>テーマ詳細を PDF に出力する（プレミアム版のみ、命式計算後）。</summary>
    [RelayCommand]
    private void ExportPdf()
    {
        // Checks run in order: edition, then reading, then folder choice, so the picker never
        // opens when the export cannot happen.
        if (!AppEdition.IsPremium)
        {
            PdfStatusMessage = ThemeLabel + "のPDF出力はプロプレミアム版限定の機能です。";
            return;
        }

        if (_reading is null)
        {
            PdfStatusMessage = "PDFは命式計算後に作成できます。";
            return;
        }

        // The last used folder wins over the Documents default; when asking each time, it only
        // seeds the picker's starting location.
        var initialDirectory = _appState.GetLastPdfFolder() ?? DefaultPdfFolder();
        if (_appState.GetAskPdfLocationEachTime())
        {
            var picked = _saveLocationPicker.PickFolder(ThemeLabel + "PDFの保存先を選択", initialDirectory);
            if (picked is null)
            {
                PdfStatusMessage = "PDF作成をキャンセルしました（保存先が選択されていません）。";
                return;
            }

            initialDirectory = picked;
        }

        // The folder is remembered before exporting, so it is kept even if the export then throws.
        _appState.SetLastPdfFolder(initialDirectory);
        try
        {
            // The year list is rebuilt from the current range mode, so the PDF covers the same
            // years as the chart on screen.
            var request = new ThemeDetailPdfRequest(
                CustomerName,
                _reading,
                Theme,
                ThemeLifeMapViewModel.BuildYearList(_reading, SelectedRangeOption.Mode),
                initialDirectory,
                null,
                false,
                null);
            var result = _pdfExporter.Export(request);
            // The exporter's message and output path are shown on two lines.
            PdfStatusMessage = result.Message + "\n" + result.OutputPath;
        }
        catch (Exception ex)
        {
            // Any exporter failure becomes a status message instead of propagating to the view.
            PdfStatusMessage = "PDF作成でエラーが発生しました: " + ex.Message;
        }
    }

    /// <summary>
    /// Resolves to Documents/JyotishPro/Exports/テーマ別ライフマップ under the user's profile.
    /// </summary>
    private static string DefaultPdfFolder() =>
        Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
            "JyotishPro",
            "Exports",
            "テーマ別ライフマップ");

    /// <summary>結果を反映する（命式設定時・範囲切替コンボ変更時）。無料または命式未計算なら空の表示にする。</summary>
    private void Refresh()
    {
        // All three collections are cleared first, so the locked or empty state never shows stale
        // years.
        Bars.Clear();
        RisingYears.Clear();
        AdjustYears.Clear();
        if (_reading is null || !AppEdition.IsPremium)
        {
            NextRisingCard = null;
            NextAdjustCard = null;
            CurrentPositionCard = null;
            ProfileSummary = "顧客を選び、命式を計算するとこの方の型が表示されます。";
            NoMovementNoticeText = null;
            // HasNoMovementNotice is computed from NoMovementNoticeText, so its change has to be
            // raised by hand.
            OnPropertyChanged(nameof(HasNoMovementNotice));
            // Runs after Bars is emptied, so a selected year produces the "not in range" note.
            UpdateSelectedYearNote();
            return;
        }

        var reading = _reading;
        var years = ThemeLifeMapViewModel.BuildYearList(reading, SelectedRangeOption.Mode);
        // Scores are keyed by year. ToDictionary throws on a duplicate year, and the indexer below
        // throws if a listed year has no score.
        var scores = ThemeScoreCalculator
            .Compute(_engine, _master, reading, years, new[] { Theme })
            .ToDictionary(s => s.Year);

        foreach (var year in years)
        {
            var s = scores[year];
            Bars.Add(new ThemeDetailBarPoint(year, s.Level, SymbolFor(s.Level), BarHeightFor(s.Level), s.ReasonText));
        }

        // Levels 1 (slightly rising) and 2 (rising) both count as rising; level 3 is the adjust
        // level, and 0 or any other value is normal.
        foreach (var bar in Bars.Where(b => b.Level is ThemeScoreCalculator.LevelRising or ThemeScoreCalculator.LevelStrong))
        {
            RisingYears.Add(bar);
        }

        foreach (var bar in Bars.Where(b => b.Level == ThemeScoreCalculator.LevelAdjust))
        {
            AdjustYears.Add(bar);
        }

        // Needs Bars to be filled already, because the next-year cards search it.
        BuildHighlightCards(reading, years);

        var profile = ThemeScoreCalculator.BuildProfile(reading, _master, Theme);
        ProfileSummary = profile.SummaryText;

        // The notice text is set only when every year in the shown range is normal; otherwise it
        // is cleared.
        NoMovementNoticeText = ThemeScoreCalculator.IsAllNormal(scores.Values.ToList())
            ? ThemeScoreCalculator.NoMovementNoticeText(ThemeLabel)
            : null;
        OnPropertyChanged(nameof(HasNoMovementNotice));
        // Runs last so the note sees the rebuilt Bars.
        UpdateSelectedYearNote();
    }

    /// <summary>今年の位置・次に強まる年・整えたい年のカードを、表示中の年のスコアから作る。</summary>
    private void BuildHighlightCards(JyotishReading reading, IReadOnlyList<int> years)
    {
        // Uses the local system clock, so the anchor and the "next" searches move with the
        // calendar year.
        var thisYear = DateTime.Now.Year;
        // If the current year is outside the listed span, the first listed year is used; this
        // relies on a non-empty year list.
        var anchorYear = thisYear >= years.Min() && thisYear <= years.Max() ? thisYear : years[0];
        // The anchor year is scored on its own call, so it works even when it is not part of the
        // listed range.
        var anchor = ThemeScoreCalculator
            .Compute(_engine, _master, reading, new[] { anchorYear }, new[] { Theme })
            .First();
        CurrentPositionCard = new ThemeHighlightCard(
            "今年の位置",
            $"{anchorYear}年　{LabelFor(anchor.Level)}",
            anchor.ReasonText);

        // Only bars from the current year onward count. With range 2026–2035 and the current year
        // 2026, rising levels in 2028 and 2031 give 2028. In the lifetime range, only the
        // five-year steps present in Bars can match.
        var nextRising = Bars
            .Where(b => b.Year >= thisYear && b.Level is ThemeScoreCalculator.LevelRising or ThemeScoreCalculator.LevelStrong)
            .OrderBy(b => b.Year)
            .FirstOrDefault();
        // When no rising year is left in the range, a fixed text suggests switching the range.
        NextRisingCard = nextRising is null
            ? new ThemeHighlightCard("次に強まる年", "この期間にはありません", "表示中の年範囲では、強まる年が見つかりませんでした。年範囲を切り替えてご確認ください。")
            : new ThemeHighlightCard("次に強まる年", $"{nextRising.Year}年　{LabelFor(nextRising.Level)}", nextRising.ReasonText);

        // Picks the earliest bar at level 3 from the current year onward, as for rising years.
        var nextAdjust = Bars
            .Where(b => b.Year >= thisYear && b.Level == ThemeScoreCalculator.LevelAdjust)
            .OrderBy(b => b.Year)
            .FirstOrDefault();
        // Unlike the other cards, the adjust card's headline is only the year, with no level
        // label.
        NextAdjustCard = nextAdjust is null
            ? new ThemeHighlightCard("整えたい年", "この期間にはありません", "表示中の年範囲では、整えたい時期は見つかりませんでした。")
            : new ThemeHighlightCard("整えたい年", $"{nextAdjust.Year}年", nextAdjust.ReasonText);
    }

    /// <summary><paramref name="reading"/> にこのテーマの集計結果を表示する（命式計算成功時に呼ぶ）。無料版では集計を表示しない。</summary>
    public void SetReading(JyotishReading? reading, string? customerId, string? displayName)
    {
        // In the free edition the reading is dropped, so Refresh takes the empty path.
        _reading = AppEdition.IsPremium ? reading : null;
        // HasChart follows the passed reading even in the free edition, which lets the view tell
        // "computed but locked" apart from "not computed".
        HasChart = reading is not null;
        CustomerName = AppEdition.IsPremium ? displayName : string.Empty;
        // Refresh runs for every call, including a null reading, which resets the whole screen.
        Refresh();
    }

    /// <summary>年次一覧で選んだ年をセットする（選択年の短文が更新される）。</summary>
    public void ApplySelectedYear(int year)
    {
        // The generated setter skips equal values, so choosing the same year again does not
        // rebuild the note.
        SelectedYear = year;
    }

    /// <summary>選択年の短文を、表示中のグラフからその年を探して作り直す。未選択なら <c>null</c>。</summary>
    private void UpdateSelectedYearNote()
    {
        // Zero means no year is selected.
        if (SelectedYear == 0)
        {
            SelectedYearNote = null;
            return;
        }

        // Looks only at the bars currently shown; a year outside the range gets the text that
        // suggests switching the range.
        var bar = Bars.FirstOrDefault(b => b.Year == SelectedYear);
        SelectedYearNote = bar is null
            ? $"一覧画面から{SelectedYear}年を選んで開きました（現在の表示範囲には含まれていません。年範囲を切り替えるとご覧いただけます）。"
            : $"一覧画面から{bar.Year}年を選んで開きました：{LabelFor(bar.Level)}。{bar.ReasonText}";
        // HasSelectedYearNote is computed, so its change has to be raised by hand.
        OnPropertyChanged(nameof(HasSelectedYearNote));
    }

    /// <summary>レベルに応じたグラフ記号。</summary>
    private static string SymbolFor(int level) => level switch
    {
        ThemeScoreCalculator.LevelRising => "○",
        ThemeScoreCalculator.LevelStrong => "◎",
        ThemeScoreCalculator.LevelAdjust => "△",
        _ => "・",
    };

    /// <summary>レベルの表示名。</summary>
    private static string LabelFor(int level) => level switch
    {
        ThemeScoreCalculator.LevelRising => "やや強まる",
        ThemeScoreCalculator.LevelStrong => "強まる",
        ThemeScoreCalculator.LevelAdjust => "整えたい時期",
        _ => "平常",
    };

    /// <summary>グラフ棒の高さ。</summary>
    private static double BarHeightFor(int level) => 16 + level * 26.7;
}
