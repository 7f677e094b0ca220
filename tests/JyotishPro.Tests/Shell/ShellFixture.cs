/*
 * Builds the main-window ShellViewModel from the real services the way App.ConfigureServices joins
 * them, with every file (database, licence token, stores) in a temporary folder. The two WPF
 * services (confirmation dialog, folder picker) are replaced by answers the test sets; the local AI
 * points at a loopback port with no model, so it takes its offline fallback.
 */
using FortuneKit.Application.Customers;
using FortuneKit.Application.Operations;
using FortuneKit.Application.Practice;
using FortuneKit.Application.Startup;
using FortuneKit.Data.Customers;
using FortuneKit.Data.Practice;
using FortuneKit.Data.Sqlite;
using FortuneKit.Diagnostics;
using FortuneKit.Licensing;
using FortuneKit.LocalAi;
using FortuneKit.Presentation.Services;
using FortuneKit.Security;
using JyotishPro.Application.Operations;
using JyotishPro.Core.Services;
using JyotishPro.Presentation.ViewModels;
using JyotishPro.Rulesets;

namespace JyotishPro.Tests;

/// <summary>
/// Builds ShellViewModels for the tests and plays both of the shell's interactive services itself:
/// `this` is passed as the confirmation dialog and as the save location picker, so setting
/// ConfirmAnswer or PickedFolder decides every later prompt. Each NewShell call creates fresh
/// stores and repositories over the same files in Dir. A second shell therefore sees whatever an
/// earlier one saved, and tests use this to check persistence and restarts. Only the LLM host is
/// shared across shells. Dispose stops it, clears SQLite pools and then deletes the folder, in that
/// order.
/// </summary>
public sealed class ShellFixture : IDisposable, IConfirmationDialog, ISaveLocationPicker
{
    /// <summary>
    /// The one host backs the chat, social post and polish services of every shell built by this
    /// fixture.
    /// </summary>
    private readonly LlamaServerHost _host;

    public ShellFixture()
    {
        Dir = Directory.CreateTempSubdirectory("shell-").FullName;
        // The model path names a file that is never created, on fixed port 18999, so every AI call
        // falls back to its offline answer.
        _host = new LlamaServerHost(new LocalAiOptions { ModelPath = P("no-model.gguf"), Port = 18999 });
    }

    public string Dir { get; }
    /// <summary>
    /// Defaults to true, so confirmations go ahead unless a test sets false.
    /// </summary>
    public bool ConfirmAnswer { get; set; } = true;
    /// <summary>
    /// Null stands for a cancelled folder picker; ShellTests relies on it to reach the
    /// "PDF作成をキャンセル" message.
    /// </summary>
    public string? PickedFolder { get; set; }
    public IJyotishMasterProvider Master => TextReadings.Master;
    public IJyotishEngine Engine => TextReadings.Engine;
    public string P(string name) => Path.Combine(Dir, name);

    public bool Confirm(string title, string message) => ConfirmAnswer;
    public string? PickFolder(string title, string initialFolder) => PickedFolder;

