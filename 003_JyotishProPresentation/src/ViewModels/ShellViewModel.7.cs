/*
 * Shell view-model logic that reacts to property changes. Screen selection is sent back to
 * Activation while locked, or to Dashboard when the screen policy rejects it. Choosing a customer
 * copies their birth data into the intake fields. A prefecture change keeps the chosen city valid,
 * and a ruleset change refreshes the comparison and chart views. Readings are computed once per
 * customer id and then reused from a cache.
 */
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FortuneKit.Presentation.ViewModels;
using JyotishPro.Application;
using JyotishPro.Core.Domain;
using JyotishPro.Presentation.Models;
using JyotishPro.Presentation.Navigation;

namespace JyotishPro.Presentation.ViewModels;

public partial class ShellViewModel : FortuneShellViewModelBase
{
    [ObservableProperty]
    private bool isPreviewBusy;

    [ObservableProperty]
    private string previewStatus = "タブを開くとプレビューを生成します。";

    [ObservableProperty]
    private string alertSummary = "顧客・予約・期限を集約中...";

    [ObservableProperty]
    private string dashboardSummaryText = "ダッシュボードはインストール済み顧客 0 名を基準に表示します（新規の試三昧データは入りません）。";

    [ObservableProperty]
    private string newAppointmentName = "";

    [ObservableProperty]
    private string newAppointmentDate = "2026-06-01";

    [ObservableProperty]
    private string newAppointmentFee = "0";

    [ObservableProperty]
    private string newAppointmentTheme = "";

    [ObservableProperty]
    private string revenueSummaryText = "売上「数値」ダッシュボードは、保存済みの予約の合計を表示します。";

    [ObservableProperty]
    private string nakshatraLookupDegreeText = "";

    [ObservableProperty]
    private string nakshatraLookupResult = "軌道入力欄に度数を入れて実行：自注定点・星宿帯評価";

    [ObservableProperty]
    private string jsonExportStatus = "";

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

    private JyotishReading? GetCachedOrFreshReading(CustomerListItem c)
    {
        // A cache hit is returned as is, even if _settings changed after it was computed.
        if (_readingCache.TryGetValue(c.CustomerId, out var cached))
        {
            return cached;
        }

        var birth = ResolveBirthDataForCustomer(c);
        if (birth is null)
        {
            // Nothing is cached on failure, so a later call tries to resolve the birth data again.
            return null;
        }

        var reading = _engine.Calculate(birth, _settings);
        _readingCache[c.CustomerId] = reading;
        return reading;
    }

    private sealed partial record ReadingSnapshotDto(
        int Year,
        int Month,
        int Day,
        int Hour,
        int Minute,
        string PlaceName,
        string DisplayName,
        string Theme,
        string RulesetId);
}
