/*
 * Holds the state of the main astrology desktop window: birth-data intake fields, chart and dasha
 * results, fortune texts, compatibility results, practice data and report preview pages, all
 * exposed as bindable properties or collections. The constructor passes eleven shared services to
 * the base shell and keeps the astrology, customer and practice services in fields. It then builds
 * the child view models for the report, library, cockpit, mail, presentation and theme screens,
 * and links the life-map screen to the theme-detail screens through an event. Last, it runs a
 * fixed startup sequence that loads data and chooses the first screen. Its change hooks send a
 * locked app to Activation and a refused screen to Dashboard, copy a chosen customer's birth data
 * into the intake, keep the city valid for the prefecture and refresh the views on a ruleset change.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using FortuneKit.Application.Customers;
using FortuneKit.Application.Operations;
using FortuneKit.Application.Practice;
using FortuneKit.Application.Startup;
using FortuneKit.Diagnostics;
using FortuneKit.Licensing;
using FortuneKit.Presentation.Models;
using FortuneKit.Presentation.Services;
using FortuneKit.Presentation.ViewModels;
using JyotishPro.Application.Operations;
using JyotishPro.Application.Readings;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Services;
using JyotishPro.Presentation.Models;
using JyotishPro.Presentation.Navigation;
using JyotishPro.Rulesets;

namespace JyotishPro.Presentation.ViewModels;

/// <summary>
/// Jyotish v1 シェル ViewModel。
/// 体験版では命式計算と鑑定文の閲覧までをお試しいただける。
/// </summary>
public partial class ShellViewModel : FortuneShellViewModelBase
{
    /// <summary>
    /// The same engine instance is also given to the life-map view model and to all five
    /// theme-detail view models, so every screen computes with one engine.
    /// </summary>
    private readonly IJyotishEngine _engine;
    private readonly IJyotishMasterProvider _master;
    private readonly IRulesetCatalog _rulesetCatalog;
    private readonly IUserRulesetStore _userRulesetStore;
    private readonly IJyotishReadingTextGenerator _readingTextGenerator;
    private readonly IJyotishFortuneTextGenerator _fortuneTextGenerator;
    private readonly ICompatibilityReadingTextGenerator _compatibilityTextGenerator;
    private readonly ExportPdfReportUseCase _exportPdf;
    private readonly IReadingReportPreviewer _previewer;
    private readonly DeleteCustomerUseCase _deleteCustomer;
    /// <summary>
    /// The same dialog is also given to the cockpit view model, so confirmations there behave like
    /// those in the shell.
    /// </summary>
    private readonly IConfirmationDialog _confirmationDialog;
    private readonly PolishReadingTextUseCase _polishText;
    private readonly InitializeCustomerStoreUseCase _initializeCustomerStore;
    private readonly SearchCustomersUseCase _searchCustomers;
    private readonly CreateCustomerUseCase _createCustomer;
    private readonly GetCustomerUseCase _getCustomer;
    private readonly CreateReadingSessionUseCase _createReadingSession;
    private readonly ListReadingSessionsUseCase _listReadingSessions;
    private readonly InitializePracticeStoreUseCase _initializePractice;
    private readonly CreateAppointmentUseCase _createAppointment;
    private readonly ListAppointmentsUseCase _listAppointments;
    private readonly GetRevenueSummaryUseCase _getRevenue;
    private readonly GetMonthlyRevenueUseCase _getMonthlyRevenue;

    /// <summary>
    /// Nothing shown here sets these three fields, so they start out null.
    /// </summary>
    private JyotishReading? _lastReading;

    private CompatibilityView? _lastCompatibility;

    private string? _readingSubjectKey;

    /// <summary>
    /// The CommunityToolkit generator turns each [ObservableProperty] field into a public property
    /// (here SelectedScreen) that raises PropertyChanged. Assigning the property rather than the
    /// field, as the theme navigation handler does, is what notifies bound views.
    /// </summary>
    [ObservableProperty] private AppScreen _selectedScreen;
    [ObservableProperty] private CustomerListItem? _selectedCustomer;
    [ObservableProperty] private CustomerListItem? _selectedCompatibilityCustomerB;
    [ObservableProperty] private NavItem? _selectedNavItem;
    [ObservableProperty] private string? _previewText;
    [ObservableProperty] private string? _readingEditorText;

    /// <summary>
    /// Fixed notice text that begins with two line breaks and a rule line, so it stays visually
    /// apart from any text it is placed after.
    /// </summary>
    private const string TrialTextFooterNotice = "\n\n────────\n※体験版では、1990年1月内の出生日での命式計算と鑑定文の閲覧までをお試しいただけます。顧客管理・相性鑑定・PDF鑑定書（透かし付き以外）・AIアシスタントは製品版の機能です。";

    /// <summary>
    /// These collections have no setter and are created once, so bindings to them stay valid for
    /// the model's lifetime. Updates must change their contents in place, never replace the
    /// collection.
    /// </summary>
    public ObservableCollection<CustomerListItem> Customers { get; } = new();
    public ObservableCollection<SelectableMember> GroupMembers { get; } = new();
    public ObservableCollection<GroupPairRow> GroupPairs { get; } = new();
    public ObservableCollection<MonthlyRevenueDto> MonthlyRevenue { get; } = new();
    public ObservableCollection<CustomerAlert> BirthdayAlerts { get; } = new();
    public ObservableCollection<ReadingSessionRow> ReadingHistory { get; } = new();
    public ObservableCollection<RulesetAxisRow> RulesetComparisonRows { get; } = new();

    /// <summary>
    /// Default intake values give a complete sample birth record at startup. They are kept as text,
    /// so a bad entry is stored as typed until something parses it.
    /// </summary>
    [ObservableProperty] private string _intakeDisplayName = "佐藤 花子";
    public IReadOnlyList<string> GenderOptions { get; } = ["男", "女", "不明"];
    /// <summary>
    /// The default "不明" is one of the GenderOptions entries, so a selector bound to both starts on
    /// a listed value.
    /// </summary>
    [ObservableProperty] private string _intakeGenderText = "不明";
    [ObservableProperty] private string _intakeYearText = "1990";
    [ObservableProperty] private string _intakeMonthText = "1";
    [ObservableProperty] private string _intakeDayText = "15";
    [ObservableProperty] private string _intakeHourText = "12";
    [ObservableProperty] private string _intakeMinuteText = "0";
    [ObservableProperty] private string _intakePrefecture = "東京都";
    [ObservableProperty] private string _intakeCity = "";
    /// <summary>
    /// The default theme equals the first ReadingThemeOptions entry, "総合"; the same literal is the
    /// default for new appointments.
    /// </summary>
    [ObservableProperty] private string _intakeThemeText = "総合";
    [ObservableProperty] private string _selectedRulesetId = "STANDARD_LAHIRI";
    public IReadOnlyList<string> ReadingThemeOptions { get; } = ["総合", "恋愛・結婚", "仕事・転職", "対人", "金運", "健康"];

    /// <summary>
    /// The prefecture list comes from the gazetteer, and the constructor uses it to pick the
    /// starting city for the default prefecture.
    /// </summary>
    public IReadOnlyList<string> PrefectureOptions { get; } = BirthPlaceGazetteer.Prefectures;

    public ObservableCollection<PlanetPositionRow> PlanetPositions { get; } = new();
    public ObservableCollection<DignityRow> DignityRows { get; } = new();
    public ObservableCollection<DrishtiRow> DrishtiRows { get; } = new();
    public ObservableCollection<VargaMatrixRow> VargaMatrixRows { get; } = new();
    public ObservableCollection<YogaRow> YogaRows { get; } = new();
    public ObservableCollection<VargaChartCard> VargaCharts { get; } = new();
    [ObservableProperty] private string _chartSvg = "";
    [ObservableProperty] private string _chartHeaderLine = "命式を計算すると、ここに結果盤が表示されます。";
    [ObservableProperty] private string _lagnaSummaryText = "";
    [ObservableProperty] private string _moonSummaryText = "";

    public ObservableCollection<DashaRow> DashaRows { get; } = new();
    [ObservableProperty] private string _dashaTimelineSvg = "";
    /// <summary>現在時点の算定基準日。</summary>
    [ObservableProperty] private string _dashaAsOfDateText = DateTime.Today.ToString("yyyy/MM/dd");
    [ObservableProperty] private string _currentDashaSummaryText = "命式を計算すると、現在のマハーダシャー/アンタルダシャーが表示されます。";
    [ObservableProperty] private string _dashaGocharaOverlaySvg = "";

    /// <summary>
    /// Year and month are read from the clock once, at construction, and only change later if
    /// reassigned.
    /// </summary>
    [ObservableProperty] private int _fortuneYear = DateTime.Now.Year;
    [ObservableProperty] private int _fortuneMonth = DateTime.Now.Month;
    [ObservableProperty] private string _annualFortuneText = "命式を計算し「年運を計算」を押してください。";
    [ObservableProperty] private string _monthlyFortuneText = "命式を計算し「月運を計算」を押してください。";
    [ObservableProperty] private string _dailyFortuneText = "「今日のパンチャンガ」を押してください。";

    [ObservableProperty] private string _gocharaSvg = "";
    [ObservableProperty] private string _sadeSatiSummaryText = "";
    [ObservableProperty] private string _panchangaSummaryText = "";

    /// <summary>
    /// One display name per enum value, in the order Enum.GetValues returns them (sorted by
    /// underlying value). Adding an enum member adds an option automatically.
    /// </summary>
    public IReadOnlyList<string> AyanamsaOptions { get; } =
        Enum.GetValues<AyanamsaType>().Select(a => JyotishGlossary.JapaneseName(a)).ToArray();
    public IReadOnlyList<string> ChartStyleOptions { get; } =
        Enum.GetValues<ChartStyle>().Select(s => JyotishGlossary.JapaneseName(s)).ToArray();
    public IReadOnlyList<string> DashaDepthOptions { get; } = ["MD/AD（既定）", "MD/AD/PD"];

    /// <summary>
    /// Default labels use the same JapaneseName lookup that builds the option lists, so each
    /// matches an option exactly. The dasha-depth default repeats the first DashaDepthOptions
    /// literal, and the two strings must stay identical for it to match.
    /// </summary>
    [ObservableProperty] private string _userDefinedAyanamsaLabel = JyotishGlossary.JapaneseName(AyanamsaType.Lahiri);
    [ObservableProperty] private string _userDefinedChartStyleLabel = JyotishGlossary.JapaneseName(ChartStyle.NorthIndian);
    [ObservableProperty] private string _userDefinedDashaDepthLabel = "MD/AD（既定）";
    [ObservableProperty] private bool _userDefinedApplyManglikDosha = true;
    [ObservableProperty] private bool _userDefinedShowBhavaChalitSupplement;

    public IReadOnlyList<GlossaryEntry> GlossaryRows { get; } = MasterCatalog.Glossary;
    [ObservableProperty] private string _masterIntegritySummary = "";

    [ObservableProperty] private string _compatibilitySummary = "ご本人＝鑑定入力、相手を顧客から選び「相性を計算」を押してください。";
    [ObservableProperty] private string _groupSummary = "メンバーを2名以上選び「グループ相性を計算」を押してください。";
    [ObservableProperty] private string _ashtakutaSvg = "";
    [ObservableProperty] private string _groupCompatibilitySvg = "";
    [ObservableProperty] private string _compatibilityReadingText = "";
    private const string CompatibilityRuleSetLabel = "相性鑑定（アシュタクータ）";

    public ObservableCollection<KutaRow> KutaRows { get; } = new();
    /// <summary>
    /// Each element is the raw bytes of one preview page, filled by code not shown here.
    /// </summary>
    public ObservableCollection<byte[]> PreviewPages { get; } = new();
    [ObservableProperty] private bool _isPreviewBusy;
    [ObservableProperty] private string? _previewStatus;
    private string _previewKind = "standard";

    [ObservableProperty] private string _alertSummary = "顧客の誕生日が近い方を表示します。";
    [ObservableProperty] private string _dashboardSummaryText = "";
    [ObservableProperty] private string _newAppointmentName = "";
    [ObservableProperty] private string _newAppointmentDate = DateTime.Now.ToString("yyyy/MM/dd HH:mm");
    [ObservableProperty] private string _newAppointmentFee = "5000";
    [ObservableProperty] private string _newAppointmentTheme = "総合";
    [ObservableProperty] private string _revenueSummaryText = "予約 0 件 / 今月売上 0 円";
    [ObservableProperty] private string _nakshatraLookupDegreeText = "0";
    [ObservableProperty] private string _nakshatraLookupResult = "サイデリアル黄経（0〜360度）を入力して検索してください。";

    [ObservableProperty] private string? _jsonExportStatus;
    private bool _isSyncingNav;

    /// <summary>
    /// Overrides the base shell's hashtag seeds with astrology-specific tags for generated social
    /// posts.
    /// </summary>
    protected override IReadOnlyList<string> SocialPostHashtagSeeds { get; } = ["インド占星術", "ジョーティッシュ", "占い"];

    /// <summary>
    /// The first eleven parameters go straight to the base shell. The rest are stored in fields or
    /// used only to build child view models, which explains why some, such as the PDF exporters and
    /// layout store, have no field.
    /// </summary>
    public ShellViewModel(
        RunFirstDiagnosticsUseCase runDiagnostics,
        GetStartupRouteUseCase getStartupRoute,
        IAppStateStore appState,
        CreateManualActivationRequestUseCase createManualActivation,
        GetLicenseStatusUseCase getLicenseStatus,
        ActivateLicenseUseCase activateLicense,
        ISaveLocationPicker saveLocationPicker,
        AskAiAssistantUseCase askAiAssistant,
        CreateBackupUseCase createBackup,
        IPractitionerProfileStore profileStore,
        GenerateSocialPostUseCase generateSocialPost,
        IJyotishEngine engine,
        IJyotishMasterProvider master,
        IRulesetCatalog rulesetCatalog,
        IUserRulesetStore userRulesetStore,
        IJyotishReadingTextGenerator readingTextGenerator,
        IJyotishFortuneTextGenerator fortuneTextGenerator,
        ICompatibilityReadingTextGenerator compatibilityTextGenerator,
        ExportPdfReportUseCase exportPdf,
        IReadingReportPreviewer previewer,
        DeleteCustomerUseCase deleteCustomer,
        IConfirmationDialog confirmationDialog,
        PolishReadingTextUseCase polishText,
        InitializeCustomerStoreUseCase initializeCustomerStore,
        SearchCustomersUseCase searchCustomers,
        CreateCustomerUseCase createCustomer,
        GetCustomerUseCase getCustomer,
        CreateReadingSessionUseCase createReadingSession,
        ListReadingSessionsUseCase listReadingSessions,
        InitializePracticeStoreUseCase initializePractice,
        CreateAppointmentUseCase createAppointment,
        ListAppointmentsUseCase listAppointments,
        GetRevenueSummaryUseCase getRevenue,
        GetMonthlyRevenueUseCase getMonthlyRevenue,
        IReportLayoutStore reportLayoutStore,
        ICockpitNoteStore cockpitNoteStore,
        IMailTemplateStore mailTemplateStore,
        IMailReadingPdfExporter mailReadingPdfExporter,
        ILifeMapPdfExporter lifeMapPdfExporter,
        IThemeDetailPdfExporter themeDetailPdfExporter)
        : base(runDiagnostics, getStartupRoute, appState, createManualActivation, getLicenseStatus, activateLicense, saveLocationPicker, askAiAssistant, createBackup, profileStore, generateSocialPost)
    {
        _engine = engine;
        _master = master;
        _rulesetCatalog = rulesetCatalog;
        _userRulesetStore = userRulesetStore;
        _readingTextGenerator = readingTextGenerator;
        _fortuneTextGenerator = fortuneTextGenerator;
        _compatibilityTextGenerator = compatibilityTextGenerator;
        _exportPdf = exportPdf;
        _previewer = previewer;
        _deleteCustomer = deleteCustomer;
        _confirmationDialog = confirmationDialog;
        _polishText = polishText;
        _initializeCustomerStore = initializeCustomerStore;
        _searchCustomers = searchCustomers;
        _createCustomer = createCustomer;
        _getCustomer = getCustomer;
        _createReadingSession = createReadingSession;
        _listReadingSessions = listReadingSessions;
        _initializePractice = initializePractice;
        _createAppointment = createAppointment;
        _listAppointments = listAppointments;
        _getRevenue = getRevenue;
        _getMonthlyRevenue = getMonthlyRevenue;

        // Child view models are created eagerly, before any data loads. Several share the shell's
        // services, such as the reading text generator and profile store in the mail pack, instead
        // of getting their own.
        ReportStudio = new ReportStudioViewModel(reportLayoutStore);
        Library = new LibraryViewerViewModel();
        Cockpit = new LiveCockpitViewModel(cockpitNoteStore, confirmationDialog);
        MailPack = new MailReadingPackViewModel(readingTextGenerator, mailTemplateStore, mailReadingPdfExporter, profileStore);
        Presentation = new PresentationModeViewModel();

        // The five theme-detail view models differ only in ThemeKind and share the engine, master
        // data, PDF exporter, save picker and app state.
        ThemeLifeMap = new ThemeLifeMapViewModel(engine, master, lifeMapPdfExporter, saveLocationPicker, appState);
        ThemeWealth = new ThemeDetailViewModel(engine, master, ThemeKind.Wealth, themeDetailPdfExporter, saveLocationPicker, appState);
        ThemeHealth = new ThemeDetailViewModel(engine, master, ThemeKind.Health, themeDetailPdfExporter, saveLocationPicker, appState);
        ThemeRelationship = new ThemeDetailViewModel(engine, master, ThemeKind.Relationship, themeDetailPdfExporter, saveLocationPicker, appState);
        ThemeCareer = new ThemeDetailViewModel(engine, master, ThemeKind.Career, themeDetailPdfExporter, saveLocationPicker, appState);
        ThemeMoving = new ThemeDetailViewModel(engine, master, ThemeKind.Moving, themeDetailPdfExporter, saveLocationPicker, appState);
        // When the life map asks to open a theme for a given year, a theme with no detail model is
        // ignored. Otherwise the year is applied before SelectedScreen changes, so the detail
        // model already holds that year when the screen switches.
        ThemeLifeMap.NavigateToThemeDetailRequested += (theme, year) =>
        {
            var vm = ThemeDetailViewModelFor(theme);
            if (vm is null) return;
            vm.ApplySelectedYear(year);
            SelectedScreen = ScreenForTheme(theme);
        };

        Dictionary = new DictionaryViewModel(master);
        // Master rows are built from the same master provider that was given to the dictionary and
        // theme view models.
        MasterRows = MasterCatalog.BuildMasterRows(master);

        LoadBranding();

        // NavItems starts empty while EditionNavItems is filled at once. Both must exist before
        // the startup sequence below, which ends in navigation.
        NavItems = new ObservableCollection<NavItem>();
        EditionNavItems = BuildEditionNavItems();
        Appointments = new ObservableCollection<AppointmentDto>();

        // The starting city is the first city of the default prefecture. If that prefecture lists
        // no cities, FirstOrDefault yields null and the city becomes an empty string.
        var cities = BirthPlaceGazetteer.CitiesIn(IntakePrefecture);
        IntakeCity = cities.FirstOrDefault() ?? "";

        // Startup runs in a fixed order: diagnostics and licence first, then trial restrictions,
        // settings, master checks and ruleset comparison, then customer and practice data, then
        // alerts and the dashboard summary built from that data.
        RunDiagnostics();
        RefreshLicense();
        ApplyTrialRestrictions();
        LoadPdfSettings();
        RefreshMasterIntegrity();
        RefreshRulesetComparison();
        LoadCustomers();
        // This needs LoadCustomers to have run first. With no customers, FirstOrDefault leaves the
        // selection null.
        SelectedCustomer = Customers.FirstOrDefault();
        LoadPractice();
        RefreshCustomerAlerts();
        RefreshDashboardSummary();

        // The welcome bubble is added to the base shell's chat list as a non-user message marked
        // IsWelcome.
        ChatMessages.Add(new ChatBubble
        {
            IsUser = false,
            IsWelcome = true,
            Text = "こんにちは。このソフトの使い方や、インド占星術（ジョーティッシュ）の用語（ラグナ・ラーシ・ナクシャトラ・ダシャー・ヨーガ・アシュタクータなど）についてお答えします。命式を計算すると、表示中の結果についてもご質問いただけます。\n例：「PDFの保存先を変えたい」「アンタルダシャーって何？」「サデサティはいつ終わる？」"
        });

        // Routing and navigation sync are the last two steps, so they run only after every
        // collection and setting above has been loaded.
        RouteToStartScreen();
        SyncNavSelection();
    }

    partial void OnSelectedScreenChanged(AppScreen value)
    {
        // The reassignment re-enters this handler with Activation, and the early return leaves the
        // title update and nav sync to that nested call.
        if (IsLocked && value != AppScreen.Activation)
        {
            SelectedScreen = AppScreen.Activation;
            return;
        }

        if (!AppScreenPolicy.IsAllowed(value))
        {
            // A rejected screen falls back to Dashboard through the same re-entrant assignment.
            SelectedScreen = AppScreen.Dashboard;
            return;
        }

        if (IsTrial && value is not (AppScreen.FirstRun or AppScreen.Activation) && TrialNavItems.All(n => n.Screen != value))
        {
            // In trial, a screen outside the trial's navigation falls back to Intake the same way.
            SelectedScreen = AppScreen.Intake;
            return;
        }

        if (value == AppScreen.Dashboard)
        {
            RefreshDashboardSummary();
        }

        OnPropertyChanged(nameof(CurrentScreenTitle));
        // The nav selection is synced after the title update; OnSelectedNavItemChanged ignores
        // changes while _isSyncingNav is set, so screen and nav item do not keep setting each
        // other.
        SyncNavSelection();
    }

    partial void OnSelectedCustomerChanged(CustomerListItem? value)
    {
        // The delete command's enabled state is refreshed on every selection change, including
        // when the selection is cleared to null.
        OnPropertyChanged(nameof(CanDeleteSelectedCustomer));
        DeleteSelectedCustomerCommand.NotifyCanExecuteChanged();

        if (value is not null)
        {
            IntakeDisplayName = value.DisplayName;
            IntakeGenderText = value.GenderLabel;
            IntakeYearText = value.BirthDate.Year.ToString();
            IntakeMonthText = value.BirthDate.Month.ToString();
            IntakeDayText = value.BirthDate.Day.ToString();
            // A customer without a birth time is shown as 12:00, so hour is "12" and minute is
            // "0".
            var t = value.BirthTime ?? new TimeOnly(12, 0);
            IntakeHourText = t.Hour.ToString();
            IntakeMinuteText = t.Minute.ToString();
            // If the place label cannot be resolved, prefecture and city keep their previous
            // values and only the status message warns.
            var place = ResolvePlaceFromLabel(value.BirthPlaceLabel);
            if (place is not null)
            {
                IntakePrefecture = place.Prefecture;
                IntakeCity = place.Name;
            }
            else
            {
                StatusMessage =
                    $"顧客「{value.DisplayName}」の出生地が読み取れません。出生地を選び直してから計算してください。";
            }
        }

        // History is refreshed even when the selection becomes null.
        RefreshReadingHistory();
    }

    partial void OnSelectedNavItemChanged(NavItem? value)
    {
        if (_isSyncingNav || value is null)
        {
            return;
        }

        SelectedScreen = value.Screen;
    }

    partial void OnIntakePrefectureChanged(string value)
    {
        OnPropertyChanged(nameof(CityOptions));
        var cities = BirthPlaceGazetteer.CitiesIn(value);
        // A city outside the new prefecture is replaced by that prefecture's first city, or by ""
        // when the prefecture has none.
        if (!cities.Contains(IntakeCity))
        {
            IntakeCity = cities.FirstOrDefault() ?? "";
        }
    }

    partial void OnIntakeThemeTextChanged(string value) => RegenerateReadingText();

    partial void OnSelectedRulesetIdChanged(string value)
    {
        RefreshRulesetComparison();
        OnPropertyChanged(nameof(CurrentRuleset));
        OnPropertyChanged(nameof(CurrentRulesetLabel));
        RefreshChartPresentation();
    }
}