    /// <summary>同じ一時フォルダ上に（DB・設定を共有する）新しいシェルを作る。</summary>
    public ShellViewModel NewShell(bool activated = false)
    {
        // Uses the product public key from LicensingTests and a token file in Dir; a fresh Dir has
        // no token, so a new shell starts in trial.
        var licenseManager = new LicenseManager(new LicenseService(), LicensingTests.ProductPublicKeyPem, P("license.token"), null);
        var appState = new JsonAppStateStore(P("app-state.json"));
        var connections = new SqliteConnectionFactory(new SqliteDataOptions(P("data.db")));
        var customers = new SqliteCustomerRepository(connections);
        var practice = new SqlitePracticeRepository(connections);
        var profileStore = new JsonPractitionerProfileStore(P("profile.json"), JyotishBranding.DefaultProfile);
        var userRulesets = new JsonUserRulesetStore(P("user-ruleset.json"));
        var layoutStore = new JsonReportLayoutStore(P("report-layout.json"));
        // The same layout store goes to the exporter and to the shell, so layout changes saved in
        // the report studio reach the PDFs.
        var pdf = new JyotishPro.Pdf.JyotishPdfReportExporter(layoutStore);
        // Arguments are matched by position to ShellViewModel's constructor, so their order
        // matters. The PDF exporter appears twice, wrapped in the export use case and on its own
        // for previews.
        var shell = new ShellViewModel(
            new RunFirstDiagnosticsUseCase(new DiagnosticsService(new SystemEnvironmentProbe("JyotishPro"))),
            new GetStartupRouteUseCase(appState, licenseManager),
            appState,
            new CreateManualActivationRequestUseCase(new LicenseService()),
            new GetLicenseStatusUseCase(licenseManager),
            new ActivateLicenseUseCase(licenseManager),
            this,
            new AskAiAssistantUseCase(new LocalAiChatService(_host, "このPCでは軽量AIが利用できないため、AIによる回答はできません。")),
            new CreateBackupUseCase(new EncryptedBackupService(P("data.db"), new EncryptedBackupFormat("JyotishPro", ".jpbak"))),
            profileStore,
            new GenerateSocialPostUseCase(new LlamaServerSocialPostGenerator(_host, new OfflineSocialPostComposer())),
            Engine,
            Master,
            new DefaultRulesetCatalog(userRulesets),
            userRulesets,
            new JyotishPro.Text.JyotishReadingTextGenerator(Master),
            new JyotishPro.Text.JyotishFortuneTextGenerator(Master),
            new JyotishPro.Text.CompatibilityReadingTextGenerator(),
            new ExportPdfReportUseCase(pdf),
            pdf,
            new DeleteCustomerUseCase(customers),
            this,
            new PolishReadingTextUseCase(new LlamaServerTextPolisher(_host, "整える", new OfflineTextPolisher("本鑑定は傾向整理としてお読みください。"))),
            new InitializeCustomerStoreUseCase(customers),
            new SearchCustomersUseCase(customers),
            new CreateCustomerUseCase(customers),
            new GetCustomerUseCase(customers),
            new CreateReadingSessionUseCase(customers),
            new ListReadingSessionsUseCase(customers),
            new InitializePracticeStoreUseCase(practice),
            new CreateAppointmentUseCase(practice),
            new ListAppointmentsUseCase(practice),
            new GetRevenueSummaryUseCase(practice),
            new GetMonthlyRevenueUseCase(practice),
            layoutStore,
            new JsonCockpitNoteStore(P("cockpit-notes.json")),
            new JsonMailTemplateStore(P("mail-templates.json")),
            new JyotishPro.Pdf.MailReadingPdfExporter(),
            new JyotishPro.Pdf.LifeMapPdfExporter(Engine, Master),
            new JyotishPro.Pdf.ThemeDetailPdfExporter(Engine, Master));
        // Set after construction, it overrides whatever the licence manager found; activated: true
        // gives the full menu.
        shell.IsActivated = activated;
        return shell;
    }

    /// <summary>サンプル 花子（1985-06-15 12:00 東京都の先頭の市区町村）を入力して計算する。</summary>
    public static void CalculateSample(ShellViewModel shell, string year = "1985", string month = "6")
    {
        shell.IntakeDisplayName = "サンプル 花子";
        (shell.IntakeYearText, shell.IntakeMonthText, shell.IntakeDayText, shell.IntakeHourText, shell.IntakeMinuteText) = (year, month, "15", "12", "0");
        shell.IntakePrefecture = "東京都";
        // Takes the first city in the Tokyo list, so the sample's place follows the gazetteer's
        // order.
        shell.IntakeCity = JyotishPro.Core.Domain.BirthPlaceGazetteer.CitiesIn("東京都")[0];
        // Runs the calculation as the Calculate button would, with the fields set just above.
        shell.ExecuteCalculateCommand.Execute(null);
    }

    public void Dispose()
    {
        _host.Dispose();
        // Open pooled SQLite connections keep data.db in use, so pools are cleared before the
        // recursive delete, which could otherwise fail on a locked file.
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        Directory.Delete(Dir, true);
    }
}
