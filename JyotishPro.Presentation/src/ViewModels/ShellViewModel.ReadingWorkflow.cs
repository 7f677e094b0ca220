/*
 * Runs the main window's reading workflow and menus. The edition decides the navigation list once,
 * and activation changes rebuild it. A calculation parses the intake fields, pins trial births to
 * January 1990, resolves the birth place and runs the engine with settings from the selected
 * school. The result goes to LastReading, the generated text fills the preview and editor, and
 * RefreshCockpit then passes the same chart to the cockpit, mail pack, presentation and theme
 * screens. A subject key made from birth data and theme lets later text regeneration keep the
 * user's editor edits unless the subject has changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using JyotishPro.Core.Domain;
using JyotishPro.Presentation.Models;
using JyotishPro.Presentation.Navigation;
using JyotishPro.Rulesets;
using FortuneKit.Application.Operations;
using FortuneKit.Application.Practice;
using FortuneKit.Presentation.ViewModels;

namespace JyotishPro.Presentation.ViewModels;

/// <summary>
/// メインウィンドウのシェルVM（プロ鑑定ソフト「customer → intake → results → report」導線）。
/// </summary>
public partial class ShellViewModel : FortuneShellViewModelBase
{
    /// <summary>画面タイトル（エディションに応じて標準 / プレミアム / 体験版を切り替える）。</summary>
    public override string ProductName =>
        AppEdition.Kind == FortuneEditionKind.Premium
            ? (IsTrial ? "インド占星術プロプレミアム鑑定ソフト 体験版" : "インド占星術プロプレミアム鑑定ソフト")
            : (IsTrial ? "インド占星術プロ鑑定ソフト 体験版" : "インド占星術プロ鑑定ソフト");

    protected override string DocumentsFolderName => "JyotishPro";

    protected override PractitionerProfile DefaultProfile =>
        JyotishPro.Application.Operations.JyotishBranding.DefaultProfile;

    /// <summary>アシスタント画面に常設される入力目的の案内（<see cref="FortuneShellViewModelBase.AssistantIntroText"/> の上書き）。</summary>
    public override string AssistantIntroText =>
        "アプリの使い方や、インド占星術（ジョーティッシュ）の用語、表示中の命式についてお答えします。回答はこのPC内のAIが生成し、外部送信はありません。占いの最終的な判断は命式の計算結果が正です。";

    /// <summary>入力欄のプレースホルダ（<see cref="FortuneShellViewModelBase.AssistantInputPlaceholder"/> の上書き）。</summary>
    public override string AssistantInputPlaceholder => "質問を入力（例：アンタルダシャーって何？／PDFの保存先を変えたい）";

    /// <summary>
    /// Trial use is allowed, so an unactivated install stays usable on the reduced menu instead of
    /// being blocked.
    /// </summary>
    protected override bool AllowTrialUsage => true;

    /// <summary>
    /// The AI assistant follows activation, not edition, so a trial install never gets it.
    /// </summary>
    protected override bool IsAiEnabledForUser => IsActivated;

    /// <summary>
    /// Mirrors IsTrial under its own name, and ApplyTrialRestrictions raises its change
    /// notification so bindings refresh.
    /// </summary>
    public bool IsTrialEdition => IsTrial;

    /// <summary>このビルドがプレミアムエディションか。</summary>
    public bool IsPremiumEdition => AppEdition.IsPremium;

#region プレミアム専用 PDF 意匠（朱金／生成り緑）

    /// <summary>
    /// 標準エディションでは既定のテーマのみ、プレミアムエディションでは朱金と生成り緑を末尾に加えたテーマを返す。
    /// </summary>
    public IReadOnlyList<ReportDesignThemeInfo> PdfDesignThemeOptions =>
        AppEdition.IsPremium
            ? DesignThemeOptions.Concat(new[]
            {
                new ReportDesignThemeInfo("indo-shu", "朱金（インド占星術・プレミアム限定）"),
                new ReportDesignThemeInfo("kinari-midori", "生成り緑（プレミアム限定）"),
            }).ToArray()
            : DesignThemeOptions;

    #endregion

    /// <summary>エディションの英語表記。</summary>
    public string EditionTagline => IsTrial
        ? "Trial Edition"
        : AppEdition.Kind == FortuneEditionKind.Premium
            ? "Professional Premium Edition"
            : "Professional Edition";

    /// <summary>体験版の制限内容。</summary>
    public string TrialNotice =>
        "体験版：出生日（1990年1月内・時刻は自由）での命式計算・結果盤・鑑定文の閲覧のみご利用いただけます。" +
        "他の年月の入力・顧客管理・相性鑑定・PDF出力（透かし付き以外）・AIアシスタントは製品版の機能です。";

    protected override void NavigateToActivation() =>
        SelectedScreen = AppScreen.Activation;

    /// <summary>体験版はダッシュボードの代わりに鑑定入力を既定画面とする。</summary>
    protected override void NavigateToDashboard() =>
        SelectedScreen = IsTrial ? AppScreen.Intake : AppScreen.Dashboard;

    /// <summary>
    /// The diagnostics request is sent to the FirstRun screen.
    /// </summary>
    protected override void NavigateToDiagnostics() => SelectedScreen = AppScreen.FirstRun;

    /// <summary>辞典ページ用VM。</summary>
    public DictionaryViewModel Dictionary { get; }

    /// <summary>PDF鑑定書スタジオ（プレミアム限定ナビ項目）。</summary>
    public ReportStudioViewModel ReportStudio { get; }

    /// <summary>解説文庫の閲覧パネル。</summary>
    public LibraryViewerViewModel Library { get; }

    /// <summary>
    /// ライブ鑑定コックピットの状態。
    /// 命式は <see cref="RefreshCockpit"/> から注入し、最後に計算した命式に追従する。
    /// </summary>
    public LiveCockpitViewModel Cockpit { get; }

    /// <summary>
    /// メール鑑定パックの状態。<see cref="Cockpit"/> と同じく <see cref="RefreshCockpit"/> から命式を受け取る。
    /// </summary>
    public MailReadingPackViewModel MailPack { get; }

    /// <summary>
    /// プレゼンモード（ライブ鑑定用フルスクリーン表示）の状態。
    /// </summary>
    public PresentationModeViewModel Presentation { get; }

    /// <summary>
    /// テーマ別ライフマップ機能のハブ状態。ナビ項目からは<see cref="AppScreen.ThemeLifeMap"/>で入る。
    /// </summary>
    public ThemeLifeMapViewModel ThemeLifeMap { get; }

    /// <summary>
    /// テーマ別ライフマップ機能の「金運」テーマ詳細VM。
    /// ナビ項目からは<see cref="AppScreen.ThemeWealth"/>で入る。
    /// </summary>
    public ThemeDetailViewModel ThemeWealth { get; }

    /// <summary>
    /// テーマ別ライフマップ機能の「健康・体調」テーマ詳細VM。
    /// ナビ項目からは<see cref="AppScreen.ThemeHealth"/>で入る。
    /// </summary>
    public ThemeDetailViewModel ThemeHealth { get; }

    /// <summary>
    /// テーマ別ライフマップ機能の「恋愛・結婚」テーマ詳細VM。
    /// ナビ項目からは<see cref="AppScreen.ThemeRelationship"/>で入る。
    /// </summary>
    public ThemeDetailViewModel ThemeRelationship { get; }

    /// <summary>
    /// テーマ別ライフマップ機能の「仕事・転職」テーマ詳細VM。
    /// ナビ項目からは<see cref="AppScreen.ThemeCareer"/>で入る。
    /// </summary>
    public ThemeDetailViewModel ThemeCareer { get; }

    /// <summary>
    /// テーマ別ライフマップ機能の「住まい・移動」テーマ詳細VM。
    /// ナビ項目からは<see cref="AppScreen.ThemeMoving"/>で入る。
    /// </summary>
    public ThemeDetailViewModel ThemeMoving { get; }

    /// <summary>現在のエディションで表示するナビ項目。</summary>
    public ObservableCollection<NavItem> NavItems { get; }

    public ObservableCollection<AppointmentDto> Appointments { get; } = new();

    /// <summary>
    /// 標準版とプレミアム版のナビ順。標準版は基本機能の順序、
    /// プレミアム版は標準版の順序にプレミアム限定の項目を差し込んだ順とする。
    /// </summary>
    private IReadOnlyList<NavItem> EditionNavItems { get; } = BuildEditionNavItems();

    /// <summary>
    /// AppEdition is static, so the edition is read once when the view model is built and the
    /// edition list is fixed for its lifetime.
    /// </summary>
    private static IReadOnlyList<NavItem> BuildEditionNavItems() =>
        AppEdition.Kind == FortuneEditionKind.Premium ? BuildPremiumNavItems() : BuildStandardNavItems();

    /// <summary>標準版ナビ + 「鑑定書スタジオ」(PDF出力の後) + 「ライブ鑑定コックピット」(鑑定書スタジオの後)
    /// + 「メール鑑定パック」(ライブ鑑定コックピットの後) + 「プレゼンモード」(メール鑑定パックの後) + 「テーマ別ライフマップ」(プレゼンモードの後)
    /// + 「金運」「健康・体調」「恋愛・結婚」「仕事・転職」「住まい・移動」(テーマ別ライフマップの後) + 「解説文庫」(ツール・用語事典の後)。</summary>
    private static List<NavItem> BuildPremiumNavItems()
    {
        // Starts from the full standard list, so premium always holds every standard item plus the
        // premium-only ones.
        var items = BuildStandardNavItems();

        // Each insertion looks up the item placed just before it, so the premium items form one
        // chain right after PDF output: ReportStudio at 12, LiveCockpit 13, MailReadingPack 14,
        // PresentationMode 15 and ThemeLifeMap 16.
        var pdfIndex = items.FindIndex(i => i.Screen == AppScreen.Pdf);
        items.Insert(pdfIndex + 1, new NavItem(AppScreen.ReportStudio, "鑑定書スタジオ", ""));

        var reportStudioIndex = items.FindIndex(i => i.Screen == AppScreen.ReportStudio);
        items.Insert(reportStudioIndex + 1, new NavItem(AppScreen.LiveCockpit, "ライブ鑑定コックピット", ""));
        var cockpitIndex = items.FindIndex(i => i.Screen == AppScreen.LiveCockpit);
        items.Insert(cockpitIndex + 1, new NavItem(AppScreen.MailReadingPack, "メール鑑定パック", ""));
        var mailIndex = items.FindIndex(i => i.Screen == AppScreen.MailReadingPack);
        items.Insert(mailIndex + 1, new NavItem(AppScreen.PresentationMode, "プレゼンモード", ""));
        var presentationIndex = items.FindIndex(i => i.Screen == AppScreen.PresentationMode);
        items.Insert(presentationIndex + 1, new NavItem(AppScreen.ThemeLifeMap, "テーマ別ライフマップ", ""));
        var lifeMapIndex = items.FindIndex(i => i.Screen == AppScreen.ThemeLifeMap);
        // The five theme details use fixed offsets from the life map, so they land at 17 through
        // 21 in this order.
        items.Insert(lifeMapIndex + 1, new NavItem(AppScreen.ThemeWealth, "金運", ""));
        items.Insert(lifeMapIndex + 2, new NavItem(AppScreen.ThemeHealth, "健康・体調", ""));
        items.Insert(lifeMapIndex + 3, new NavItem(AppScreen.ThemeRelationship, "恋愛・結婚", ""));
        items.Insert(lifeMapIndex + 4, new NavItem(AppScreen.ThemeCareer, "仕事・転職", ""));
        items.Insert(lifeMapIndex + 5, new NavItem(AppScreen.ThemeMoving, "住まい・移動", ""));

        // Tools is looked up again because the ten insertions above moved it from 13 to 23, so the
        // library viewer goes in at 24 and the list has 29 items.
        var toolsIndex = items.FindIndex(i => i.Screen == AppScreen.Tools);
        items.Insert(toolsIndex + 1, new NavItem(AppScreen.LibraryViewer, "解説文庫", ""));
        return items;
    }

    /// <summary>基本機能（標準提供分）。プレミアム限定メニューは含まない。</summary>
    private static List<NavItem> BuildStandardNavItems() => new()
    {
        new NavItem(AppScreen.Dashboard, "ダッシュボード", ""),
        new NavItem(AppScreen.Customers, "顧客管理", ""),
        new NavItem(AppScreen.Intake, "鑑定入力", ""),
        new NavItem(AppScreen.Chart, "結果盤", ""),
        new NavItem(AppScreen.Details, "詳細（品位・ドリシュティ・ヨーガ・分割図）", ""),
        new NavItem(AppScreen.Dasha, "ダシャー人生年表", ""),
        new NavItem(AppScreen.Fortune, "運勢（年運・月運・日運）", ""),
        new NavItem(AppScreen.Comparison, "流派比較", ""),
        new NavItem(AppScreen.Compatibility, "相性鑑定", ""),
        new NavItem(AppScreen.Group, "グループ相性", ""),
        new NavItem(AppScreen.Editor, "鑑定文エディタ", ""),
        new NavItem(AppScreen.Pdf, "PDF出力", ""),
        new NavItem(AppScreen.Practice, "予約・売上", ""),
        new NavItem(AppScreen.Tools, "ツール・用語事典", ""),
        new NavItem(AppScreen.RulesetSettings, "流派・設定", ""),
        new NavItem(AppScreen.Master, "マスタ", ""),
        new NavItem(AppScreen.Ai, "AIアシスタント", ""),
        new NavItem(AppScreen.Settings, "設定", ""),
    };

    /// <summary>体験版専用ナビ、命式計算までの最小導線。</summary>
    private static IReadOnlyList<NavItem> TrialNavItems => new[]
    {
        new NavItem(AppScreen.Intake, "鑑定入力", ""),
        new NavItem(AppScreen.Chart, "結果盤", ""),
        new NavItem(AppScreen.Editor, "鑑定文", ""),
        new NavItem(AppScreen.Settings, "設定", ""),
    };

    /// <summary>
    /// 体験版なら<see cref="TrialNavItems"/>、それ以外なら<see cref="EditionNavItems"/>でナビを組み直し、
    /// エディションに関わる表示を更新する。
    /// </summary>
    private void ApplyTrialRestrictions()
    {
        // IsTrial is read once, so the list and the notifications below use the same state.
        var trial = IsTrial;
        // The observable collection is cleared and refilled in place rather than replaced, so
        // views bound to NavItems keep their binding.
        NavItems.Clear();
        foreach (var nav in trial ? TrialNavItems : EditionNavItems)
        {
            NavItems.Add(nav);
        }

        // These properties depend on IsTrial and raise no change events themselves, so they are
        // announced here.
        OnPropertyChanged(nameof(ProductName));
        OnPropertyChanged(nameof(WindowTitle));
        OnPropertyChanged(nameof(EditionTagline));
        OnPropertyChanged(nameof(IsTrialEdition));
        OnPropertyChanged(nameof(TrialNotice));
    }

    /// <summary>
    /// Any activation change rebuilds the menu, so activating a trial swaps the four trial items
    /// for the full edition list.
    /// </summary>
    protected override void OnActivationStateChanged() => ApplyTrialRestrictions();

    /// <summary>選択中の都道府県に属する市区町村の一覧。</summary>
    public IReadOnlyList<string> CityOptions => JyotishPro.Core.Domain.BirthPlaceGazetteer.CitiesIn(IntakePrefecture);

    /// <summary>
    /// Looked up again on every read, so changing SelectedRulesetId takes effect at the next
    /// calculation and label refresh.
    /// </summary>
    public JyotishRulesetProfile CurrentRuleset => _rulesetCatalog.GetRequired(SelectedRulesetId);

    /// <summary>
    /// Builds a new array of option items from the catalog on every read.
    /// </summary>
    public IReadOnlyList<RulesetOptionItem> RulesetOptions =>
        _rulesetCatalog.GetAll().Select(p => new RulesetOptionItem(p.RulesetId, p.DisplayName, p.Description)).ToArray();

    /// <summary>
    /// Combines the school's name, ayanamsa, chart style, dasha depth and manglik setting into one
    /// line, using the glossary's Japanese names.
    /// </summary>
    public string CurrentRulesetLabel =>
        $"{CurrentRuleset.DisplayName}（アヤナームシャ: {JyotishGlossary.JapaneseName(CurrentRuleset.Ayanamsa)}／" +
        $"チャート様式: {JyotishGlossary.JapaneseName(CurrentRuleset.ChartStyle)}／" +
        $"ダシャー表示: {DashaDepthLabel(CurrentRuleset.DashaDepth)}／" +
        $"マンガル・ドーシャ: {(CurrentRuleset.ApplyManglikDosha ? "採用" : "不採用")}）";

    /// <summary>
    /// Only MdAdPd is shown as three levels; every other depth value is labelled as the default
    /// two-level display.
    /// </summary>
    private static string DashaDepthLabel(DashaDisplayDepth depth) =>
        depth == DashaDisplayDepth.MahaAntarPratyantar ? "MD/AD/PD" : "MD/AD（既定）";

    /// <summary>流派プロファイルから命式計算の設定を組み立てる。</summary>
    private ChartSettings BuildChartSettings(JyotishRulesetProfile profile) =>
        new ChartSettings(
            profile.RulesetId,
            profile.Ayanamsa,
            profile.Node,
            profile.PrimaryHouseSystem,
            profile.ShowBhavaChalitSupplement,
            profile.ChartStyle,
            profile.DashaDepth,
            profile.ApplyManglikDosha);

    /// <summary>
    /// The toolkit generates NavigateCommand from this method; the screen comes from the command
    /// parameter.
    /// </summary>
    [RelayCommand]
    private void Navigate(AppScreen screen) => SelectedScreen = screen;

    /// <summary>入力された出生情報と選択中の流派で命式を計算し、鑑定文を生成する。</summary>
    [RelayCommand]
    private void ExecuteCalculate()
    {
        // All five fields must parse as integers, checked in order, and the first failure stops
        // the calculation. Only the number format is checked here.
        if (!int.TryParse(IntakeYearText, out var y)
            || !int.TryParse(IntakeMonthText, out var m)
            || !int.TryParse(IntakeDayText, out var d)
            || !int.TryParse(IntakeHourText, out var h)
            || !int.TryParse(IntakeMinuteText, out var min))
        {
            StatusMessage = "出生日時の入力が正しくありません（数値で入力してください）。";
            return;
        }

        // 体験版は出生年月を1990年1月に固定する（日付・時刻は入力どおり）。
        if (IsTrial)
        {
            // A trial input such as 1985-07-14 10:30 becomes 1990-01-14 10:30; day, hour and
            // minute are kept as typed.
            if (y != 1990 || m != 1)
            {
                y = 1990;
                m = 1;
                StatusMessage = "体験版では出生年月は1990年1月のみお試しいただけます。日付・時刻は自由に変更できます。";
            }
        }

        // A place is found only when both prefecture and city are chosen; otherwise nothing is
        // calculated.
        var place = BirthPlaceGazetteer.ResolveCity(IntakePrefecture, IntakeCity);
        if (place is null)
        {
            StatusMessage = "出生地を選択してください（都道府県→市区町村）。";
            return;
        }

        // Seconds are always 0. The place name joins prefecture and city with no separator, and
        // this name also appears in the subject key.
        var birth = new BirthData(y, m, d, h, min, 0, place.TimeZoneId, 0, place.Latitude, place.Longitude, place.Prefecture + place.Name);
        var settings = BuildChartSettings(CurrentRuleset);

        try
        {
            // Only the engine call and the steps after it are inside the try. A failure there
            // leaves the previous LastReading and screen in place.
            var reading = _engine.Calculate(birth, settings, null);
            // saveSession is true, so a non-trial calculation with a customer selected also
            // records a session.
            ApplyReadingResult(reading, saveSession: true);

            StatusMessage = "命式を計算しました。";
            // The view moves to the chart only after a successful calculation.
            SelectedScreen = AppScreen.Chart;
        }
        catch (Exception ex)
        {
            StatusMessage = $"命式の計算でエラーが発生しました: {ex.Message}";
        }
    }

    /// <summary>現在の入力で命式を再計算する（例外は外へ出さない）。</summary>
    public void RecomputeReadingForVerification()
    {
        // Errors from parsing, place lookup or building BirthData are thrown outside
        // ExecuteCalculate's own try, so this outer catch keeps every error inside this method.
        try
        {
            ExecuteCalculate();
        }
        catch
        {
        }
    }

    /// <summary>計算結果を反映し、鑑定文・各画面を更新する。製品版で顧客選択中なら鑑定記録を保存する。</summary>
    private void ApplyReadingResult(JyotishReading reading, bool saveSession = true)
    {
        // Setting LastReading first triggers RefreshChartPresentation before any text is
        // generated.
        LastReading = reading;
        // The raw text is kept for saving the session, and only the preview and editor get the
        // trial footer.
        var text = _readingTextGenerator.Generate(reading, IntakeThemeText);
        PreviewText = ApplyTrialTextCap(text);
        // A new calculation always overwrites the editor, unlike RegenerateReadingText, which
        // keeps edits when the subject is the same.
        ReadingEditorText = PreviewText;
        // Stores the subject key so RegenerateReadingText can later tell whether the birth data or
        // theme has changed.
        _readingSubjectKey = MakeReadingSubjectKey(reading, IntakeThemeText);
        Library.SetReading(reading);
        // Runs after the editor text is set, so the cockpit and presentation receive the new text.
        RefreshCockpit();

        // Saving is skipped for trial installs and when no customer is selected. Save failures are
        // swallowed, so the calculated result stays on screen.
        if (saveSession && SelectedCustomer is not null && !IsTrial)
        {
            try
            {
                SaveReadingSession(reading, text);
            }
            catch
            {
            }
        }
    }

    /// <summary>最後に計算した命式をコックピット・メール鑑定パック・プレゼンモード・テーマ別画面へ渡す。</summary>
    private void RefreshCockpit()
    {
        // Without a selected customer the intake name is shown and the customer id is an empty
        // string.
        var displayName = SelectedCustomer?.DisplayName ?? IntakeDisplayName;
        var customerId = SelectedCustomer?.CustomerId ?? "";
        // Editor text wins over the generated preview whenever it is non-null, even if empty, so
        // manual edits reach the cockpit and presentation.
        Cockpit.SetChart(LastReading, customerId, displayName, ReadingEditorText ?? PreviewText);
        MailPack.SetChart(LastReading, customerId, displayName);
        this.Presentation.SetChart(LastReading, customerId, displayName, ReadingEditorText ?? PreviewText);
        ThemeLifeMap.SetReading(LastReading, customerId, displayName);
        ThemeWealth.SetReading(LastReading, customerId, displayName);
        ThemeHealth.SetReading(LastReading, customerId, displayName);
        ThemeRelationship.SetReading(LastReading, customerId, displayName);
        ThemeCareer.SetReading(LastReading, customerId, displayName);
        ThemeMoving.SetReading(LastReading, customerId, displayName);
    }

    /// <summary>
    /// Leaving presentation mode always returns to the live cockpit.
    /// </summary>
    [RelayCommand]
    private void ExitPresentationMode() => SelectedScreen = AppScreen.LiveCockpit;

    /// <summary>出生日時・出生地・テーマから鑑定文の対象を識別するキーを作る。</summary>
    private static string MakeReadingSubjectKey(JyotishReading reading, string theme)
    {
        var birth = reading.Chart.BirthData;
        // Numbers are not zero-padded. A 1990-01-14 09:05 birth with theme T gives
        // "1990-1-14T9:5|place|T".
        return $"{birth.Year}-{birth.Month}-{birth.Day}T{birth.Hour}:{birth.Minute}|{birth.PlaceName}|{theme}";
    }

    /// <summary>体験版では鑑定文の末尾に製品版の案内を付ける。</summary>
    private string ApplyTrialTextCap(string text)
    {
        // Null or empty text is returned as is, so an empty reading never becomes only the footer.
        if (!IsTrial || string.IsNullOrEmpty(text))
        {
            return text;
        }

        return text + TrialTextFooterNotice;
    }

    /// <summary>最後の命式から鑑定文を作り直す。対象が変わったかエディタが空のときだけエディタ本文を置き換える。</summary>
    private void RegenerateReadingText()
    {
        // Before the first calculation there is no chart, so nothing is regenerated.
        if (LastReading is null)
        {
            return;
        }

        try
        {
            var text = _readingTextGenerator.Generate(LastReading, IntakeThemeText);
            PreviewText = ApplyTrialTextCap(text);
            var subjectKey = MakeReadingSubjectKey(LastReading, IntakeThemeText);
            // Example: changing the theme changes the key, so the editor is replaced. If only the
            // generator output changes for the same subject, non-empty edits are kept.
            if (string.IsNullOrEmpty(ReadingEditorText) || subjectKey != _readingSubjectKey)
            {
                ReadingEditorText = PreviewText;
            }

            // The key is updated even when the editor was kept, so the next comparison is against
            // the current subject.
            _readingSubjectKey = subjectKey;
            RefreshCockpit();
        }
        catch
        {
        }
    }

    /// <summary>最後に計算した命式。</summary>
    public JyotishReading? LastReading
    {
        // SetProperty returns true only when the value differs, so assigning the same reading
        // again does not refresh the chart.
        get => _lastReading;
        private set
        {
            if (SetProperty(ref _lastReading, value))
            {
                RefreshChartPresentation();
            }
        }
    }
}
