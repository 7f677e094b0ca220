/*
 * The main window's jobs driven through ShellViewModel built from the real services (ShellFixture):
 * trial start and licence changes, calculation and the result screens, customers and sessions,
 * compatibility, practice, tools, rulesets, PDF preview/export, text polish, AI fallbacks, backup,
 * report studio and the premium screens.
 */
using JyotishPro.Application.Operations;
using JyotishPro.Core.Domain;
using JyotishPro.Presentation.Models;
using JyotishPro.Presentation.Navigation;
using JyotishPro.Presentation.ViewModels;

namespace JyotishPro.Tests;

/// <summary>
/// Drives the main window's commands on ShellViewModels built by ShellFixture, then reads the
/// properties the screens bind to. The field initializer gives each test a new fixture and so an
/// empty temporary folder. Calling _f.NewShell() a second time in the same test reopens the same
/// database and JSON stores, which is how the tests check that customers, appointments, rulesets
/// and the first-run state survive a restart. AddCustomer enters a birth with month and day fixed
/// at March 4 and registers it through the create command.
/// </summary>
public sealed class ShellTests : IDisposable
{
    private readonly ShellFixture _f = new();

    public void Dispose() => _f.Dispose();

    /// <summary>
    /// The city is chosen by its index in the gazetteer list for the prefecture, so the index must
    /// exist there; the time defaults to 06:45.
    /// </summary>
    private static void AddCustomer(ShellViewModel shell, string name, string year, string prefecture, int cityIndex, string hour = "6", string minute = "45")
    {
        shell.IntakeDisplayName = name;
        (shell.IntakeYearText, shell.IntakeMonthText, shell.IntakeDayText, shell.IntakeHourText, shell.IntakeMinuteText) = (year, "3", "4", hour, minute);
        shell.IntakePrefecture = prefecture;
        shell.IntakeCity = BirthPlaceGazetteer.CitiesIn(prefecture)[cityIndex];
        shell.CreateCustomerCommand.Execute(null);
    }

    [Fact]
    public void StartsInTrialWithFourScreensAndClampsBirthToJanuary1990()
    {
        var shell = _f.NewShell();
        Assert.True(shell.IsTrial && !shell.IsLocked && shell.IsNavigationEnabled);
        Assert.Contains("体験版", shell.LicenseState);
        Assert.Contains("体験版", shell.WindowTitle);
        Assert.NotEmpty(shell.DiagnosticsLines);
        Assert.Equal(AppScreen.FirstRun, shell.SelectedScreen);
        Assert.Equal("Intake/Chart/Editor/Settings", string.Join("/", shell.NavItems.Select(n => n.Screen)));
        shell.StartWorkCommand.Execute(null);
        Assert.Equal(AppScreen.Intake, shell.SelectedScreen);

        ShellFixture.CalculateSample(shell);
        var birth = shell.LastReading!.Chart.BirthData;
        // The trial moves the 1985-06 sample to January 1990 and keeps the day and hour (15, 12).
        Assert.Equal((1990, 1, 15, 12), (birth.Year, birth.Month, birth.Day, birth.Hour));
        Assert.EndsWith("AIアシスタントは製品版の機能です。", shell.PreviewText);

        // The trial registers no customer, refuses one-to-one compatibility and answers group
        // compatibility with a trial notice.
        shell.CreateCustomerCommand.Execute(null);
        Assert.Empty(shell.Customers);
        Assert.False(shell.ComputeOneToOneCompatibility());
        shell.ComputeGroupCompatibilityCommand.Execute(null);
        Assert.StartsWith("体験版", shell.GroupSummary);
        // Diagnostics ran once, so the next start opens on the trial's start screen.
        Assert.Equal(AppScreen.Intake, _f.NewShell().SelectedScreen);
    }

    [Fact]
    public void TrialOpensNoScreenOutsideItsMenuButActivation()
    {
        var shell = _f.NewShell();
        // Choosing a screen outside the trial menu leaves the selection on Intake; Activation is
        // the one exception.
        shell.SelectedScreen = AppScreen.ThemeWealth;
        Assert.Equal(AppScreen.Intake, shell.SelectedScreen);
        shell.SelectedScreen = AppScreen.Activation;
        Assert.Equal(AppScreen.Activation, shell.SelectedScreen);
    }

