/*
 * Keeps the screen's display state as observable fields, and for each one the
 * CommunityToolkit.Mvvm source generator creates a public property that raises change
 * notifications when set. Nothing in this part computes values: it only sets each field's starting
 * value, and other code fills the fields in. Charts, timelines and compatibility graphics are held
 * as SVG strings, and the summaries and readings are held as plain text.
 */
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FortuneKit.Application.Charts;
using FortuneKit.Presentation.Layout;
using FortuneKit.Presentation.ViewModels;
using JyotishPro.Application.Birth;
using JyotishPro.Application.Business;
using JyotishPro.Application.Charting;
using JyotishPro.Application.Compatibility;
using JyotishPro.Application.Dashas;
using JyotishPro.Application.Fortune;
using JyotishPro.Application.Gochara;
using JyotishPro.Application.Jaimini;
using JyotishPro.Application.Moon;
using JyotishPro.Application.Muhurta;
using JyotishPro.Application.Panchanga;
using JyotishPro.Application.Remedies;
using JyotishPro.Application.SadeSati;
using JyotishPro.Application.Symmetry;
using JyotishPro.Application.Varga;
using JyotishPro.Application.Yogas;
using JyotishPro.Core.Domain;
using JyotishPro.Rulesets;
using JyotishPro.Text;

namespace JyotishPro.Presentation.ViewModels;

public partial class ShellViewModel : FortuneShellViewModelBase
{
    /// <summary>
    /// The prefecture and city fields each call GetFirstLocationCatalogEntry on their own and fall
    /// back to an empty string when it returns null. Intake therefore opens on the location that
    /// call returns, or with both fields blank.
    /// </summary>
    [ObservableProperty]
    private string _intakePrefecture = FortuneMasterUiPolicy.GetFirstLocationCatalogEntry()?.Prefecture ?? string.Empty;

    [ObservableProperty]
    private string _intakeCity = FortuneMasterUiPolicy.GetFirstLocationCatalogEntry()?.City ?? string.Empty;

    [ObservableProperty]
    private string _intakeThemeText = string.Empty;

    /// <summary>
    /// Starts on the ClassicalTraditional rule pack's id, so a rule set is already selected before
    /// the user picks one.
    /// </summary>
    [ObservableProperty]
    private string _selectedRulesetId = RulePackCatalog.ClassicalTraditional.RulesetId;

    /// <summary>
    /// Declared nullable, unlike the other text fields, but both preview and editor text begin as
    /// an empty string rather than null.
    /// </summary>
    [ObservableProperty]
    private string? _previewText = string.Empty;

    [ObservableProperty]
    private string? _readingEditorText = string.Empty;

    [ObservableProperty]
    private string _chartSvg = string.Empty;

    [ObservableProperty]
    private string _chartHeaderLine = string.Empty;

    [ObservableProperty]
    private string _lagnaSummaryText = string.Empty;

    [ObservableProperty]
    private string _moonSummaryText = string.Empty;

    [ObservableProperty]
    private string _dashaTimelineSvg = string.Empty;

    [ObservableProperty]
    private string _dashaAsOfDateText = string.Empty;

    [ObservableProperty]
    private string _currentDashaSummaryText = string.Empty;

    [ObservableProperty]
    private string _dashaGocharaOverlaySvg = string.Empty;

    /// <summary>
    /// FortuneYear and FortuneMonth have no initializer, so they stay zero until they are assigned,
    /// and zero is not a calendar month.
    /// </summary>
    [ObservableProperty]
    private int _fortuneYear;

    [ObservableProperty]
    private int _fortuneMonth;

    [ObservableProperty]
    private string _annualFortuneText = string.Empty;

    [ObservableProperty]
    private string _monthlyFortuneText = string.Empty;

    [ObservableProperty]
    private string _dailyFortuneText = string.Empty;

    [ObservableProperty]
    private string _gocharaSvg = string.Empty;

    [ObservableProperty]
    private string _sadeSatiSummaryText = string.Empty;

    [ObservableProperty]
    private string _panchangaSummaryText = string.Empty;

    [ObservableProperty]
    private string _userDefinedAyanamsaLabel = string.Empty;

    [ObservableProperty]
    private string _userDefinedChartStyleLabel = string.Empty;

    [ObservableProperty]
    private string _userDefinedDashaDepthLabel = string.Empty;

    /// <summary>
    /// Manglik dosha is applied by default, while the Bhava Chalit supplement starts off because
    /// its field is left at false.
    /// </summary>
    [ObservableProperty]
    private bool _userDefinedApplyManglikDosha = true;

    [ObservableProperty]
    private bool _userDefinedShowBhavaChalitSupplement;

    [ObservableProperty]
    private string _masterIntegritySummary = string.Empty;

    [ObservableProperty]
    private string _compatibilitySummary = string.Empty;

    [ObservableProperty]
    private string _groupSummary = string.Empty;

    [ObservableProperty]
    private string _ashtakutaSvg = string.Empty;

    [ObservableProperty]
    private string _groupCompatibilitySvg = string.Empty;

    [ObservableProperty]
    private string _compatibilityReadingText = string.Empty;
}