    [Fact]
    public void LicenceStateChangesRebuildTheMenuAndAForgedTokenIsRefused()
    {
        var shell = _f.NewShell();
        shell.IsActivated = true;
        // Activation rebuilds the menu to 29 items, and deactivation shrinks it back to the
        // trial's 4.
        Assert.Equal(29, shell.NavItems.Count);
        Assert.False(shell.IsTrial);
        Assert.DoesNotContain("体験版", shell.WindowTitle);
        shell.IsActivated = false;
        Assert.Equal(4, shell.NavItems.Count);

        shell.CreateActivationRequestCommand.Execute(null);
        Assert.NotEmpty(shell.ActivationRequestCode);
        // A token that does not verify against the product key leaves the shell unactivated and
        // sets a status message starting "認証できませんでした"; reloading the licence keeps it in trial.
        shell.ActivationTokenText = "forged-token";
        shell.ActivateCommand.Execute(null);
        Assert.False(shell.IsActivated);
        Assert.StartsWith("認証できませんでした", shell.StatusMessage);
        shell.RefreshLicense();
        Assert.True(shell.IsTrial);
        Assert.Equal(4, shell.NavItems.Count);
    }

    [Fact]
    public void CalculationFillsChartDetailsDashaAndFortune()
    {
        var shell = _f.NewShell(activated: true);
        ShellFixture.CalculateSample(shell);
        var r = shell.LastReading!;
        var sun = r.Positions.Single(p => p.Graha == Graha.Sun);
        var moon = r.Positions.Single(p => p.Graha == Graha.Moon);
        // The program's own self-test values for this birth.
        Assert.Equal((Rashi.Kanya, Rashi.Mithuna, 5, Rashi.Mesha, 2), (r.Chart.AscendantRashi, sun.Rashi, sun.Nakshatra.Number, moon.Rashi, moon.Nakshatra.Number));
        // The tolerance is 0.1 degrees; 154.70° lies between 150° and 180°, which is Kanya, the
        // ascendant sign asserted above.
        Assert.Equal(154.703889, r.Chart.AscendantSiderealLongitude, 0.1);
        Assert.Equal(AppScreen.Chart, shell.SelectedScreen);
        Assert.Contains("<svg", shell.ChartSvg);
        Assert.Equal(9, shell.PlanetPositions.Count);

        // The varga matrix row for the Sun must show the same Japanese sign names as the reading's
        // D7, D9 and D10 positions.
        string SignOf(VargaChart chart) => JyotishGlossary.JapaneseName(r.VargaPositions[chart].First(p => p.Graha == Graha.Sun).Rashi);
        var sunRow = shell.VargaMatrixRows.First(row => row.GrahaCode == JyotishGlossary.ShortCode(Graha.Sun));
        Assert.Equal((SignOf(VargaChart.D7), SignOf(VargaChart.D9), SignOf(VargaChart.D10)), (sunRow.D7, sunRow.D9, sunRow.D10));
        // The label text before "(" lists the varga charts in that exact order.
        Assert.Equal(new[] { "D2", "D3", "D7", "D10", "D12" }, shell.VargaCharts.Select(c => c.Label.Split('(')[0]));
        Assert.NotEmpty(shell.DashaRows);
        Assert.Contains("マハーダシャー", shell.CurrentDashaSummaryText);

        shell.ComputeAnnualFortuneCommand.Execute(null);
        shell.ComputeMonthlyFortuneCommand.Execute(null);
        shell.ComputeDailyFortuneCommand.Execute(null);
        Assert.All(new[] { shell.AnnualFortuneText, shell.MonthlyFortuneText, shell.DailyFortuneText }, t => Assert.DoesNotContain("エラー", t));
        Assert.Contains("<svg", shell.GocharaSvg);
        Assert.NotEmpty(shell.PanchangaSummaryText);

        shell.ExecuteCalculateCommand.Execute(null);
        // Recalculating from the unchanged intake fields must give exactly the same ascendant
        // longitude.
        Assert.Equal(r.Chart.AscendantSiderealLongitude, shell.LastReading!.Chart.AscendantSiderealLongitude);
    }

    [Fact]
    public void CustomersAreCreatedFoundReproducedAndDeleted()
    {
        var shell = _f.NewShell(activated: true);
        AddCustomer(shell, "山田 太郎", "1980", "北海道", 1);
        var created = Assert.Single(shell.Customers);
        Assert.Same(created, shell.SelectedCustomer);
        // Whatever the id format is, it must not contain "C-".
        Assert.DoesNotContain("C-", created.CustomerId);
        shell.ExecuteCalculateCommand.Execute(null);
        // Calculating with a customer selected records one reading session in its history.
        Assert.Single(shell.ReadingHistory);
        // A day the month does not have passes the number check but registers no one.
        (shell.IntakeMonthText, shell.IntakeDayText) = ("2", "30");
        shell.CreateCustomerCommand.Execute(null);
        Assert.Single(shell.Customers);
        Assert.Equal("出生日の入力が正しくありません。", shell.StatusMessage);

        // A new start loads the stored customer, selects it and copies its birth data in.
        var again = _f.NewShell(activated: true);
        Assert.Equal("山田 太郎", Assert.Single(again.Customers).DisplayName);
        // Selecting the stored customer copies its place and time back into the intake fields.
        Assert.Equal(("北海道", BirthPlaceGazetteer.CitiesIn("北海道")[1], "6", "45"), (again.IntakePrefecture, again.IntakeCity, again.IntakeHourText, again.IntakeMinuteText));
        // A customer without a birth time is read at 12:00.
        var noTime = new CustomerListItem("NO-TIME", "時刻 不明", "", new DateOnly(1980, 7, 8), null, "男", "沖縄県 " + BirthPlaceGazetteer.CitiesIn("沖縄県")[0], "未実行");
        again.Customers.Add(noTime);
        again.SelectedCustomer = noTime;
        // The time falls back to 12:00, and the prefecture is taken from the place text "沖縄県
        // <city>".
        Assert.Equal(("沖縄県", "12", "0"), (again.IntakePrefecture, again.IntakeHourText, again.IntakeMinuteText));
        again.Customers.Remove(noTime);
        again.SelectedCustomer = again.Customers[0];
        // The intake is changed before reproducing, so the assertion shows that reproduction
        // restores the stored 1980 birth and 北海道 and not the edited fields.
        again.IntakeYearText = "2001";
        again.IntakePrefecture = "沖縄県";
        again.ReproduceReadingSessionCommand.Execute(again.ReadingHistory[0]);
        Assert.Equal((1980, "北海道"), (again.LastReading!.Chart.BirthData.Year, again.IntakePrefecture));
        Assert.Equal("過去の鑑定を再現しました。", again.StatusMessage);

        // With the confirmation answered no, the customer stays; answered yes, it is deleted. With
        // nothing left to select, the command is disabled, and a fresh shell finds the database
        // empty.
        _f.ConfirmAnswer = false;
        again.DeleteSelectedCustomerCommand.Execute(null);
        Assert.Single(again.Customers);
        _f.ConfirmAnswer = true;
        again.DeleteSelectedCustomerCommand.Execute(null);
        Assert.Empty(again.Customers);
        Assert.False(again.DeleteSelectedCustomerCommand.CanExecute(null));
        Assert.Empty(_f.NewShell().Customers);
    }

    [Fact]
    public void CompatibilityOneToOneAndGroup()
    {
        var shell = _f.NewShell(activated: true);
        AddCustomer(shell, "相手 一郎", "1982", "大阪府", 0);
        AddCustomer(shell, "相手 二郎", "1975", "福岡県", 0, "21", "10");
        AddCustomer(shell, "相手 三郎", "1990", "沖縄県", 0);
        ShellFixture.CalculateSample(shell);
        // The last customer added, 相手 三郎, becomes partner B.
        shell.SelectedCompatibilityCustomerB = shell.Customers[^1];
        Assert.True(shell.ComputeOneToOneCompatibility());
        Assert.Equal(8, shell.KutaRows.Count);
        // The eight kuta points must add up to the total to 3 decimal places.
        Assert.Equal(shell.LastCompatibility!.Result.TotalPoints, shell.KutaRows.Sum(k => k.Points), 3);
        Assert.NotEmpty(shell.CompatibilityReadingText);
        // A one-to-one result also fills the compatibility row of the life map.
        Assert.NotNull(shell.ThemeLifeMap.CompatibilityRow);

        foreach (var member in shell.GroupMembers) member.IsSelected = true;
        shell.ComputeGroupCompatibilityCommand.Execute(null);
        // Three selected members give 3 × 2 / 2 = 3 pairs.
        Assert.Equal(3, shell.GroupPairs.Count);
        Assert.StartsWith("3 名・3 組", shell.GroupSummary);
        // Deselecting two leaves one member, below the minimum of two, so no pairs are computed
        // and only the message is shown.
        shell.GroupMembers[0].IsSelected = shell.GroupMembers[1].IsSelected = false;
        shell.ComputeGroupCompatibilityCommand.Execute(null);
        Assert.Equal("メンバーを2名以上選んでください。", shell.GroupSummary);
    }

    [Theory]
    [InlineData("2099/05/01 10:00", 1)]
    [InlineData("not a date", 0)]
    public void AppointmentsAreStoredAndCountedInRevenue(string date, int expected)
    {
        var shell = _f.NewShell(activated: true);
        (shell.NewAppointmentName, shell.NewAppointmentDate, shell.NewAppointmentFee) = ("予約 花子", date, "8000");
        shell.AddAppointmentCommand.Execute(null);
        Assert.Equal(expected, shell.Appointments.Count);
        // A fresh shell reads the appointment count back from the database.
        Assert.Equal(expected, _f.NewShell().Appointments.Count);
        Assert.Contains($"今後の予約 {expected} 件", shell.RevenueSummaryText);
    }

    [Fact]
    public void DictionaryLookupsMasterIntegrityAndGlossary()
    {
        var shell = _f.NewShell();
        // The unfiltered list has 108 rows; a search narrows it to at least 1 and fewer than all.
        Assert.Equal(108, shell.Dictionary.FilteredNakshatras.Count);
        shell.Dictionary.NakshatraSearchText = "アシュヴィニー";
        Assert.InRange(shell.Dictionary.FilteredNakshatras.Count, 1, 107);
        Assert.NotEmpty(shell.Dictionary.FilteredYogas);
        shell.NakshatraLookupDegreeText = "14";
        shell.RunNakshatraLookupCommand.Execute(null);
        // Nakshatras are 13°20' wide, so 14° falls in the second span (13°20' to 26°40').
        Assert.StartsWith("第2宿", shell.NakshatraLookupResult);
        shell.NakshatraLookupDegreeText = "x";
        shell.RunNakshatraLookupCommand.Execute(null);
        // Text that is not a number gives a message starting "数値" and no lookup.
        Assert.StartsWith("数値", shell.NakshatraLookupResult);
        Assert.StartsWith("master整合性: 正常", shell.MasterIntegritySummary);
        Assert.NotEmpty(shell.GlossaryRows);
        Assert.NotEmpty(shell.MasterRows);
    }

    [Fact]
    public void UserRulesetIsSavedSelectedAndCompared()
    {
        var shell = _f.NewShell(activated: true);
        shell.UserDefinedAyanamsaLabel = JyotishGlossary.JapaneseName(AyanamsaType.Raman);
        shell.UserDefinedChartStyleLabel = JyotishGlossary.JapaneseName(ChartStyle.SouthIndian);
        shell.UserDefinedDashaDepthLabel = "MD/AD/PD";
        // Saving the user-defined ruleset also selects it; the first comparison row shows Raman as
        // its ayanamsa.
        shell.SaveUserDefinedRulesetCommand.Execute(null);
        Assert.Equal("USER_DEFINED", shell.SelectedRulesetId);
        Assert.Equal(JyotishGlossary.JapaneseName(AyanamsaType.Raman), shell.RulesetComparisonRows[0].Current);
        Assert.Contains("MD/AD/PD", shell.CurrentRulesetLabel);
        ShellFixture.CalculateSample(shell);
        // The next calculation uses the saved ayanamsa and chart style.
        Assert.Equal((AyanamsaType.Raman, ChartStyle.SouthIndian), (shell.LastReading!.Chart.Settings.Ayanamsa, shell.LastReading.Chart.Settings.ChartStyle));
        // A fresh shell reads the ruleset back from user-ruleset.json and lists it among the
        // options.
        Assert.Contains(_f.NewShell().RulesetOptions, o => o.RulesetId == "USER_DEFINED");
    }

    [Fact]
    public async Task PdfPreviewExportAndThemePdfs()
    {
        var shell = _f.NewShell(activated: true);
        await shell.RefreshPreviewCommand.ExecuteAsync(null);
        // Before any calculation, the preview only sets a status message.
        Assert.Equal("プレビューは命式計算後に表示できます。", shell.PreviewStatus);
        ShellFixture.CalculateSample(shell);
        shell.SelectedDesignThemeId = "indo-shu";
        await shell.RefreshPreviewCommand.ExecuteAsync("standard");
        Assert.NotEmpty(shell.PreviewPages);
        // The status names the selected design theme; "indo-shu" shows as 朱金.
        Assert.Contains("朱金", shell.PreviewStatus);

        // With the folder fixed and no prompt, each export's status message ends with the written
        // file's path on its last line.
        shell.AskPdfLocationEachTime = false;
        shell.PdfSaveFolder = _f.P("pdf");
        foreach (var kind in new[] { "standard", "dasha", "lifetime" })
        {
            await shell.ExportPdfReportCommand.ExecuteAsync(kind);
            Assert.True(File.Exists(shell.PdfStatusMessage.Split('\n')[^1]), shell.PdfStatusMessage);
        }

        shell.AskPdfLocationEachTime = true;
        _f.PickedFolder = null;
        // Asking each time with a null picked folder cancels the export.
        await shell.ExportPdfReportCommand.ExecuteAsync(null);
        Assert.StartsWith("PDF作成をキャンセル", shell.PdfStatusMessage);

        _f.PickedFolder = _f.P("theme");
        // Theme PDFs take their folder from the picker, and their status also ends with the file
        // path.
        shell.ThemeLifeMap.ExportPdfCommand.Execute(null);
        Assert.True(File.Exists(shell.ThemeLifeMap.PdfStatusMessage.Split('\n')[^1]), shell.ThemeLifeMap.PdfStatusMessage);
        foreach (var theme in new[] { shell.ThemeWealth, shell.ThemeHealth, shell.ThemeRelationship, shell.ThemeCareer, shell.ThemeMoving })
        {
            theme.ExportPdfCommand.Execute(null);
            Assert.True(File.Exists(theme.PdfStatusMessage.Split('\n')[^1]), theme.PdfStatusMessage);
        }
    }

    [Fact]
    public async Task PolishChatSocialPostAndBackupWorkWithoutTheLocalAi()
    {
        var shell = _f.NewShell(activated: true);
        // With nothing calculated, polishing refuses. After the sample, the offline polisher
        // returns text ending with its fixed closing sentence.
        await shell.PolishReadingTextCommand.ExecuteAsync(null);
        Assert.Equal("仕上げ対象の鑑定文がありません。", shell.StatusMessage);
        ShellFixture.CalculateSample(shell);
        await shell.PolishReadingTextCommand.ExecuteAsync(null);
        Assert.EndsWith("本鑑定は傾向整理としてお読みください。", shell.ReadingEditorText);

        shell.ChatInput = "アンタルダシャーって何？";
        await shell.SendChatCommand.ExecuteAsync(null);
        // The user's question is kept as the second-to-last message and the offline fallback
        // answer as the last.
        Assert.Equal(("アンタルダシャーって何？", true), (shell.ChatMessages[^2].Text, shell.ChatMessages[^2].IsUser));
        Assert.StartsWith("このPCでは軽量AIが利用できない", shell.ChatMessages[^1].Text);
        await shell.GenerateSocialPostCommand.ExecuteAsync(null);
        Assert.False(string.IsNullOrWhiteSpace(shell.SocialPostDraftText));
        // The social post draft must leave out the customer's name, sample or otherwise.
        Assert.DoesNotContain("花子", shell.SocialPostDraftText);
        Assert.DoesNotContain("サンプル", shell.SocialPostDraftText);

        // The backup folder is created first and handed over through the picker; the status ends
        // with the backup file path.
        _f.PickedFolder = Directory.CreateDirectory(_f.P("backup")).FullName;
        await shell.CreateBackupCommand.ExecuteAsync(null);
        Assert.True(File.Exists(shell.BackupStatus.Split('\n')[^1]), shell.BackupStatus);

        // Once deactivated, chat answers with the licence notice instead of the AI fallback.
        shell.IsActivated = false;
        shell.ChatInput = "質問";
        await shell.SendChatCommand.ExecuteAsync(null);
        Assert.Contains("ライセンス認証後", shell.ChatMessages[^1].Text);
    }

    [Fact]
    public void ReportStudioLayoutIsSavedAndReloaded()
    {
        var studio = _f.NewShell(activated: true).ReportStudio;
        var first = studio.StandardChapters[0];
        // After MoveDown the first chapter is at index 1. The test expects MoveUp on the new top
        // chapter to leave the order unchanged, so the first chapter stays second.
        studio.MoveDownCommand.Execute(first);
        studio.MoveUpCommand.Execute(studio.StandardChapters[0]);
        studio.LifetimeChapters[^1].Enabled = false;
        (studio.CustomChapterTitle, studio.CustomChapterBody) = (" ご挨拶 ", "本日はありがとうございました。");
        studio.SaveCommand.Execute(null);

        // Reloads from the file through a new view model, independent of the shell.
        var reloaded = new ReportStudioViewModel(new JsonReportLayoutStore(_f.P("report-layout.json")));
        Assert.Equal(studio.StandardChapters.Select(c => c.Key), reloaded.StandardChapters.Select(c => c.Key));
        Assert.Equal(first.Key, reloaded.StandardChapters[1].Key);
        Assert.False(reloaded.LifetimeChapters[^1].Enabled);
        // The custom title is saved trimmed, without the spaces around " ご挨拶 ".
        Assert.Equal("ご挨拶", reloaded.CustomChapterTitle);
        // Reset brings back the catalog's default chapter order.
        reloaded.ResetToDefaultCommand.Execute(null);
        Assert.Equal(ReportLayoutCatalog.StandardChapters.Select(c => c.Key), reloaded.StandardChapters.Select(c => c.Key));
    }

    [Fact]
    public void PremiumScreensFollowTheCalculatedChart()
    {
        var shell = _f.NewShell(activated: true);
        AddCustomer(shell, "鑑定 花子", "1985", "東京都", 0);
        shell.ExecuteCalculateCommand.Execute(null);
        // Calculating for a selected customer gives the library a chart and at least one related
        // entry.
        Assert.True(shell.Library.HasChart && shell.Library.RelatedCount > 0);

        var cockpit = shell.Cockpit;
        cockpit.StartTimerCommand.Execute(null);
        Assert.True(cockpit.IsTimerRunning);
        cockpit.StopTimerCommand.Execute(null);
        cockpit.NoteText = "緊張気味";
        cockpit.SaveNoteToHistoryCommand.Execute(null);
        // Saving the note adds exactly one history entry with its text; deleting the selected note
        // empties the history.
        var note = Assert.Single(cockpit.NoteHistory);
        Assert.Equal("緊張気味", note.Text);
        cockpit.SelectedNote = note;
        cockpit.DeleteSelectedNoteCommand.Execute(null);
        Assert.Empty(cockpit.NoteHistory);

        shell.MailPack.GenerateDraftCommand.Execute(null);
        Assert.False(string.IsNullOrWhiteSpace(shell.MailPack.DraftText));

        // For each theme option, choosing it sets the headline to the option's label and fills the
        // lines.
        foreach (var option in shell.Presentation.ThemeOptions)
        {
            shell.Presentation.SelectedTheme = option.Theme;
            Assert.Equal(option.Label, shell.Presentation.Headline);
            Assert.NotEmpty(shell.Presentation.Lines);
        }
        shell.SelectedScreen = AppScreen.PresentationMode;
        // Leaving presentation mode goes to the live cockpit screen.
        shell.ExitPresentationModeCommand.Execute(null);
        Assert.Equal(AppScreen.LiveCockpit, shell.SelectedScreen);

        var map = shell.ThemeLifeMap;
        // The life map has six theme rows. An Overall cell cannot open a detail screen, while a
        // Health cell opens ThemeHealth.
        Assert.Equal(6, map.Rows.Count);
        map.SelectCellCommand.Execute(map.Rows.First(r => r.Theme == ThemeKind.Overall).Cells[0]);
        Assert.False(map.CanOpenSelectedThemeDetail);
        var cell = map.Rows.First(r => r.Theme == ThemeKind.Health).Cells[1];
        map.SelectCellCommand.Execute(cell);
        map.OpenSelectedThemeDetailCommand.Execute(null);
        Assert.Equal(AppScreen.ThemeHealth, shell.SelectedScreen);
        // Only the Health theme, not Career, shows the extra disclaimer, and every theme screen
        // has bars once a chart exists.
        Assert.True(shell.ThemeHealth.HasExtraDisclaimer);
        Assert.False(shell.ThemeCareer.HasExtraDisclaimer);
        Assert.All(new[] { shell.ThemeWealth, shell.ThemeHealth, shell.ThemeRelationship, shell.ThemeCareer, shell.ThemeMoving }, vm => Assert.NotEmpty(vm.Bars));
    }
}
