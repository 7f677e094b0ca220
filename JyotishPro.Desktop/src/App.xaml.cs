/*
 * App is the WPF entry point for both the desktop window and a command-line mode. OnStartup builds
 * one dependency-injection container and then tests the arguments against a fixed chain of
 * options. The first option present runs its handler, sets the exit code through Shutdown and
 * returns, so no window is created. Most CLI handlers drive the singleton ShellViewModel the way
 * the UI does: they fill intake fields, execute commands, read LastReading, call an exporter and
 * write a JSON result file beside the output. The self-test probes at the end change shell state
 * and put it back in finally blocks.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using FortuneKit.Application.Customers;
using FortuneKit.Application.Operations;
using FortuneKit.Application.Practice;
using FortuneKit.Application.Startup;
using FortuneKit.Diagnostics;
using FortuneKit.Licensing;
using FortuneKit.LocalAi;
using FortuneKit.Presentation.Services;
using FortuneKit.Security;
using FortuneKit.Wpf;
using JyotishPro.Application.Operations;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Ephemeris;
using JyotishPro.Core.Services;
using JyotishPro.Presentation.Models;
using JyotishPro.Presentation.Navigation;
using JyotishPro.Presentation.ViewModels;
using JyotishPro.Rulesets;
using Microsoft.Extensions.DependencyInjection;

namespace JyotishPro.Desktop;

public partial class App : System.Windows.Application
{
    /// <summary>
    /// Null until OnStartup builds it. OnExit disposes it, and disposing a
    /// Microsoft.Extensions.DependencyInjection provider also disposes the IDisposable services it
    /// created.
    /// </summary>
    private ServiceProvider? _serviceProvider;
    /// <summary>
    /// Upper bound for --years in the life-map CLI exports. ExportLifeMapPdf and
    /// ExportThemeDetailPdf reject values outside 1..20 rather than clamping them, so --years 25
    /// prints an error and gives exit code 1.
    /// </summary>
    private const int MaxThemeLifeMapCliYears = 20;

    /// <summary>
    /// Runs once per process in this order: calendar and skin, then the container, then the CLI
    /// option chain, then the GUI. Every CLI branch returns after Shutdown, so only the first
    /// matching option in the chain is handled when several are passed. For example, "--self-test
    /// a.json --export-text out" runs only the self-test.
    /// </summary>
    protected override void OnStartup(StartupEventArgs e)
    {
        // 日付の解釈がカレンダー設定に左右されないよう、グレゴリオ暦へ強制
        FortuneKit.Application.Startup.AppCulture.EnsureGregorianCalendar();
        // Comes after the calendar switch, so anything raised from base.OnStartup already sees the
        // Gregorian calendar.
        base.OnStartup(e);

        // FortuneKitスキン。主色はティールグリーン #0E6E5C
        FortuneSkin.Apply(this);
        // The accent color is pushed into Wpf.Ui only when FortuneSkin.Apply reports that the skin
        // took effect. Otherwise the library's default accent stays.
        if (FortuneSkin.IsActive)
        {
            Wpf.Ui.Appearance.ApplicationAccentColorManager.Apply(
                System.Windows.Media.Color.FromRgb(0x0E, 0x6E, 0x5C),
                Wpf.Ui.Appearance.ApplicationTheme.Light,
                false,
                false);
        }

        // プレミアム版以外ではプレミアム鑑定文ライブラリを無効にする。
        JyotishPro.Text.Library.PremiumReadingLibrary.Enabled = JyotishPro.Presentation.Navigation.AppEdition.IsPremium;

        // サービス構成は起動経路（GUI/CLI共通）に置く。
        var services = new ServiceCollection();
        // The container is built before any option is inspected because the license, self-test and
        // export branches all resolve services from it. The GUI path later uses the same provider.
        ConfigureServices(services);
        // Singletons are created lazily, on first resolution, so building the provider here does
        // not yet construct the engine, the stores or the window.
        _serviceProvider = services.BuildServiceProvider();

        // --license-keygen needs a value. TryGetArgValue returns null when the option is the last
        // argument, so a bare "--license-keygen" falls through to the remaining options.
        var licenseKeygenPath = TryGetArgValue(e.Args, "--license-keygen");
        if (licenseKeygenPath is not null)
        {
            LicenseCli.GenerateKeys(licenseKeygenPath);
            Shutdown();
            return;
        }

        // Presence is tested with Contains, which matches a whole argument exactly and
        // case-sensitively, unlike TryGetArgValue. Neither "--license-issue=x" nor
        // "--LICENSE-ISSUE" enters this branch. The sub-options are passed as null when absent,
        // except --reason, which defaults to "purchase".
        if (e.Args.Contains("--license-issue"))
        {
            LicenseCli.IssueToken(
                TryGetArgValue(e.Args, "--key"),
                TryGetArgValue(e.Args, "--request"),
                TryGetArgValue(e.Args, "--reason") ?? "purchase",
                TryGetArgValue(e.Args, "--out"));
            Shutdown();
            return;
        }

        if (e.Args.Contains("--license-batch"))
        {
            var countRaw = TryGetArgValue(e.Args, "--count");
            // A missing or non-numeric --count falls back to 100. A parsed number is passed on
            // unchanged. The prefix defaults to "JYO".
            var count = int.TryParse(countRaw, out var parsedCount) ? parsedCount : 100;
            LicenseCli.GenerateBatch(
                TryGetArgValue(e.Args, "--key"),
                count,
                TryGetArgValue(e.Args, "--out"),
                TryGetArgValue(e.Args, "--prefix") ?? "JYO");
            Shutdown();
            return;
        }

        var licenseRequestPath = TryGetArgValue(e.Args, "--license-request");
        if (licenseRequestPath is not null)
        {
            // The identity string joins the machine name and the user name with "|": machine "WS1"
            // and user "u1" give "WS1|u1". Only the resulting RequestCode is written to the path,
            // as plain text that replaces any existing file.
            var manualRequest = _serviceProvider.GetRequiredService<CreateManualActivationRequestUseCase>()
                .Execute("PRO-LICENSE", Environment.MachineName + "|" + Environment.UserName);
            File.WriteAllText(licenseRequestPath, manualRequest.RequestCode);
            Shutdown();
            return;
        }

        var licenseActivatePath = TryGetArgValue(e.Args, "--license-activate");
        if (licenseActivatePath is not null)
        {
            // The option's value is trimmed and handed to ActivateLicenseUseCase. The status line
            // is always printed, and the exit code is 0 only when the returned status reports
            // IsActivated, so scripts can test activation from the exit code alone.
            var licenseStatus = _serviceProvider.GetRequiredService<ActivateLicenseUseCase>()
                .Execute(licenseActivatePath.Trim());
            Console.WriteLine($"IsActivated={licenseStatus.IsActivated} / Edition={licenseStatus.Edition} / Detail={licenseStatus.Detail}");
            // With --out, the whole status object is also written as indented JSON. Without it,
            // the console line is the only output.
            if (TryGetArgValue(e.Args, "--out") is { } licenseOutPath)
            {
                File.WriteAllText(licenseOutPath,
                    System.Text.Json.JsonSerializer.Serialize(licenseStatus,
                        new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
            }

            Shutdown(licenseStatus.IsActivated ? 0 : 1);
            return;
        }

        // 端末内LLMモデルの事前取得（CLI）。
        if (e.Args.Contains("--download-model")
            || TryGetArgValue(e.Args, "--download-model") is not null)
        {
            // The branch is entered for a bare "--download-model" and for "--download-model=path".
            // The second test is needed because Contains does not match the "=" form. The optional
            // value names a file for the result line; an option that follows is not taken as the
            // file name.
            var outFile = TryGetOptionalArgValue(e.Args, "--download-model");
            // The downloader is built directly from the platform's LocalAi options, not taken from
            // the container.
            var options = JyotishAppPlatform.LocalAi;
            var downloader = new LocalModelDownloader(options);
            var sw = System.Diagnostics.Stopwatch.StartNew();
            bool ok;
            string message;
            try
            {
                // DownloadAsync runs on the thread pool and is waited for synchronously, so its
                // continuations do not need the UI thread that is blocked here. The stopwatch
                // started above covers the whole download.
                ok = Task.Run(() => downloader.DownloadAsync()).GetAwaiter().GetResult();
                message = $"{(ok ? "OK" : "FAIL")} present={downloader.IsModelPresent()} target={downloader.TargetPath} elapsed={sw.Elapsed}";
            }
            catch (Exception ex)
            {
                // Any exception becomes a FAIL line that carries the exception type name and
                // message. The branch therefore always reaches the console output and the exit
                // code instead of ending startup with an unhandled exception.
                ok = false;
                message = $"FAIL {ex.GetType().Name}: {ex.Message}";
            }

            Console.WriteLine(message);
            // The line goes to the console in every case. The file copy, followed by a newline, is
            // written only for a non-blank path and replaces an existing file.
            if (!string.IsNullOrWhiteSpace(outFile))
            {
                File.WriteAllText(outFile, message + Environment.NewLine);
            }

            Shutdown(ok ? 0 : 1);
            return;
        }

        // The self-test always exits with 0. PASS or FAIL appears only in the "Result" field of
        // the JSON it writes, so callers must read that file.
        if (TryGetArgValue(e.Args, "--self-test") is { } selfTestPath)
        {
            RunSelfTest(_serviceProvider, selfTestPath);
            Shutdown(0);
            return;
        }

        // TryGetOptionalArgValue gives null for a bare "--chat-test" and for one followed by
        // another option, which is why Contains is checked as well. In both of those cases the
        // report goes to jyotish-chat-test.json in the temp folder, and --q replaces the built-in
        // default question.
        var chatTestPath = TryGetOptionalArgValue(e.Args, "--chat-test");
        if (chatTestPath is not null
            || e.Args.Contains("--chat-test"))
        {
            RunChatTest(
                _serviceProvider,
                chatTestPath ?? Path.Combine(Path.GetTempPath(), "jyotish-chat-test.json"),
                TryGetArgValue(e.Args, "--q") ?? "アンタルダシャーってどういう意味ですか？");
            Shutdown(0);
            return;
        }

        // Same optional-path pattern as the chat test. The default report file is
        // jyotish-social-test.json in the temp folder.
        var socialTestPath = TryGetOptionalArgValue(e.Args, "--social-test");
        if (socialTestPath is not null
            || e.Args.Contains("--social-test"))
        {
            RunSocialPostTest(
                _serviceProvider,
                socialTestPath ?? Path.Combine(Path.GetTempPath(), "jyotish-social-test.json"));
            Shutdown(0);
            return;
        }

        // The value is the PNG path. --screen defaults to "chart", and the other overrides are
        // applied only when non-blank. --trial is a presence flag tested with Contains, and it can
        // only switch activation off for the render.
        if (TryGetArgValue(e.Args, "--render-ui") is { } renderUiPath)
        {
            RenderUi(
                _serviceProvider,
                renderUiPath,
                TryGetArgValue(e.Args, "--screen") ?? "chart",
                TryGetArgValue(e.Args, "--name"),
                TryGetArgValue(e.Args, "--theme"),
                TryGetArgValue(e.Args, "--ruleset"),
                TryGetArgValue(e.Args, "--birth"),
                TryGetArgValue(e.Args, "--time"),
                TryGetArgValue(e.Args, "--prefecture"),
                TryGetArgValue(e.Args, "--city"),
                e.Args.Contains("--trial"),
                TryGetArgValue(e.Args, "--lifemap-range"),
                TryGetArgValue(e.Args, "--selected-year"));
            Shutdown(0);
            return;
        }

        // Goes through the same PDF command the UI uses and always exits with 0. The outcome is
        // recorded only in the sample-…-pdf-result.json that ExportSamplePdf writes.
        if (TryGetArgValue(e.Args, "--export-sample-pdf") is { } pdfPath)
        {
            ExportSamplePdf(
                _serviceProvider,
                pdfPath,
                TryGetArgValue(e.Args, "--pdf-kind"),
                e.Args.Contains("--trial"),
                TryGetArgValue(e.Args, "--design-theme"));
            Shutdown(0);
            return;
        }

        // From here on, each export helper parses its own options and returns false on any refusal
        // or failure, which becomes exit code 1. Many of them are limited to the premium edition
        // and return false at once elsewhere.
        if (TryGetArgValue(e.Args, "--export-calendar-pdf") is { } calendarPdfPath)
        {
            var calOk = ExportPanchangaCalendarPdf(
                _serviceProvider,
                calendarPdfPath,
                TryGetArgValue(e.Args, "--year"));
            Shutdown(calOk ? 0 : 1);
            return;
        }

        // --purpose defaults to "総合". --from and --days stay raw strings here; the helper parses
        // them and supplies their defaults.
        if (TryGetArgValue(e.Args, "--export-takujitsu-pdf") is { } takujitsuPdfPath)
        {
            var takujitsuOk = ExportTakujitsuReportPdf(
                _serviceProvider,
                takujitsuPdfPath,
                TryGetArgValue(e.Args, "--purpose") ?? "総合",
                TryGetArgValue(e.Args, "--from"),
                TryGetArgValue(e.Args, "--days"));
            Shutdown(takujitsuOk ? 0 : 1);
            return;
        }

        if (TryGetArgValue(e.Args, "--export-techo-pdf") is { } techoPdfPath)
        {
            var techoOk = ExportKaiunTechoPdf(
                _serviceProvider,
                techoPdfPath,
                TryGetArgValue(e.Args, "--year"));
            Shutdown(techoOk ? 0 : 1);
            return;
        }

        if (TryGetArgValue(e.Args, "--export-diff-pdf") is { } diffPdfPath)
        {
            var diffOk = ExportDiffReportPdf(
                _serviceProvider,
                diffPdfPath,
                TryGetArgValue(e.Args, "--from"));
            Shutdown(diffOk ? 0 : 1);
            return;
        }

        if (TryGetArgValue(e.Args, "--export-monthly-pdf") is { } monthlyPdfPath)
        {
            var monthlyOk = ExportMonthlyDeepReportPdf(
                _serviceProvider,
                monthlyPdfPath,
                TryGetArgValue(e.Args, "--year"),
                TryGetArgValue(e.Args, "--design-theme"));
            Shutdown(monthlyOk ? 0 : 1);
            return;
        }

        if (TryGetArgValue(e.Args, "--export-text") is { } textPath)
        {
            var textOk = ExportTextReport(
                _serviceProvider,
                textPath,
                TryGetArgValue(e.Args, "--format"));
            Shutdown(textOk ? 0 : 1);
            return;
        }

        if (TryGetArgValue(e.Args, "--export-ics") is { } icsPath)
        {
            var icsOk = ExportIcsCalendar(
                _serviceProvider,
                icsPath,
                TryGetArgValue(e.Args, "--from"),
                TryGetArgValue(e.Args, "--days"));
            Shutdown(icsOk ? 0 : 1);
            return;
        }

        // --kinds, --year and --ids are passed through raw. ExportPremiumBatch returns false only
        // for the edition check, so per-customer failures do not change the exit code.
        if (TryGetArgValue(e.Args, "--export-batch") is { } batchPath)
        {
            var batchOk = ExportPremiumBatch(
                _serviceProvider,
                batchPath,
                TryGetArgValue(e.Args, "--kinds"),
                TryGetArgValue(e.Args, "--year"),
                TryGetArgValue(e.Args, "--ids"));
            Shutdown(batchOk ? 0 : 1);
            return;
        }

        // --birth and --name override the sample person inside the helper. --years is validated
        // there against MaxThemeLifeMapCliYears.
        if (TryGetArgValue(e.Args, "--export-lifemap-pdf") is { } lifeMapPdfPath)
        {
            var lifeMapOk = ExportLifeMapPdf(
                _serviceProvider,
                lifeMapPdfPath,
                TryGetArgValue(e.Args, "--years"),
                TryGetArgValue(e.Args, "--birth"),
                TryGetArgValue(e.Args, "--name"),
                TryGetArgValue(e.Args, "--design-theme"));
            Shutdown(lifeMapOk ? 0 : 1);
            return;
        }

        // Like the life-map branch, plus --theme. An unrecognized theme name makes the helper
        // print the accepted values and return false.
        if (TryGetArgValue(e.Args, "--export-theme-pdf") is { } themeDetailPdfPath)
        {
            var themeDetailOk = ExportThemeDetailPdf(
                _serviceProvider,
                themeDetailPdfPath,
                TryGetArgValue(e.Args, "--theme"),
                TryGetArgValue(e.Args, "--years"),
                TryGetArgValue(e.Args, "--birth"),
                TryGetArgValue(e.Args, "--name"),
                TryGetArgValue(e.Args, "--design-theme"));
            Shutdown(themeDetailOk ? 0 : 1);
            return;
        }

        if (TryGetArgValue(e.Args, "--export-ruleset-pdf") is { } rulesetComparisonPdfPath)
        {
            var rulesetOk = ExportRuleSetComparisonPdf(
                _serviceProvider,
                rulesetComparisonPdfPath,
                TryGetArgValue(e.Args, "--birth"),
                TryGetArgValue(e.Args, "--name"));
            Shutdown(rulesetOk ? 0 : 1);
            return;
        }

        // --family-count is clamped to 3..6 inside the helper. The run fails when fewer than three
        // customers can be calculated.
        if (TryGetArgValue(e.Args, "--export-family-pdf") is { } familyPdfPath)
        {
            var familyOk = ExportFamilyMatrixPdf(
                _serviceProvider,
                familyPdfPath,
                TryGetArgValue(e.Args, "--family-count"));
            Shutdown(familyOk ? 0 : 1);
            return;
        }

        // --chars is clamped to 200..6000 in the helper, and --theme is resolved loosely into a
        // mail category.
        if (TryGetArgValue(e.Args, "--export-mail-draft") is { } mailPackPath)
        {
            var mailOk = ExportMailDraft(
                _serviceProvider,
                mailPackPath,
                TryGetArgValue(e.Args, "--chars"),
                TryGetArgValue(e.Args, "--theme"));
            Shutdown(mailOk ? 0 : 1);
            return;
        }

        if (TryGetArgValue(e.Args, "--export-lecturer-kit") is { } lecturerKitPath)
        {
            var lecturerOk = ExportLecturerKitPdf(
                _serviceProvider,
                lecturerKitPath,
                TryGetArgValue(e.Args, "--level"),
                TryGetArgValue(e.Args, "--birth"),
                TryGetArgValue(e.Args, "--name"));
            Shutdown(lecturerOk ? 0 : 1);
            return;
        }

        // --months is clamped to 1..3 in the helper, with 3 as the default.
        if (TryGetArgValue(e.Args, "--export-followup") is { } followUpPath)
        {
            var followOk = ExportFollowUpPdf(
                _serviceProvider,
                followUpPath,
                TryGetArgValue(e.Args, "--months"));
            Shutdown(followOk ? 0 : 1);
            return;
        }

        if (TryGetArgValue(e.Args, "--export-prepsheet") is { } prepSheetPath)
        {
            var prepSheetOk = ExportPrepSheetPdf(
                _serviceProvider,
                prepSheetPath,
                TryGetArgValue(e.Args, "--date"));
            Shutdown(prepSheetOk ? 0 : 1);
            return;
        }

        // --week is a presence flag. With it, a week of cards is produced, and every card must
        // succeed for exit code 0.
        if (TryGetArgValue(e.Args, "--export-sns") is { } snsPath)
        {
            var snsOk = ExportSnsImages(
                _serviceProvider,
                snsPath,
                TryGetArgValue(e.Args, "--date"),
                TryGetArgValue(e.Args, "--template"),
                TryGetArgValue(e.Args, "--size"),
                TryGetArgValue(e.Args, "--color"),
                e.Args.Contains("--week"));
            Shutdown(snsOk ? 0 : 1);
            return;
        }

        // 初回起動でモデルが未配置なら、注意喚起ダイアログを表示してから取得する。
        ModelDownloadDialog.EnsureModel(JyotishAppPlatform.LocalAi);

        // GUI path. The model check just above runs only here, after every CLI option has been
        // ruled out, so command-line runs never show its dialog. --open-screen is applied to the
        // singleton shell before MainWindow is resolved; unknown names fall back to the chart
        // screen.
        var shell = _serviceProvider.GetRequiredService<ShellViewModel>();
        if (TryGetArgValue(e.Args, "--open-screen") is { } openScreen)
        {
            ApplyScreen(shell, openScreen);
        }

        // MainWindow is also a singleton, so resolving it here creates it and its dependencies
        // from the same container the shell came from.
        var window = _serviceProvider.GetRequiredService<MainWindow>();
        window.Show();

        // 起動ごとにバックグラウンドで更新チェック
        UpdatePrompt.StartBackgroundCheck(window, "jyotish-pro", true);
    }

    /// <summary>
    /// Runs on every exit path, including the Shutdown calls in the CLI branches. The
    /// null-conditional covers an exit before the provider was built.
    /// </summary>
    protected override void OnExit(ExitEventArgs e)
    {
        _serviceProvider?.Dispose();
        base.OnExit(e);
    }

    /// <summary>
    /// Registers the services for both the GUI and the CLI paths. Singletons are shared for the
    /// whole process: stores, exporters, the engine and ShellViewModel each exist once. Use cases
    /// are transient and are created anew on every resolution. Factory lambdas are used where a
    /// constructor needs a path, fixed text or an explicit dependency that the container would not
    /// choose on its own.
    /// </summary>
    private static void ConfigureServices(IServiceCollection services)
    {
        services.AddSingleton<IEnvironmentProbe>(_ => new SystemEnvironmentProbe("JyotishPro"));
        services.AddSingleton<IDiagnosticsService, FortuneKit.Diagnostics.DiagnosticsService>();
        services.AddSingleton<ILicenseService, LicenseService>();
        // LicenseManager receives the license service, a PEM-format public key embedded as text,
        // and the token file path. The last argument is null.
        services.AddSingleton<ILicenseManager>(sp => new LicenseManager(
            sp.GetRequiredService<ILicenseService>(),
            "-----BEGIN PUBLIC KEY-----\nMFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEpwEORdSo/U7GNLLGo7ZCMUGLUFPE\nN2N0EwzpqCS0Ak1xJmYZBdAUAXXcnlvHsizyjJdOnhWG1VPue7kcBqzqZA==\n-----END PUBLIC KEY-----",
            JyotishAppPlatform.LicenseTokenPath,
            null));

        // 計算エンジン層（マスタは埋め込みリソースから読み込む）
        services.AddSingleton<IJyotishMasterProvider>(_ => EmbeddedJyotishMasterProvider.Shared);
        // The ephemeris source is a singleton. The engine factory combines it with the shared
        // master provider, so every calculation in the process uses the same pair.
        services.AddSingleton<IEphemerisSource, AstronomyEngineEphemeris>();
        services.AddSingleton<IJyotishEngine>(sp => new JyotishEngine(
            sp.GetRequiredService<IEphemerisSource>(),
            sp.GetRequiredService<IJyotishMasterProvider>()));

        // 流派定義（RuleSet）
        services.AddSingleton<IUserRulesetStore>(_ => new JsonUserRulesetStore());
        // The catalog receives the same user ruleset store singleton that is registered just
        // above.
        services.AddSingleton<IRulesetCatalog>(sp => new DefaultRulesetCatalog(
            sp.GetRequiredService<IUserRulesetStore>()));

        // 鑑定文テキストの整形層
        services.AddSingleton<JyotishPro.Application.Readings.IJyotishReadingTextGenerator>(sp =>
            new JyotishPro.Text.JyotishReadingTextGenerator(
                sp.GetRequiredService<IJyotishMasterProvider>()));
        // Like the reading generator, the fortune generator reads from the shared master provider
        // instance.
        services.AddSingleton<JyotishPro.Application.Readings.IJyotishFortuneTextGenerator>(sp =>
            new JyotishPro.Text.JyotishFortuneTextGenerator(
                sp.GetRequiredService<IJyotishMasterProvider>()));
        // 相性占い（2者照合）のテンプレート群
        services.AddSingleton<JyotishPro.Application.Readings.ICompatibilityReadingTextGenerator, JyotishPro.Text.CompatibilityReadingTextGenerator>();
        // Report layouts persist as JSON at the platform's ReportLayoutPath.
        services.AddSingleton<IReportLayoutStore>(_ =>
            new JsonReportLayoutStore(JyotishAppPlatform.ReportLayoutPath));
        services.AddSingleton<FortuneKit.Application.Operations.IReadingReportExporter, JyotishPro.Pdf.JyotishPdfReportExporter>();
        // IReadingReportPreviewer is not registered on its own: the factory casts the
        // IReadingReportExporter singleton, so one JyotishPdfReportExporter serves both
        // interfaces. The cast throws InvalidCastException at resolution if that exporter does not
        // implement the previewer interface.
        services.AddSingleton<IReadingReportPreviewer>(sp =>
            (IReadingReportPreviewer)sp.GetRequiredService<FortuneKit.Application.Operations.IReadingReportExporter>());

        // Exporters that need calculation receive IJyotishEngine explicitly through a factory.
        // Exporters registered by type alone have their constructor dependencies chosen by the
        // container.
        services.AddSingleton<JyotishPro.Application.Operations.IPanchangaCalendarPdfExporter>(sp =>
            new JyotishPro.Pdf.PanchangaCalendarPdfExporter(sp.GetRequiredService<IJyotishEngine>()));

        services.AddSingleton<JyotishPro.Application.Operations.ITakujitsuReportPdfExporter>(sp =>
            new JyotishPro.Pdf.TakujitsuReportPdfExporter(sp.GetRequiredService<IJyotishEngine>()));

        services.AddSingleton<JyotishPro.Application.Operations.IKaiunTechoPdfExporter>(sp =>
            new JyotishPro.Pdf.KaiunTechoPdfExporter(sp.GetRequiredService<IJyotishEngine>()));

        services.AddSingleton<JyotishPro.Application.Operations.IDiffReportPdfExporter, JyotishPro.Pdf.DiffReportPdfExporter>();

        services.AddSingleton<JyotishPro.Application.Operations.IMonthlyDeepReportPdfExporter>(sp =>
            new JyotishPro.Pdf.MonthlyDeepReportPdfExporter(
                sp.GetRequiredService<IJyotishEngine>(),
                sp.GetRequiredService<IJyotishMasterProvider>()));

        services.AddSingleton<JyotishPro.Application.Operations.ITextReportExporter, JyotishPro.Pdf.TextReportExporter>();

        services.AddSingleton<JyotishPro.Application.Operations.IIcsExporter, JyotishPro.Pdf.IcsExporter>();

        services.AddSingleton<JyotishPro.Application.Operations.IRuleSetComparisonPdfExporter, JyotishPro.Pdf.RuleSetComparisonPdfExporter>();

        services.AddSingleton<JyotishPro.Application.Operations.IFamilyMatrixPdfExporter>(sp =>
            new JyotishPro.Pdf.FamilyMatrixPdfExporter(sp.GetRequiredService<IJyotishEngine>()));

        services.AddSingleton<JyotishPro.Application.Operations.ILecturerKitPdfExporter, JyotishPro.Pdf.LecturerKitPdfExporter>();

        services.AddSingleton<JyotishPro.Application.Operations.IFollowUpCenterPdfExporter, JyotishPro.Pdf.FollowUpCenterPdfExporter>();

        services.AddSingleton<JyotishPro.Application.Operations.IPrepSheetPdfExporter, JyotishPro.Pdf.PrepSheetPdfExporter>();

        // The mail template store is read by both ExportMailDraft and ExportFollowUpPdf for
        // greeting, closing and disclaimer text.
        services.AddSingleton<JyotishPro.Application.Operations.IMailTemplateStore>(_ =>
            new JsonMailTemplateStore(JyotishAppPlatform.MailTemplateStorePath));
        services.AddSingleton<JyotishPro.Application.Operations.IMailReadingPdfExporter, JyotishPro.Pdf.MailReadingPdfExporter>();

        // The SNS card exporter comes from the desktop assembly's Rendering namespace rather than
        // from the Pdf project, and it receives the engine.
        services.AddSingleton<JyotishPro.Application.Operations.ISnsCardImageExporter>(sp =>
            new JyotishPro.Desktop.Rendering.SnsCardImageExporter(
                sp.GetRequiredService<IJyotishEngine>()));

        services.AddSingleton<JyotishPro.Application.Operations.ILifeMapPdfExporter>(sp =>
            new JyotishPro.Pdf.LifeMapPdfExporter(
                sp.GetRequiredService<IJyotishEngine>(),
                sp.GetRequiredService<IJyotishMasterProvider>()));

        services.AddSingleton<JyotishPro.Application.Operations.IThemeDetailPdfExporter>(sp =>
            new JyotishPro.Pdf.ThemeDetailPdfExporter(
                sp.GetRequiredService<IJyotishEngine>(),
                sp.GetRequiredService<IJyotishMasterProvider>()));

        // Cockpit notes persist as JSON. ExportPrepSheetPdf reads the most recent note per
        // customer from this store.
        services.AddSingleton<JyotishPro.Application.Operations.ICockpitNoteStore>(_ =>
            new JsonCockpitNoteStore(JyotishAppPlatform.CockpitNotesPath));

        // 確認ダイアログはUI（WPF）依存のためデスクトップ側に置く
        services.AddSingleton<IConfirmationDialog, FortuneKit.Wpf.Services.WpfConfirmationDialog>();

        // The customer delete and get use cases are transient, so each resolution gets a new
        // instance.
        services.AddTransient<FortuneKit.Application.Customers.DeleteCustomerUseCase>();
        services.AddTransient<FortuneKit.Application.Customers.GetCustomerUseCase>();

        // ローカル生成AI層
        services.AddSingleton<LlamaServerHost>(_ => new LlamaServerHost(JyotishAppPlatform.LocalAi));
        // 命式テキストの整形（端末内AI。使えない場合はオフライン整形へフォールバック）
        const string polishSystemPrompt =
            "あなたはパラーシャラ系インド占星術（ジョーティッシュ）の鑑定文を整える日本語の編集者です。" +
            "渡された鑑定文を、意味・事実・占いの判断を一切変えずに、より自然で読みやすい敬体の日本語へ整えてください。" +
            "グラハ（惑星）・ラーシ（サイン）・ナクシャトラ（宿）・パダ・ハウス・ヴィムショッタリ・ダシャー" +
            "（マハー/アンタルダシャー）・ヴァルガ（分割図）・ヨーガ・ゴーチャラ・サデサティ・アシュタクータ" +
            "などの占い用語は意味を解釈し直さず、そのままの表記で残すこと。" +
            "命式・ダシャー期間・得点等の計算結果を勝手に変えないこと。" +
            "新しい主張・断定・運勢の予言・誇張は決して追加しないこと。" +
            "同じ内容を繰り返さないこと。" +
            "結婚可否・健康など専門的な断定は行わないこと。" +
            "セクション見出し【...】と文章の構成はそのまま保つこと。" +
            "出力は整えた鑑定文の本文のみとし、説明や前置き・箇条書き化は行わないこと。";
        // The text polisher uses the shared LlamaServerHost with the fixed system prompt above. An
        // OfflineTextPolisher carrying a fixed closing sentence is passed in as its fallback.
        services.AddSingleton<FortuneKit.Application.Operations.ILocalTextPolisher>(sp =>
            new LlamaServerTextPolisher(
                sp.GetRequiredService<LlamaServerHost>(),
                polishSystemPrompt,
                new OfflineTextPolisher("本鑑定はジョーティッシュ上の伝統的な指標に基づく傾向整理としてお読みください。")));
        // AIアシスタントチャット（モデルが使えない場合は案内文を返す）
        services.AddSingleton<FortuneKit.Application.Operations.ILocalAiChat>(sp =>
            new LocalAiChatService(
                sp.GetRequiredService<LlamaServerHost>(),
                "このPCでは軽量AIが利用できないため、AIによる回答はできません。操作方法は「お読みください」ガイド、占いの用語は「用語・ナクシャトラ事典」をご覧ください。"));
        // Each resolution of AskAiAssistantUseCase gets a new instance, which works with the
        // singleton chat service.
        services.AddTransient<FortuneKit.Application.Operations.AskAiAssistantUseCase>();
        // SNS投稿用の下書き生成
        services.AddSingleton<OfflineSocialPostComposer>();
        // The social post generator shares the one LlamaServerHost and gets the singleton
        // OfflineSocialPostComposer registered just above.
        services.AddSingleton<FortuneKit.Application.Operations.ISocialPostGenerator>(sp =>
            new LlamaServerSocialPostGenerator(
                sp.GetRequiredService<LlamaServerHost>(),
                sp.GetRequiredService<OfflineSocialPostComposer>()));
        services.AddTransient<FortuneKit.Application.Operations.GenerateSocialPostUseCase>();

        // 鑑定士プロフィール
        services.AddSingleton<FortuneKit.Application.Operations.IPractitionerProfileStore>(_ =>
            new JsonPractitionerProfileStore(
                JyotishAppPlatform.PractitionerProfilePath,
                JyotishBranding.DefaultProfile));

        // 起動ルート判定用の起動状態
        services.AddSingleton<IAppStateStore>(_ =>
            new JsonAppStateStore(JyotishAppPlatform.AppStatePath));
        // PDF保存先フォルダの選択
        services.AddSingleton<FortuneKit.Presentation.Services.ISaveLocationPicker,
            FortuneKit.Wpf.Services.WpfSaveLocationPicker>();

        // データ層（顧客・施術記録の永続化）
        services.AddSingleton<FortuneKit.Data.Sqlite.SqliteDataOptions>(JyotishAppPlatform.CreateDataOptions());
        // 暗号化バックアップ/復元
        services.AddSingleton<FortuneKit.Application.Operations.IApplicationBackupService>(provider =>
            new FortuneKit.Security.EncryptedBackupService(
                provider.GetRequiredService<FortuneKit.Data.Sqlite.SqliteDataOptions>().DatabasePath,
                JyotishAppPlatform.BackupFormat));
        // The connection factory and both repositories are singletons, so every transient use case
        // that needs them gets the same instances.
        services.AddSingleton<FortuneKit.Data.Sqlite.ISqliteConnectionFactory, FortuneKit.Data.Sqlite.SqliteConnectionFactory>();
        services.AddSingleton<FortuneKit.Application.Customers.ICustomerRepository, FortuneKit.Data.Customers.SqliteCustomerRepository>();
        services.AddSingleton<FortuneKit.Application.Practice.IPracticeRepository, FortuneKit.Data.Practice.SqlitePracticeRepository>();

        // アプリケーション層
        services.AddTransient<FortuneKit.Diagnostics.RunFirstDiagnosticsUseCase>();
        // Application-layer use cases are transient. The CLI resolves fresh ones per call, such as
        // GetLicenseStatusUseCase on every IsTrialLicense check.
        services.AddTransient<FortuneKit.Licensing.CreateManualActivationRequestUseCase>();
        services.AddTransient<FortuneKit.Licensing.GetLicenseStatusUseCase>();
        services.AddTransient<FortuneKit.Licensing.ActivateLicenseUseCase>();
        services.AddTransient<FortuneKit.Application.Startup.GetStartupRouteUseCase>();
        services.AddTransient<FortuneKit.Application.Customers.InitializeCustomerStoreUseCase>();
        services.AddTransient<FortuneKit.Application.Customers.SearchCustomersUseCase>();
        services.AddTransient<FortuneKit.Application.Customers.CreateCustomerUseCase>();
        services.AddTransient<FortuneKit.Application.Customers.UpdateCustomerUseCase>();
        services.AddTransient<FortuneKit.Application.Customers.CreateReadingSessionUseCase>();
        services.AddTransient<FortuneKit.Application.Customers.ListReadingSessionsUseCase>();
        services.AddTransient<FortuneKit.Application.Operations.ExportPdfReportUseCase>();
        services.AddTransient<FortuneKit.Application.Operations.CreateBackupUseCase>();
        services.AddTransient<FortuneKit.Application.Operations.RestoreBackupUseCase>();
        services.AddTransient<FortuneKit.Application.Operations.PolishReadingTextUseCase>();
        services.AddTransient<FortuneKit.Application.Practice.InitializePracticeStoreUseCase>();
        services.AddTransient<FortuneKit.Application.Practice.CreateAppointmentUseCase>();
        services.AddTransient<FortuneKit.Application.Practice.ListAppointmentsUseCase>();
        services.AddTransient<FortuneKit.Application.Practice.GetRevenueSummaryUseCase>();
        services.AddTransient<FortuneKit.Application.Practice.GetMonthlyRevenueUseCase>();

        // ShellViewModel is a singleton, so every GetRequiredService<ShellViewModel> in this file
        // returns the same object. Intake values set by one step are seen by the next, and
        // RenderUi renders the state prepared in that shell.
        services.AddSingleton<ShellViewModel>();
        services.AddSingleton<MainWindow>();
    }

    /// <summary>CLI の出力もライセンス状態に従う（未認証なら体験版として透かし入り）。</summary>
    private static bool IsTrialLicense(IServiceProvider provider) =>
        !provider.GetRequiredService<GetLicenseStatusUseCase>().Execute().IsActivated;

    /// <summary>
    /// Scans left to right and returns the first match, comparing option names case-insensitively.
    /// With "--key value" the next argument is returned verbatim; with "--key=value" the text after
    /// "=" is returned with surrounding double quotes trimmed. ["--days","30"] gives "30", and
    /// ["--name=\"A B\""] gives A B. The next argument is returned even when it is another option:
    /// ["--out","--trial"] gives "--trial".
    /// </summary>
    private static string? TryGetArgValue(string[] args, string key)
    {
        for (var i = 0; i < args.Length; i++)
        {
            // The i + 1 bound keeps an option in last position from reading past the array. The
            // loop then goes on, so a later "=" form can still match.
            if (args[i].Equals(key, StringComparison.OrdinalIgnoreCase) && i + 1 < args.Length)
            {
                return args[i + 1];
            }

            // Matching on key plus "=" keeps a longer option from matching a shorter key:
            // "--years=5" does not match "--year".
            if (args[i].StartsWith(key + "=", StringComparison.OrdinalIgnoreCase))
            {
                // key.Length + 1 skips the name and the "=". "--days=" therefore yields an empty
                // string, not null.
                return args[i][(key.Length + 1)..].Trim('"');
            }
        }

        // Null means the option is absent or has no value. Callers apply their own default or skip
        // the feature.
        return null;
    }

    /// <summary>For an option whose value may be left out: a following option is not taken as its value.</summary>
    private static string? TryGetOptionalArgValue(string[] args, string key) =>
        TryGetArgValue(args, key) is { } value && !value.StartsWith("--", StringComparison.Ordinal) ? value : null;

    /// <summary>
    /// Accepts year, month and day separated by "-" or "/", with empty pieces dropped.
    /// "1990-01-15", "1990/1/15" and "1990//1/15" all give 1990, 1, 15. Exactly three integer parts
    /// are required, so "1990-01" or "1990-01-15T00" fails. Only the shape is checked here.
    /// </summary>
    private static bool TryParseBirthDate(string text, out int year, out int month, out int day)
    {
        var parts = text.Trim().Split(new[] { '-', '/' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 3
            && int.TryParse(parts[0], out year)
            && int.TryParse(parts[1], out month)
            && int.TryParse(parts[2], out day))
        {
            return true;
        }

        // Out parameters must be assigned on every path, so failure reports zeros. Callers use the
        // values only when the method returns true.
        year = month = day = 0;
        return false;
    }

    /// <summary>
    /// "8:30" gives 8 and 30. "08:30:00" has three parts and fails, as does "830". Failure sets
    /// both outputs to 0.
    /// </summary>
    private static bool TryParseBirthTime(string text, out int hour, out int minute)
    {
        var parts = text.Trim().Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 2 && int.TryParse(parts[0], out hour) && int.TryParse(parts[1], out minute))
        {
            return true;
        }

        hour = minute = 0;
        return false;
    }

    /// <summary>
    /// Trims and lower-cases with the invariant culture. A blank value becomes "standard", four
    /// timeline spellings become "dasha" and "相性" becomes "compatibility". Anything else passes
    /// through lower-cased, so "Compatibility" becomes "compatibility". The result is the parameter
    /// given to ExportPdfReportCommand.
    /// </summary>
    private static string NormalizePdfKindArg(string? kindText)
    {
        var k = (kindText ?? "").Trim().ToLowerInvariant();
        return k switch
        {
            "" => "standard",
            "dasha-timeline" or "dasha_timeline" or "timeline" or "dashatimeline" => "dasha",
            "相性" => "compatibility",
            _ => k,
        };
    }

    /// <summary>
    /// Prepares the singleton shell the way a user would and renders MainWindow to a PNG. The order
    /// is: intake overrides, a synchronous recalculation, sample customers and comparisons that
    /// depend on the reading, range and year on theme screens, and only then the screen switch and
    /// the render.
    /// </summary>
    private static void RenderUi(
        IServiceProvider provider,
        string path,
        string screen,
        string? name,
        string? theme,
        string? rulesetId,
        string? birthText,
        string? timeText,
        string? prefecture,
        string? city,
        bool isTrial,
        string? lifeMapRangeText,
        string? selectedYearText)
    {
        var shell = provider.GetRequiredService<ShellViewModel>();
        var normalized = screen.Trim().ToLowerInvariant();
        // `&=` can only clear IsActivated. With --trial an activated shell renders as trial;
        // without it the current license state stays, and an unactivated shell is never switched
        // on.
        shell.IsActivated &= !isTrial;

        // Each text override is trimmed and applied only when non-blank. Blank or missing options
        // keep whatever the shell already holds.
        if (!string.IsNullOrWhiteSpace(name))
        {
            shell.IntakeDisplayName = name.Trim();
        }

        if (!string.IsNullOrWhiteSpace(theme))
        {
            shell.IntakeThemeText = theme.Trim();
        }

        if (!string.IsNullOrWhiteSpace(rulesetId))
        {
            shell.SelectedRulesetId = rulesetId.Trim();
        }

        if (!string.IsNullOrWhiteSpace(prefecture))
        {
            shell.IntakePrefecture = prefecture.Trim();
        }

        if (!string.IsNullOrWhiteSpace(city))
        {
            shell.IntakeCity = city.Trim();
        }

        // Date and time go through the shared parsers. An unparsable --birth or --time is ignored
        // without a message, and the earlier intake values stay.
        if (!string.IsNullOrWhiteSpace(birthText) && TryParseBirthDate(birthText, out var by, out var bm, out var bd))
        {
            shell.IntakeYearText = by.ToString();
            shell.IntakeMonthText = bm.ToString();
            shell.IntakeDayText = bd.ToString();
        }

        if (!string.IsNullOrWhiteSpace(timeText) && TryParseBirthTime(timeText, out var th, out var tm))
        {
            shell.IntakeHourText = th.ToString();
            shell.IntakeMinuteText = tm.ToString();
        }

        // 命式を同期的に再計算しておく。
        shell.RecomputeReadingForVerification();

        // Counts as a theme screen: "lifemap", "theme-lifemap", "themes", any name starting with
        // "theme-", or one of the five short names. "career" and "theme-career" both qualify.
        var themeEligibleScreens = normalized is "lifemap" or "theme-lifemap" or "themes"
            || normalized.StartsWith("theme-", StringComparison.Ordinal)
            || normalized is "wealth" or "health" or "relationship" or "career" or "moving";

        // 顧客選択型の画面を直接指定した場合は、サンプル顧客を用意しておく。
        if (normalized is "customers" or "compatibility" or "group" || themeEligibleScreens)
        {
            // Customer-based screens need people in the list before the render, so samples are
            // created after the recalculation and before any comparison runs.
            EnsureSampleCustomers(shell);
        }

        // グループ判定は先頭3人を選んで行う。
        if (normalized == "group")
        {
            // Take(3) marks up to the first three group members. With fewer members, the command
            // runs on those that were marked.
            foreach (var member in shell.GroupMembers.Take(3))
            {
                member.IsSelected = true;
            }
            shell.ComputeGroupCompatibilityCommand.Execute(null);
        }

        if (normalized == "compatibility" || themeEligibleScreens)
        {
            // Also runs for theme screens, so those views have a one-to-one result to show. The
            // sample customers ensured above supply the partner.
            shell.ComputeOneToOneCompatibility();
        }

        if (normalized == "fortune")
        {
            // Annual, monthly and daily fortunes are computed in that order before the fortune
            // screen is rendered.
            shell.ComputeAnnualFortuneCommand.Execute(null);
            shell.ComputeMonthlyFortuneCommand.Execute(null);
            shell.ComputeDailyFortuneCommand.Execute(null);
        }

        if (!string.IsNullOrWhiteSpace(lifeMapRangeText))
        {
            // "20", "twenty" and "20y" select twenty years; "lifetime", "life" and "一生" select a
            // lifetime. Any other non-blank value, "10" included, selects ten years. The same mode
            // is then applied to the overall life map and to all five theme views.
            var mode = lifeMapRangeText.Trim().ToLowerInvariant() switch
            {
                "20" or "twenty" or "20y" => ThemeLifeMapRangeMode.TwentyYears,
                "lifetime" or "life" or "一生" => ThemeLifeMapRangeMode.Lifetime,
                _ => ThemeLifeMapRangeMode.TenYears
            };

            // First throws InvalidOperationException if a view's RangeOptions has no entry for the
            // mode.
            shell.ThemeLifeMap.SelectedRangeOption = shell.ThemeLifeMap.RangeOptions.First(o => o.Mode == mode);
            shell.ThemeWealth.SelectedRangeOption = shell.ThemeWealth.RangeOptions.First(o => o.Mode == mode);
            shell.ThemeHealth.SelectedRangeOption = shell.ThemeHealth.RangeOptions.First(o => o.Mode == mode);
            shell.ThemeRelationship.SelectedRangeOption = shell.ThemeRelationship.RangeOptions.First(o => o.Mode == mode);
            shell.ThemeCareer.SelectedRangeOption = shell.ThemeCareer.RangeOptions.First(o => o.Mode == mode);
            shell.ThemeMoving.SelectedRangeOption = shell.ThemeMoving.RangeOptions.First(o => o.Mode == mode);
        }

        // 個別テーマ画面で選択中の年を指定する。
        if (!string.IsNullOrWhiteSpace(selectedYearText) && int.TryParse(selectedYearText, out var selectedYear))
        {
            // The year reaches only the five individual theme views. For "lifemap", "themes" or
            // any other screen, detail is null and --selected-year has no effect. A non-numeric
            // value was already dropped by TryParse.
            var detail = normalized switch
            {
                "wealth" or "theme-wealth" => shell.ThemeWealth,
                "health" or "theme-health" => shell.ThemeHealth,
                "relationship" or "theme-relationship" => shell.ThemeRelationship,
                "career" or "theme-career" => shell.ThemeCareer,
                "moving" or "theme-moving" => shell.ThemeMoving,
                _ => null
            };
            detail?.ApplySelectedYear(selectedYear);
        }

        // Receives the name that was already trimmed and lower-cased above.
        ApplyScreen(shell, normalized);
        var window = provider.GetRequiredService<MainWindow>();
        // --render-height is read from the process command line (Environment.GetCommandLineArgs,
        // whose first element is the program path) rather than from a parameter. The height is 980
        // when the option is absent or not a number.
        window.RenderToPng(path, double.TryParse(TryGetArgValue(Environment.GetCommandLineArgs(), "--render-height"), out var h) ? h : 980);
    }

    /// <summary>
    /// Ensures the list has at least three customers. The early return counts distinct display
    /// names of any customers, so three unrelated customers already satisfy it and no samples are
    /// created. If only "サンプル 花子" exists, the count is 1, so 次郎 and 三郎 are created.
    /// CreateCustomerCommand takes the name from IntakeDisplayName here, so that field is set per
    /// name and then restored to the requested person.
    /// </summary>
    private static void EnsureSampleCustomers(ShellViewModel shell)
    {
        // グループ画面が3人以上を必要とするため、サンプル顧客を3人用意する（体験版は顧客を作れないので用意しない）。
        var requiredNames = new[] { "サンプル 花子", "サンプル 次郎", "サンプル 三郎" };
        var existingNameCount = shell.Customers.Select(c => c.DisplayName).Distinct().Count();
        if (existingNameCount >= requiredNames.Length)
        {
            return;
        }

        var originalName = shell.IntakeDisplayName;

        foreach (var name in requiredNames)
        {
            // A sample name already in the list is skipped, so repeated renders do not add
            // duplicates.
            if (!shell.Customers.Any(c => c.DisplayName == name))
            {
                shell.IntakeDisplayName = name;
                shell.CreateCustomerCommand.Execute(null);
            }
        }

        shell.IntakeDisplayName = originalName;
    }

    /// <summary>
    /// Computes a fixed sample person (1990-01-15 08:30, Tokyo, STANDARD_LAHIRI) and exports
    /// through the same ExportPdfReportCommand the UI uses. The JSON file name comes from the
    /// requested kind, not the normalized one: "--pdf-kind Timeline" produces a "dasha" report with
    /// sample-timeline-pdf-result.json beside it.
    /// </summary>
    private static void ExportSamplePdf(
        IServiceProvider provider,
        string outputDirectory,
        string? kindText,
        bool isTrial,
        string? designThemeId = null)
    {
        // GetFullPath resolves a relative path against the current directory. CreateDirectory does
        // nothing when the folder already exists.
        var dir = Path.GetFullPath(outputDirectory);
        Directory.CreateDirectory(dir);

        var requestedKind = string.IsNullOrWhiteSpace(kindText) ? "standard" : kindText.Trim();
        var kind = NormalizePdfKindArg(requestedKind);

        var shell = provider.GetRequiredService<ShellViewModel>();
        // Same one-way rule as in RenderUi: --trial can only remove activation. The design theme
        // is set before the calculation below.
        shell.IsActivated &= !isTrial;
        if (!string.IsNullOrWhiteSpace(designThemeId))
        {
            shell.SelectedDesignThemeId = designThemeId.Trim();
        }
        shell.IntakeDisplayName = "サンプル 花子";
        shell.IntakeThemeText = "総合";
        shell.SelectedRulesetId = "STANDARD_LAHIRI";
        shell.IntakeYearText = "1990";
        shell.IntakeMonthText = "1";
        shell.IntakeDayText = "15";
        shell.IntakeHourText = "8";
        shell.IntakeMinuteText = "30";
        shell.IntakePrefecture = "東京都";
        // Uses the first city the gazetteer lists for 東京都, or keeps the current city when that
        // list is empty. The other sample helpers use the same pattern.
        shell.IntakeCity = BirthPlaceGazetteer.CitiesIn("東京都").FirstOrDefault() ?? shell.IntakeCity;
        shell.ExecuteCalculateCommand.Execute(null);

        // 相性PDFは照合相手が必要なため、顧客が1件も無ければ「サンプル 太郎」を一時登録して照合する。
        if (kind.Equals("compatibility", StringComparison.OrdinalIgnoreCase) || requestedKind == "相性")
        {
            // A partner customer is created only outside trial mode and only when the list is
            // empty. The intake name is restored afterwards so the report stays about the sample
            // person.
            if (!isTrial && shell.Customers.Count == 0)
            {
                var anchorName = shell.IntakeDisplayName;
                shell.IntakeDisplayName = "サンプル 太郎";
                shell.CreateCustomerCommand.Execute(null);
                shell.IntakeDisplayName = anchorName;
            }

            shell.ComputeOneToOneCompatibility();
        }

        // Turning off the per-save prompt and setting PdfSaveFolder keeps the command from opening
        // a folder dialog, so the file lands in dir.
        shell.AskPdfLocationEachTime = false;
        shell.PdfSaveFolder = dir;
        // The async command runs on the thread pool and is waited for synchronously, so its
        // continuations do not need the blocked UI thread.
        Task.Run(() => shell.ExportPdfReportCommand.ExecuteAsync(kind))
            .GetAwaiter()
            .GetResult();

        // 出力結果を診断用JSONに残す。
        var report = new { Kind = kind, RequestedKind = requestedKind, IsTrial = isTrial, shell.PdfStatusMessage };
        // This helper returns nothing. The JSON, with both kinds, the trial flag and the shell's
        // PdfStatusMessage, is the only record of success or failure.
        File.WriteAllText(
            Path.Combine(dir, "sample-" + requestedKind.ToLowerInvariant() + "-pdf-result.json"),
            System.Text.Json.JsonSerializer.Serialize(report, new System.Text.Json.JsonSerializerOptions { WriteIndented = true }),
            System.Text.Encoding.UTF8);
    }

    // 命式が未計算ならサンプル入力で計算してから返す。
    private static JyotishReading EnsureReadingComputed(ShellViewModel shell)
    {
        // An existing LastReading is reused as it stands, together with the current intake name.
        // Otherwise the sample person is entered and calculated. The InvalidOperationException
        // below propagates to the export helper that called this method, and those helpers do not
        // catch it.
        if (shell.LastReading is null)
        {
            shell.IntakeDisplayName = "サンプル 花子";
            shell.SelectedRulesetId = "STANDARD_LAHIRI";
            shell.IntakeYearText = "1990";
            shell.IntakeMonthText = "1";
            shell.IntakeDayText = "15";
            shell.IntakeHourText = "8";
            shell.IntakeMinuteText = "30";
            shell.IntakePrefecture = "東京都";
            shell.IntakeCity = BirthPlaceGazetteer.CitiesIn("東京都").FirstOrDefault() ?? shell.IntakeCity;
            shell.ExecuteCalculateCommand.Execute(null);
        }

        return shell.LastReading ?? throw new InvalidOperationException("Reading calculation failed for CLI PDF export.");
    }

    // テーマ別ライフマップPDF（--export-lifemap-pdf）を出力し、結果をJSONに残す。
    private static bool ExportLifeMapPdf(
        IServiceProvider provider,
        string outputDirectory,
        string? yearsText,
        string? birthText,
        string? nameText,
        string? designThemeId)
    {
        // Outside the premium edition, prints a message and returns false before the output folder
        // is created.
        if (!AppEdition.IsPremium)
        {
            Console.Error.WriteLine("テーマ別ライフマップPDFはプロプレミアム版限定の機能です。");
            return false;
        }

        // A missing or non-numeric --years defaults to 10. A number outside 1..20 is rejected
        // rather than clamped: "0" and "21" both fail with a message that shows the value given.
        var years = int.TryParse(yearsText, out var parsedYears) ? parsedYears : 10;
        if (years is < 1 or > MaxThemeLifeMapCliYears)
        {
            Console.Error.WriteLine($"--years は1〜{MaxThemeLifeMapCliYears}の範囲で指定してください（画面から選べる最大範囲と同じ上限です）。指定値: {years}");
            return false;
        }

        var dir = Path.GetFullPath(outputDirectory);
        Directory.CreateDirectory(dir);

        // Sample values are set first and then overridden by --name and --birth. Birth time and
        // place always stay at 08:30 in Tokyo in this helper.
        var shell = provider.GetRequiredService<ShellViewModel>();
        shell.IntakeDisplayName = "サンプル 花子";
        shell.SelectedRulesetId = "STANDARD_LAHIRI";
        shell.IntakeYearText = "1990";
        shell.IntakeMonthText = "1";
        shell.IntakeDayText = "15";
        shell.IntakeHourText = "8";
        shell.IntakeMinuteText = "30";
        shell.IntakePrefecture = "東京都";
        shell.IntakeCity = BirthPlaceGazetteer.CitiesIn("東京都").FirstOrDefault() ?? shell.IntakeCity;
        if (!string.IsNullOrWhiteSpace(nameText))
        {
            shell.IntakeDisplayName = nameText.Trim();
        }

        if (!string.IsNullOrWhiteSpace(birthText) && TryParseBirthDate(birthText, out var by, out var bm, out var bd))
        {
            shell.IntakeYearText = by.ToString();
            shell.IntakeMonthText = bm.ToString();
            shell.IntakeDayText = bd.ToString();
        }

        shell.ExecuteCalculateCommand.Execute(null);
        // Null after the calculate command means the intake was rejected, and that is reported as
        // bad --birth or --name input.
        var reading = shell.LastReading;
        if (reading is null)
        {
            Console.Error.WriteLine("対象者の入力（--birth/--name）が不正です。命式を計算できませんでした。");
            return false;
        }

        var exporter = provider.GetRequiredService<ILifeMapPdfExporter>();
        var profile = provider.GetRequiredService<IPractitionerProfileStore>().Load();
        // Enumerable.Range(start, count) with current local year Y and --years 3 gives Y, Y+1,
        // Y+2.
        var baseYears = Enumerable.Range(DateTime.Now.Year, years).ToList();
        // The trial flag comes from the license use case, not from shell.IsActivated, so the CLI
        // output follows the real license state.
        var result = exporter.Export(new LifeMapPdfRequest(
            shell.IntakeDisplayName,
            reading,
            baseYears,
            dir,
            profile,
            IsTrialLicense(provider),
            designThemeId));

        // The result JSON is written before the success check, so it also exists for failures the
        // exporter reports through Message. Success means a non-empty OutputPath.
        File.WriteAllText(Path.Combine(dir, "lifemap-pdf-result.json"), System.Text.Json.JsonSerializer.Serialize(result, new System.Text.Json.JsonSerializerOptions { WriteIndented = true }), System.Text.Encoding.UTF8);
        if (!string.IsNullOrEmpty(result.OutputPath))
        {
            return true;
        }

        Console.Error.WriteLine(result.Message);
        return false;
    }

    // 選んだテーマ1つのライフマップPDF（--export-theme-pdf）を出力し、結果をJSONに残す。
    private static bool ExportThemeDetailPdf(
        IServiceProvider provider,
        string outputDirectory,
        string? themeText,
        string? yearsText,
        string? birthText,
        string? nameText,
        string? designThemeId)
    {
        // Same flow as ExportLifeMapPdf for a single theme. The theme is parsed before the years,
        // so a bad --theme is reported first when both options are bad.
        if (!AppEdition.IsPremium)
        {
            Console.Error.WriteLine("テーマ別ライフマップ（個別）PDFはプロプレミアム版限定の機能です。");
            return false;
        }

        var themeKind = ParseThemeKind(themeText);
        if (themeKind is null)
        {
            Console.Error.WriteLine("--theme には wealth|health|relationship|career|moving のいずれかを指定してください。");
            return false;
        }

        var years = int.TryParse(yearsText, out var parsedYears) ? parsedYears : 10;
        if (years is < 1 or > MaxThemeLifeMapCliYears)
        {
            Console.Error.WriteLine($"--years は1〜{MaxThemeLifeMapCliYears}の範囲で指定してください（画面から選べる最大範囲と同じ上限です）。指定値: {years}");
            return false;
        }

        var dir = Path.GetFullPath(outputDirectory);
        Directory.CreateDirectory(dir);

        var shell = provider.GetRequiredService<ShellViewModel>();
        shell.IntakeDisplayName = "サンプル 花子";
        shell.SelectedRulesetId = "STANDARD_LAHIRI";
        shell.IntakeYearText = "1990";
        shell.IntakeMonthText = "1";
        shell.IntakeDayText = "15";
        shell.IntakeHourText = "8";
        shell.IntakeMinuteText = "30";
        shell.IntakePrefecture = "東京都";
        shell.IntakeCity = BirthPlaceGazetteer.CitiesIn("東京都").FirstOrDefault() ?? shell.IntakeCity;
        if (!string.IsNullOrWhiteSpace(nameText))
        {
            shell.IntakeDisplayName = nameText.Trim();
        }

        if (!string.IsNullOrWhiteSpace(birthText) && TryParseBirthDate(birthText, out var by, out var bm, out var bd))
        {
            shell.IntakeYearText = by.ToString();
            shell.IntakeMonthText = bm.ToString();
            shell.IntakeDayText = bd.ToString();
        }

        shell.ExecuteCalculateCommand.Execute(null);
        var reading = shell.LastReading;
        if (reading is null)
        {
            Console.Error.WriteLine("対象者の入力（--birth/--name）が不正です。命式を計算できませんでした。");
            return false;
        }

        var exporter = provider.GetRequiredService<IThemeDetailPdfExporter>();
        var profile = provider.GetRequiredService<IPractitionerProfileStore>().Load();
        var baseYears = Enumerable.Range(DateTime.Now.Year, years).ToList();
        // themeKind is non-null here because of the check above, so .Value does not throw.
        var result = exporter.Export(new ThemeDetailPdfRequest(
            shell.IntakeDisplayName,
            reading,
            themeKind.Value,
            baseYears,
            dir,
            profile,
            IsTrialLicense(provider),
            designThemeId));

        File.WriteAllText(Path.Combine(dir, "theme-detail-pdf-result.json"), System.Text.Json.JsonSerializer.Serialize(result, new System.Text.Json.JsonSerializerOptions { WriteIndented = true }), System.Text.Encoding.UTF8);
        if (!string.IsNullOrEmpty(result.OutputPath))
        {
            return true;
        }

        Console.Error.WriteLine(result.Message);
        return false;
    }

    /// <summary>
    /// Trims and lower-cases, then maps English keys and Japanese labels to the five themes:
    /// "Money" gives Wealth and "転職" gives Career. Null, blank and unknown text give null, which
    /// callers treat as an error.
    /// </summary>
    private static ThemeKind? ParseThemeKind(string? text)
    {
        return (text ?? "").Trim().ToLowerInvariant() switch
        {
            "wealth" or "money" or "金運" => ThemeKind.Wealth,
            "health" or "健康" => ThemeKind.Health,
            "relationship" or "恋愛" or "結婚" or "love" => ThemeKind.Relationship,
            "career" or "仕事" or "転職" or "work" => ThemeKind.Career,
            "moving" or "移動" or "move" or "住まい" => ThemeKind.Moving,
            _ => null
        };
    }

    private static bool ExportPanchangaCalendarPdf(
        IServiceProvider provider,
        string outputDirectory,
        string? yearText)
    {
        // Needs no person, only a year and the practitioner profile. A missing or non-numeric
        // --year becomes the current local year.
        var year = int.TryParse(yearText, out var parsedYear) ? parsedYear : DateTime.Now.Year;
        var dir = Path.GetFullPath(outputDirectory);
        Directory.CreateDirectory(dir);

        var exporter = provider.GetRequiredService<IPanchangaCalendarPdfExporter>();
        var profile = provider.GetRequiredService<IPractitionerProfileStore>().Load();
        var result = exporter.Export(new PanchangaCalendarPdfRequest(year, dir,
            profile, IsTrialLicense(provider)));

        File.WriteAllText(Path.Combine(dir, "calendar-pdf-result.json"), System.Text.Json.JsonSerializer.Serialize(result, new System.Text.Json.JsonSerializerOptions { WriteIndented = true }), System.Text.Encoding.UTF8);
        if (string.IsNullOrEmpty(result.OutputPath))
        {
            Console.Error.WriteLine(result.Message);
            return false;
        }

        return true;
    }

    // 日取りレポートPDF（--export-takujitsu-pdf）を出力し、結果をJSONに残す。
    private static bool ExportTakujitsuReportPdf(
        IServiceProvider provider,
        string outputDirectory,
        string purpose,
        string? fromText,
        string? daysText)
    {
        // --from is parsed with the invariant culture, so a yyyy-MM-dd value is read the same on
        // any OS locale. Missing or unparsable input means today in local time.
        var from = DateOnly.TryParse(fromText, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedFrom)
            ? parsedFrom
            : DateOnly.FromDateTime(DateTime.Now);
        // --days defaults to 90 when missing or non-numeric and is passed on without clamping.
        var days = int.TryParse(daysText, out var parsedDays) ? parsedDays : 90;

        var dir = Path.GetFullPath(outputDirectory);
        Directory.CreateDirectory(dir);

        var exporter = provider.GetRequiredService<ITakujitsuReportPdfExporter>();
        var result = exporter.Export(new TakujitsuReportPdfRequest(
            purpose,
            from,
            days,
            dir,
            null,
            provider.GetRequiredService<IPractitionerProfileStore>().Load(),
            IsTrialLicense(provider)));

        File.WriteAllText(Path.Combine(dir, "takujitsu-pdf-result.json"), System.Text.Json.JsonSerializer.Serialize(result, new System.Text.Json.JsonSerializerOptions { WriteIndented = true }), System.Text.Encoding.UTF8);
        if (string.IsNullOrEmpty(result.OutputPath))
        {
            Console.Error.WriteLine(result.Message);
            return false;
        }

        return true;
    }

    // 開運手帳PDF（--export-techo-pdf）を出力し、結果をJSONに残す。
    private static bool ExportKaiunTechoPdf(
        IServiceProvider provider,
        string outputDirectory,
        string? yearText)
    {
        // The almanac is for the shell's current person, or the sample when no reading exists yet.
        // The name shown comes from IntakeDisplayName.
        var year = int.TryParse(yearText, out var parsedYear) ? parsedYear : DateTime.Now.Year;
        var dir = Path.GetFullPath(outputDirectory);
        Directory.CreateDirectory(dir);

        var shell = provider.GetRequiredService<ShellViewModel>();
        var reading = EnsureReadingComputed(shell);
        var exporter = provider.GetRequiredService<IKaiunTechoPdfExporter>();
        var result = exporter.Export(new KaiunTechoPdfRequest(
            shell.IntakeDisplayName,
            year,
            reading,
            dir,
            provider.GetRequiredService<IPractitionerProfileStore>().Load(),
            IsTrialLicense(provider)));

        File.WriteAllText(Path.Combine(dir, "techo-pdf-result.json"), System.Text.Json.JsonSerializer.Serialize(result, new System.Text.Json.JsonSerializerOptions { WriteIndented = true }), System.Text.Encoding.UTF8);
        if (string.IsNullOrEmpty(result.OutputPath))
        {
            Console.Error.WriteLine(result.Message);
            return false;
        }

        return true;
    }

    // 運勢の変化レポートPDF（--export-diff-pdf）。基準日は --from を解釈できた場合のみその日、それ以外は現在。
    private static bool ExportDiffReportPdf(IServiceProvider provider, string outputDirectory, string? fromText)
    {
        // Builds two spans. Past changes run from --from at 00:00 UTC up to now, and the outlook
        // runs from now to six months ahead. A --from three months back gives three months of
        // changes plus six months of outlook. Without --from, asOf is now and the past span is
        // empty.
        var dir = Path.GetFullPath(outputDirectory);
        Directory.CreateDirectory(dir);

        var shell = provider.GetRequiredService<ShellViewModel>();
        var reading = EnsureReadingComputed(shell);
        var engine = provider.GetRequiredService<IJyotishEngine>();

        var exporter = provider.GetRequiredService<IDiffReportPdfExporter>();
        var profile = provider.GetRequiredService<IPractitionerProfileStore>().Load();
        // Read once, so both spans and the request share the same instant.
        var now = DateTimeOffset.UtcNow;
        var hasFrom = DateOnly.TryParse(fromText, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedFrom);
        var asOf = hasFrom
            ? new DateTimeOffset(parsedFrom.Year, parsedFrom.Month, parsedFrom.Day, 0, 0, 0, TimeSpan.Zero)
            : now;

        // Without --from no past events are built. hasFrom is passed along so the exporter can
        // tell the two cases apart.
        var changes = !hasFrom
            ? Array.Empty<JyotishChangeEvent>()
            : JyotishChangeTimelineBuilder.Build(engine, reading, asOf, now);
        var outlook = JyotishChangeTimelineBuilder.Build(engine, reading, now, now.AddMonths(6));
        // The dasha summary is taken at the reading's own gochara time. A fixed sentence is used
        // when Describe returns null.
        var dashaSummary = CurrentDashaSummary.Describe(reading.VimshottariTimeline, reading.CurrentGochara.AsOfUtc)
            ?? "評価基準日はヴィムショッタリ・ダシャーの表示範囲外のため、現行ダシャーは表示できません。";
        var result = exporter.Export(new DiffReportPdfRequest(
            shell.IntakeDisplayName,
            asOf,
            now,
            hasFrom,
            changes,
            outlook,
            dashaSummary,
            dir,
            profile,
            IsTrialLicense(provider)));

        File.WriteAllText(Path.Combine(dir, "diff-pdf-result.json"), System.Text.Json.JsonSerializer.Serialize(result, new System.Text.Json.JsonSerializerOptions { WriteIndented = true }), System.Text.Encoding.UTF8);
        if (string.IsNullOrEmpty(result.OutputPath))
        {
            Console.Error.WriteLine(result.Message);
            return false;
        }

        return true;
    }

    // 月別詳細PDF（--export-monthly-pdf）を出力し、結果をJSONに残す。
    private static bool ExportMonthlyDeepReportPdf(
        IServiceProvider provider,
        string outputDirectory,
        string? yearText,
        string? designThemeId = null)
    {
        // A blank --design-theme is passed as null; any other value is trimmed.
        var year = int.TryParse(yearText, out var parsedYear) ? parsedYear : DateTime.Now.Year;
        var dir = Path.GetFullPath(outputDirectory);
        Directory.CreateDirectory(dir);

        var shell = provider.GetRequiredService<ShellViewModel>();
        var reading = EnsureReadingComputed(shell);
        var exporter = provider.GetRequiredService<IMonthlyDeepReportPdfExporter>();
        var result = exporter.Export(new MonthlyDeepReportPdfRequest(
            shell.IntakeDisplayName,
            year,
            reading,
            dir,
            provider.GetRequiredService<IPractitionerProfileStore>().Load(),
            IsTrialLicense(provider),
            string.IsNullOrWhiteSpace(designThemeId) ? null : designThemeId.Trim()));

        File.WriteAllText(Path.Combine(dir, "monthly-deep-report-pdf-result.json"), System.Text.Json.JsonSerializer.Serialize(result, new System.Text.Json.JsonSerializerOptions { WriteIndented = true }), System.Text.Encoding.UTF8);
        if (string.IsNullOrEmpty(result.OutputPath))
        {
            Console.Error.WriteLine(result.Message);
            return false;
        }

        return true;
    }

    // 鑑定文をテキスト/RTFで出力する（--export-text）。画面の命式と同じ鑑定文になる。
    private static bool ExportTextReport(
        IServiceProvider provider,
        string outputDirectory,
        string? formatText)
    {
        var dir = Path.GetFullPath(outputDirectory);
        Directory.CreateDirectory(dir);

        // "rtf" and "word" select RTF. Anything else, a missing value included, selects plain
        // text.
        var format = (formatText ?? "").Trim().ToLowerInvariant() switch
        {
            "rtf" or "word" => TextReportFormat.Rtf,
            _ => TextReportFormat.PlainText
        };

        var shell = provider.GetRequiredService<ShellViewModel>();
        var reading = EnsureReadingComputed(shell);
        // Prefers the editor text, which may contain manual edits, then PreviewText, then an empty
        // string. The report lines are rebuilt from the reading.
        var editorText = shell.ReadingEditorText ?? shell.PreviewText ?? "";
        var lines = shell.BuildReportLines(reading);
        var profile = provider.GetRequiredService<IPractitionerProfileStore>().Load();

        var exporter = provider.GetRequiredService<ITextReportExporter>();
        var result = exporter.Export(new TextReportExportRequest(
            shell.IntakeDisplayName,
            shell.IntakeThemeText,
            shell.CurrentRuleset.DisplayName,
            editorText,
            lines,
            dir,
            format,
            profile));

        // The result JSON keeps only the chosen format, the path, the byte count and the message.
        File.WriteAllText(Path.Combine(dir, "text-export-result.json"), System.Text.Json.JsonSerializer.Serialize(
            new { Format = format.ToString(), result.OutputPath, result.BytesWritten, result.Message },
            new System.Text.Json.JsonSerializerOptions { WriteIndented = true }), System.Text.Encoding.UTF8);

        if (string.IsNullOrEmpty(result.OutputPath))
        {
            Console.Error.WriteLine(result.Message);
            return false;
        }

        return true;
    }

    private static bool ExportIcsCalendar(
        IServiceProvider provider,
        string outputDirectory,
        string? fromText,
        string? daysText)
    {
        var dir = Path.GetFullPath(outputDirectory);
        Directory.CreateDirectory(dir);

        var from = DateOnly.TryParse(fromText, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedFrom)
            ? parsedFrom
            : DateOnly.FromDateTime(DateTime.Now);
        // A parsed value is raised to at least 1, so "0" and "-5" both give 1. A missing or
        // non-numeric value gives 30.
        var days = int.TryParse(daysText, out var parsedDays) ? Math.Max(parsedDays, 1) : 30;

        // The practice store is initialized before listing. Up to 5000 appointments are read, and
        // all of them go to the exporter together with from and days.
        provider.GetRequiredService<InitializePracticeStoreUseCase>().ExecuteAsync().GetAwaiter().GetResult();
        var appointments = provider.GetRequiredService<ListAppointmentsUseCase>()
            .ExecuteAsync(5000)
            .GetAwaiter()
            .GetResult();

        var exporter = provider.GetRequiredService<IIcsExporter>();
        var result = exporter.Export(new IcsExportRequest(appointments, from, days, dir));

        File.WriteAllText(Path.Combine(dir, "ics-export-result.json"), System.Text.Json.JsonSerializer.Serialize(
            new { FromDate = from.ToString("yyyy-MM-dd"), Days = days, result.EventCount, result.OutputPath, result.Message },
            new System.Text.Json.JsonSerializerOptions { WriteIndented = true }), System.Text.Encoding.UTF8);

        if (string.IsNullOrEmpty(result.OutputPath))
        {
            Console.Error.WriteLine(result.Message);
            return false;
        }

        return true;
    }

    // 全顧客の一括PDF出力（--export-batch）。--year 未指定時は今年。
    private static bool ExportPremiumBatch(
        IServiceProvider provider,
        string outputDirectory,
        string? kindsText,
        string? yearText,
        string? idsText)
    {
        // The output folder is created even outside the premium edition, so batch-summary.json is
        // written in both cases. The non-premium summary has an empty OutputPath and a message,
        // and the method returns false.
        var dir = Path.GetFullPath(outputDirectory);
        Directory.CreateDirectory(dir);

        if (!AppEdition.IsPremium)
        {
            Console.Error.WriteLine("一括量産はプロプレミアム版限定の機能です。");
            File.WriteAllText(Path.Combine(dir, "batch-summary.json"), System.Text.Json.JsonSerializer.Serialize(
                new
                {
                    OutputPath = "",
                    Message = "一括量産はプロプレミアム版限定の機能です。プロプレミアム版でご利用いただけます。"
                },
                new System.Text.Json.JsonSerializerOptions { WriteIndented = true }), System.Text.Encoding.UTF8);
            return false;
        }

        var kinds = JyotishPro.Application.Operations.PremiumBatchKinds.Parse(kindsText);
        var now = DateTime.Now;
        // A missing or non-numeric --year means the current local year.
        var year = int.TryParse(yearText, out var y) ? y : now.Year;
        // --ids is split on commas, trimmed, and stripped of empty entries, so "C1, C2,,C3" gives
        // C1, C2, C3. A blank value gives null, meaning no id filter.
        var idFilter = string.IsNullOrWhiteSpace(idsText)
            ? null
            : idsText.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();

        var initializeCustomerStore = provider.GetRequiredService<InitializeCustomerStoreUseCase>();
        initializeCustomerStore.ExecuteAsync().GetAwaiter().GetResult();
        // Only the first 500 customers of an empty search, starting at offset 0, are considered.
        var customers = provider.GetRequiredService<SearchCustomersUseCase>()
            .ExecuteAsync(new CustomerSearchQuery("", 500, 0))
            .GetAwaiter().GetResult();

        // SelectTargets receives the list fields plus the optional id filter and returns the
        // targets to process and the names it skipped.
        var selection = JyotishPro.Application.Operations.PremiumBatchPlanner.SelectTargets(
            customers.Select(c => (c.CustomerId, c.DisplayName, c.BirthDate, c.BirthTime, c.Gender)),
            idFilter);

        var getCustomer = provider.GetRequiredService<GetCustomerUseCase>();
        var engine = provider.GetRequiredService<IJyotishEngine>();
        // Every customer is calculated with the same fixed Standard Lahiri settings.
        var settings = StandardLahiriSettings();
        var profile = provider.GetRequiredService<IPractitionerProfileStore>().Load();
        var techoExporter = provider.GetRequiredService<IKaiunTechoPdfExporter>();
        var diffExporter = provider.GetRequiredService<IDiffReportPdfExporter>();
        var monthlyExporter = provider.GetRequiredService<IMonthlyDeepReportPdfExporter>();

        // The license is checked once and applied to every PDF in the run.
        var isTrial = IsTrialLicense(provider);
        var perCustomer = new List<object>();
        var errors = new List<object>();
        var placeUnresolvedNames = new List<string>();
        foreach (var target in selection.Targets)
        {
            // The detail is fetched for each target because the birthplace comes from the detail
            // record. A null detail or an unresolvable place puts the name on
            // placeUnresolvedNames, and no folder is created for it.
            var detail = getCustomer.ExecuteAsync(target.CustomerId).GetAwaiter().GetResult();
            // 登録済み出生地から出生データを再解決する
            var birth = detail is null ? null : ResolveBirthDataFromDetail(detail);
            if (birth is null)
            {
                placeUnresolvedNames.Add(target.DisplayName);
                continue;
            }

            // The folder name joins the display name and the id, then sanitizes the result. The id
            // keeps customers with the same name in separate folders.
            var customerDir = Path.Combine(dir, SanitizeFileNameSegment(target.DisplayName + "_" + target.CustomerId));
            Directory.CreateDirectory(customerDir);

            JyotishReading reading;
            try
            {
                // A calculation failure is recorded once, with kind "(命式計算)", and skips every kind
                // for that customer.
                reading = engine.Calculate(birth, settings);
            }
            catch (Exception ex)
            {
                errors.Add(new { target.CustomerId, target.DisplayName, Kind = "(命式計算)", Error = ex.Message });
                continue;
            }

            // Each kind runs in its own try, so one failure adds an error entry and the loop goes
            // on with the next kind and customer.
            foreach (var kind in kinds)
            {
                try
                {
                    switch (kind)
                    {
                        case JyotishPro.Application.Operations.PremiumBatchKind.Techo:
                            {
                                var pdf = techoExporter.Export(new KaiunTechoPdfRequest(target.DisplayName, year, reading, customerDir, profile, isTrial));
                                perCustomer.Add(new { target.CustomerId, target.DisplayName, Kind = "techo", pdf.OutputPath, pdf.PageCount });
                                break;
                            }

                        case JyotishPro.Application.Operations.PremiumBatchKind.Diff:
                            {
                                // In batch mode the change report has no past span: asOf is now,
                                // hasFrom is false and the change list is empty. Only the
                                // six-month outlook from this instant is included.
                                var nowUtc = DateTimeOffset.UtcNow;
                                var outlook = JyotishChangeTimelineBuilder.Build(engine, reading, nowUtc, nowUtc.AddMonths(6));
                                var dashaSummary = CurrentDashaSummary.Describe(reading.VimshottariTimeline, reading.CurrentGochara.AsOfUtc)
                                    ?? "評価基準日はヴィムショッタリ・ダシャーの表示範囲外のため、現行ダシャーは表示できません。";
                                var pdf = diffExporter.Export(new DiffReportPdfRequest(
                                    target.DisplayName, nowUtc, nowUtc, false,
                                    Array.Empty<JyotishChangeEvent>(), outlook, dashaSummary, customerDir, profile, isTrial));
                                perCustomer.Add(new { target.CustomerId, target.DisplayName, Kind = "diff", pdf.OutputPath, pdf.PageCount });
                                break;
                            }

                        case JyotishPro.Application.Operations.PremiumBatchKind.Monthly:
                            {
                                var pdf = monthlyExporter.Export(new MonthlyDeepReportPdfRequest(target.DisplayName, year, reading, customerDir, profile, isTrial));
                                perCustomer.Add(new { target.CustomerId, target.DisplayName, Kind = "monthly", pdf.OutputPath, pdf.PageCount });
                                break;
                            }
                    }
                }
                catch (Exception ex)
                {
                    errors.Add(new { target.CustomerId, target.DisplayName, Kind = kind.ToString(), Error = ex.Message });
                }
            }
        }

        // GeneratedCount counts every export call that returned, whatever its OutputPath.
        // ErrorCount counts exceptions. SkippedNames and PlaceUnresolvedNames list customers that
        // produced nothing.
        var summary = new
        {
            Year = year,
            Kinds = kinds.Select(k => k.ToString()).ToList(),
            CustomerCount = customers.Count,
            TargetCount = selection.Targets.Count,
            SkippedCount = selection.SkippedNames.Count,
            SkippedNames = selection.SkippedNames,
            PlaceUnresolvedCount = placeUnresolvedNames.Count,
            PlaceUnresolvedNames = placeUnresolvedNames,
            GeneratedCount = perCustomer.Count,
            ErrorCount = errors.Count,
            Generated = perCustomer,
            Errors = errors
        };
        File.WriteAllText(Path.Combine(dir, "batch-summary.json"), System.Text.Json.JsonSerializer.Serialize(summary, new System.Text.Json.JsonSerializerOptions { WriteIndented = true }), System.Text.Encoding.UTF8);

        // Zero targets prints a notice but still returns true, as do runs with errors. The details
        // are in batch-summary.json.
        if (selection.Targets.Count == 0)
        {
            Console.Error.WriteLine("一括量産の対象0件です（有効な生年月日を持つ顧客が見つかりませんでした）。");
        }

        return true;
    }

    /// <summary>
    /// Splits on every character that Path.GetInvalidFileNameChars reports for the current OS and
    /// rejoins with "_", so each invalid character becomes one underscore. On Windows, "A/B:C_1"
    /// becomes "A_B_C_1".
    /// </summary>
    private static string SanitizeFileNameSegment(string name)
    {
        return string.Join("_", name.Split(Path.GetInvalidFileNameChars()));
    }

    // 「都道府県 市区町村」形式のラベルは分割して解決し、それ以外はラベル全体で解決する。
    private static GeoPlace? ResolvePlaceFromLabel(string? label)
    {
        if (string.IsNullOrWhiteSpace(label))
        {
            return null;
        }

        // Split(' ', 2) splits only at the first ASCII space, so "北海道 札幌市 中央区" gives ("北海道", "札幌市
        // 中央区"). A full-width space is not a separator, so such labels go whole to Resolve.
        var parts = label.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 2)
        {
            var byPair = BirthPlaceGazetteer.ResolveCity(parts[0], parts[1]);
            if (byPair is not null)
            {
                return byPair;
            }
        }

        // Also reached when the prefecture and city pair did not resolve, so the whole label gets
        // a second chance.
        return BirthPlaceGazetteer.Resolve(label);
    }

    private static BirthData? ResolveBirthDataFromDetail(FortuneKit.Application.Customers.CustomerDetailDto detail)
    {
        // A default DateOnly (0001-01-01) is treated as no birth date, and callers skip that
        // customer.
        if (detail.BirthDate == default)
        {
            return null;
        }

        var place = ResolvePlaceFromLabel(detail.BirthPlace);
        if (place is null)
        {
            return null;
        }

        // A missing birth time becomes 12:00. Seconds are always 0.
        var time = detail.BirthTime ?? new System.TimeOnly(12, 0);
        // The time zone and coordinates come from the gazetteer entry. The place label joins
        // prefecture and city without a space, the same form ProbeBirthDataFollowsCustomer
        // resolves through ResolvePlaceFromSnapshot.
        return new BirthData(
            detail.BirthDate.Year, detail.BirthDate.Month, detail.BirthDate.Day,
            time.Hour, time.Minute, 0,
            place.TimeZoneId, 0,
            place.Latitude, place.Longitude,
            place.Prefecture + place.Name);
    }

    /// <summary>
    /// Fixed chart settings for the batch, family, follow-up and prep-sheet exports, with the id
    /// "STANDARD_LAHIRI" that the intake helpers also select. They use the Lahiri ayanamsa, the
    /// mean node, whole-sign houses, the North Indian style and maha-level dasha depth.
    /// </summary>
    private static ChartSettings StandardLahiriSettings()
    {
        return new ChartSettings(
            "STANDARD_LAHIRI",
            AyanamsaType.Lahiri,
            Core.Domain.NodeType.MeanNode,
            HouseSystem.WholeSign,
            false,
            Core.Domain.ChartStyle.NorthIndian,
            Core.Domain.DashaDisplayDepth.Maha,
            true);
    }

    // 流派比較PDF（--export-ruleset-pdf）を出力し、結果をJSONに残す。
    private static bool ExportRuleSetComparisonPdf(
        IServiceProvider provider,
        string outputDirectory,
        string? birthText,
        string? nameText)
    {
        // Outside the premium edition, returns false before the output folder is created.
        // Otherwise the person is calculated first, because the comparison starts from that
        // reading's birth data.
        if (!AppEdition.IsPremium)
        {
            Console.Error.WriteLine("流派比較PDFはプロプレミアム版限定の機能です。");
            return false;
        }

        var dir = Path.GetFullPath(outputDirectory);
        Directory.CreateDirectory(dir);

        // 対象者の命式を先に算出してから比較する。
        var shell = provider.GetRequiredService<ShellViewModel>();
        shell.IntakeDisplayName = "サンプル 花子";
        shell.SelectedRulesetId = "STANDARD_LAHIRI";
        shell.IntakeYearText = "1990";
        shell.IntakeMonthText = "1";
        shell.IntakeDayText = "15";
        shell.IntakeHourText = "8";
        shell.IntakeMinuteText = "30";
        shell.IntakePrefecture = "東京都";
        shell.IntakeCity = BirthPlaceGazetteer.CitiesIn("東京都").FirstOrDefault() ?? shell.IntakeCity;
        if (!string.IsNullOrWhiteSpace(nameText))
        {
            shell.IntakeDisplayName = nameText.Trim();
        }

        if (!string.IsNullOrWhiteSpace(birthText) && TryParseBirthDate(birthText, out var by, out var bm, out var bd))
        {
            shell.IntakeYearText = by.ToString();
            shell.IntakeMonthText = bm.ToString();
            shell.IntakeDayText = bd.ToString();
        }

        shell.ExecuteCalculateCommand.Execute(null);
        var reading = shell.LastReading;
        if (reading is null)
        {
            Console.Error.WriteLine("対象者の入力（--birth/--name）が不正です。命式を計算できませんでした。");
            return false;
        }

        var engine = provider.GetRequiredService<IJyotishEngine>();
        var catalog = provider.GetRequiredService<JyotishPro.Rulesets.IRulesetCatalog>();
        // Compare receives the engine, the whole catalog and the BirthData from the calculated
        // reading, not the raw --birth text.
        var allEntries = RuleSetComparisonBuilder.Compare(engine, catalog, reading.Chart.BirthData);

        var exporter = provider.GetRequiredService<IRuleSetComparisonPdfExporter>();
        var profile = provider.GetRequiredService<IPractitionerProfileStore>().Load();
        var result = exporter.Export(new RuleSetComparisonPdfRequest(
            shell.IntakeDisplayName,
            allEntries,
            dir,
            profile,
            IsTrialLicense(provider)));

        File.WriteAllText(Path.Combine(dir, "ruleset-comparison-pdf-result.json"), System.Text.Json.JsonSerializer.Serialize(result, new System.Text.Json.JsonSerializerOptions { WriteIndented = true }), System.Text.Encoding.UTF8);
        if (string.IsNullOrEmpty(result.OutputPath))
        {
            Console.Error.WriteLine(result.Message);
            return false;
        }

        return true;
    }

    // 家族相性マトリクスPDF（--export-family-pdf）。顧客台帳の先頭から、命式を計算できる顧客を3〜6名（既定6名）集める。
    private static bool ExportFamilyMatrixPdf(
        IServiceProvider provider,
        string outputDirectory,
        string? countText)
    {
        // Outside the premium edition, returns false before the output folder is created.
        if (!AppEdition.IsPremium)
        {
            Console.Error.WriteLine("家族相性マトリクスPDFはプロプレミアム版限定の機能です。");
            return false;
        }

        var dir = Path.GetFullPath(outputDirectory);
        Directory.CreateDirectory(dir);
        // The count is clamped: "10" gives 6, "2" gives 3, and a missing or non-numeric value
        // gives 6.
        var requested = int.TryParse(countText, out var parsed) ? Math.Clamp(parsed, 3, 6) : 6;

        provider.GetRequiredService<InitializeCustomerStoreUseCase>().ExecuteAsync().GetAwaiter().GetResult();
        // Only the first 100 customers of an empty search are candidates.
        var customers = provider.GetRequiredService<SearchCustomersUseCase>()
            .ExecuteAsync(new CustomerSearchQuery("", 100, 0))
            .GetAwaiter().GetResult();
        var getCustomer = provider.GetRequiredService<GetCustomerUseCase>();
        var engine = provider.GetRequiredService<IJyotishEngine>();
        var settings = StandardLahiriSettings();
        var columns = new List<FamilyMatrixMember>();
        foreach (var customer in customers)
        {
            // The loop stops once enough members are collected, so later customers are never
            // fetched.
            if (columns.Count >= requested)
            {
                break;
            }

            var detail = getCustomer.ExecuteAsync(customer.CustomerId).GetAwaiter().GetResult();
            if (detail is null)
            {
                continue;
            }

            var birth = ResolveBirthDataFromDetail(detail);
            if (birth is null)
            {
                continue;
            }

            try
            {
                // A customer whose reading throws is silently left out. Like those without a
                // resolvable birth, they reduce the count checked below.
                var reading = engine.Calculate(birth, settings);
                columns.Add(new FamilyMatrixMember(detail.DisplayName, reading));
            }
            catch
            {
                // 命式計算できない顧客は候補から外す
            }
        }

        // Fewer than three members returns false without exporting, and no result JSON is written.
        if (columns.Count < 3)
        {
            Console.Error.WriteLine(
                $"家族相性マトリクスPDFには顧客が最低3名必要です" +
                $"（出生地が登録され命式を計算できる顧客は現在{columns.Count}名しか登録されていません）。");
            return false;
        }

        var exporter = provider.GetRequiredService<IFamilyMatrixPdfExporter>();
        var profile = provider.GetRequiredService<IPractitionerProfileStore>().Load();
        // The matrix title is always "ご家族". Columns follow customer-list order.
        var result = exporter.Export(new FamilyMatrixPdfRequest(
            "ご家族",
            columns,
            dir,
            profile,
            IsTrialLicense(provider)));

        File.WriteAllText(Path.Combine(dir, "family-matrix-pdf-result.json"), System.Text.Json.JsonSerializer.Serialize(result, new System.Text.Json.JsonSerializerOptions { WriteIndented = true }), System.Text.Encoding.UTF8);
        if (string.IsNullOrEmpty(result.OutputPath))
        {
            Console.Error.WriteLine(result.Message);
            return false;
        }

        return true;
    }

    // メール鑑定パックの下書きとPDF（--export-mail-draft）。カテゴリは表記ゆれを許容して解決する。
    private static bool ExportMailDraft(
        IServiceProvider provider,
        string outputDirectory,
        string? charsText,
        string? themeText)
    {
        if (!AppEdition.IsPremium)
        {
            Console.Error.WriteLine("メール鑑定パックはプロプレミアム版限定の機能です。");
            return false;
        }

        // --chars is clamped: "100" gives 200, "9000" gives 6000, and a missing or non-numeric
        // value gives 1600.
        var chars = int.TryParse(charsText, out var parsedChars) ? Math.Clamp(parsedChars, 200, 6000) : 1600;

        var dir = Path.GetFullPath(outputDirectory);
        Directory.CreateDirectory(dir);

        var shell = provider.GetRequiredService<ShellViewModel>();
        var reading = EnsureReadingComputed(shell);

        // Loosely matches --theme to a category, which supplies the Id, the Label and the
        // ReadingTheme used below.
        var category = MailDraftBuilder.ResolveCategoryFromLoose(themeText);
        var generator = provider.GetRequiredService<JyotishPro.Application.Readings.IJyotishReadingTextGenerator>();
        var engineText = generator.Generate(reading, category.ReadingTheme);
        // The generated reading text and the target character count go to MailDraftBuilder.Build,
        // whose draft reports its own count, bounds and used headings.
        var draft = MailDraftBuilder.Build(engineText, category.Id, chars);

        // 登録済みテンプレートの差し込み項目を置換する
        var mailTemplates = provider.GetRequiredService<IMailTemplateStore>().Load();
        var customerName = shell.IntakeDisplayName;
        // Replaces the {customerName} and {category} placeholders. A null template becomes empty
        // text. With the label "仕事", "{customerName}様 {category}" becomes "サンプル 花子様 仕事".
        string Fill(string s) => (s ?? "").Replace("{customerName}", customerName).Replace("{category}", category.Label);

        var mailExporter = provider.GetRequiredService<IMailReadingPdfExporter>();
        var profile = provider.GetRequiredService<IPractitionerProfileStore>().Load();
        var result = mailExporter.Export(new MailReadingPdfRequest(
            customerName,
            category.Label,
            chars,
            draft.Text,
            Fill(mailTemplates.Greeting),
            Fill(mailTemplates.Closing),
            Fill(mailTemplates.Disclaimer),
            dir,
            profile,
            IsTrialLicense(provider)));

        // WithinBounds is inclusive at both ends. The JSON holds the full draft text next to the
        // PDF outcome.
        var detail = new
        {
            CategoryId = category.Id,
            CategoryLabel = category.Label,
            draft.TargetChars,
            draft.CharCount,
            draft.LowerBound,
            draft.UpperBound,
            WithinBounds = draft.CharCount >= draft.LowerBound && draft.CharCount <= draft.UpperBound,
            UsedHeadingCount = draft.UsedHeadings.Count,
            draft.UsedHeadings,
            DraftText = draft.Text,
            PdfOutputPath = result.OutputPath,
            PdfPageCount = result.PageCount,
            PdfMessage = result.Message
        };

        File.WriteAllText(
            Path.Combine(dir, "mail-draft-result.json"),
            System.Text.Json.JsonSerializer.Serialize(detail, new System.Text.Json.JsonSerializerOptions { WriteIndented = true }),
            System.Text.Encoding.UTF8);

        if (string.IsNullOrEmpty(result.OutputPath))
        {
            Console.Error.WriteLine(result.Message);
            return false;
        }

        return true;
    }

    // 講師キットPDF（--export-lecturer-kit）。本文は命式から毎回組み立てる。level: basic|intermediate（既定basic）。
    private static bool ExportLecturerKitPdf(
        IServiceProvider provider,
        string outputDirectory,
        string? levelText,
        string? birthText,
        string? nameText)
    {
        if (!AppEdition.IsPremium)
        {
            Console.Error.WriteLine("講師キットPDFはプロプレミアム版限定の機能です。");
            return false;
        }

        // "intermediate" and "中級" select Intermediate. Anything else, a missing value included,
        // selects Basic.
        var level = (levelText ?? "").Trim().ToLowerInvariant() switch
        {
            "intermediate" or "中級" => JyotishPro.Application.Operations.LecturerKitLevel.Intermediate,
            _ => JyotishPro.Application.Operations.LecturerKitLevel.Basic
        };

        var dir = Path.GetFullPath(outputDirectory);
        Directory.CreateDirectory(dir);

        var shell = provider.GetRequiredService<ShellViewModel>();
        shell.IntakeDisplayName = "サンプル 花子";
        // Setting "女" here makes the gender mapping below give Female. Only "男" and "女" map to a
        // gender; other values give Unspecified.
        shell.IntakeGenderText = "女";
        shell.SelectedRulesetId = "STANDARD_LAHIRI";
        shell.IntakeYearText = "1990";
        shell.IntakeMonthText = "1";
        shell.IntakeDayText = "15";
        shell.IntakeHourText = "8";
        shell.IntakeMinuteText = "30";
        shell.IntakePrefecture = "東京都";
        shell.IntakeCity = BirthPlaceGazetteer.CitiesIn("東京都").FirstOrDefault() ?? shell.IntakeCity;
        if (!string.IsNullOrWhiteSpace(nameText))
        {
            shell.IntakeDisplayName = nameText.Trim();
        }

        if (!string.IsNullOrWhiteSpace(birthText) && TryParseBirthDate(birthText, out var by, out var bm, out var bd))
        {
            shell.IntakeYearText = by.ToString();
            shell.IntakeMonthText = bm.ToString();
            shell.IntakeDayText = bd.ToString();
        }

        shell.ExecuteCalculateCommand.Execute(null);
        var reading = shell.LastReading;
        if (reading is null)
        {
            Console.Error.WriteLine("対象者の入力（--birth/--name）が不正です。命式を計算できませんでした。");
            return false;
        }

        var masterProvider = provider.GetRequiredService<IJyotishMasterProvider>();
        var steps = JyotishPro.Application.Learning.LecturerKitContentBuilder.BuildSteps(reading, level);
        var exercise = JyotishPro.Application.Learning.LecturerKitContentBuilder.BuildQuiz(reading, masterProvider, level);
        // Intermediate uses the whole glossary, and Basic uses the first ten entries in catalog
        // order.
        var glossaryPool = level == JyotishPro.Application.Operations.LecturerKitLevel.Intermediate
            ? MasterCatalog.Glossary
            : MasterCatalog.Glossary.Take(10).ToList();
        // Each FAQ entry asks the glossary label followed by "とは？" and answers with the entry's
        // value.
        var faq = glossaryPool
            .Select(g => new JyotishPro.Application.Operations.LecturerKitFaqDto(g.Label + "とは？", g.Value))
            .ToList();

        var gender = shell.IntakeGenderText switch
        {
            "男" => FortuneKit.Domain.Gender.Male,
            "女" => FortuneKit.Domain.Gender.Female,
            _ => FortuneKit.Domain.Gender.Unspecified
        };
        // The birth date comes from the calculated reading's BirthData, not from the intake text.
        var birthDate = new DateOnly(reading.Chart.BirthData.Year, reading.Chart.BirthData.Month, reading.Chart.BirthData.Day);

        var exporter = provider.GetRequiredService<ILecturerKitPdfExporter>();
        var profile = provider.GetRequiredService<IPractitionerProfileStore>().Load();
        // The title is fixed. Only the birth date and gender describe the person; no name is
        // passed.
        var result = exporter.Export(new LecturerKitPdfRequest(
            "インド占星術 講師キット",
            birthDate,
            gender,
            level,
            steps,
            faq,
            exercise,
            dir,
            profile,
            IsTrialLicense(provider)));

        // MaskedStepCount counts the steps that have IsMasked set.
        var detail = new
        {
            Level = level.ToString(),
            StepCount = steps.Count,
            MaskedStepCount = steps.Count(s => s.IsMasked),
            QuizCount = exercise.Count,
            FaqCount = faq.Count,
            PdfOutputPath = result.OutputPath,
            PdfPageCount = result.PageCount,
            PdfMessage = result.Message
        };
        File.WriteAllText(
            Path.Combine(dir, "lecturer-kit-pdf-result.json"),
            System.Text.Json.JsonSerializer.Serialize(detail, new System.Text.Json.JsonSerializerOptions { WriteIndented = true }),
            System.Text.Encoding.UTF8);

        if (string.IsNullOrEmpty(result.OutputPath))
        {
            Console.Error.WriteLine(result.Message);
            return false;
        }

        return true;
    }

    // フォローセンターPDF（--export-followup）。顧客台帳全員を走査し、指定月数以内に転機イベントがある顧客への便りをまとめる。
    private static bool ExportFollowUpPdf(IServiceProvider provider, string outputDirectory, string? monthsText)
    {
        // Fills the same placeholders as the mail draft, with {category} fixed to
        // "フォローセンターからのお便り".
        string Fill(string template, string name) =>
            template.Replace("{customerName}", name).Replace("{category}", "フォローセンターからのお便り");

        if (!AppEdition.IsPremium)
        {
            Console.Error.WriteLine("フォローセンターPDFはプロプレミアム版限定の機能です。");
            return false;
        }

        var dir = Path.GetFullPath(outputDirectory);
        Directory.CreateDirectory(dir);
        // --months is clamped to 1..3, so "6" gives 3, and missing input gives 3. dueDate is asOf
        // plus that many months; AddMonths moves a day past the end of a shorter month to its last
        // day.
        var months = int.TryParse(monthsText, out var m) ? Math.Clamp(m, 1, 3) : 3;
        var asOf = DateOnly.FromDateTime(DateTime.Now);
        var dueDate = asOf.AddMonths(months);

        provider.GetRequiredService<InitializeCustomerStoreUseCase>().ExecuteAsync().GetAwaiter().GetResult();
        var customers = provider.GetRequiredService<SearchCustomersUseCase>()
            .ExecuteAsync(new CustomerSearchQuery("", 500, 0))
            .GetAwaiter()
            .GetResult();

        var getCustomer = provider.GetRequiredService<GetCustomerUseCase>();
        var engine = provider.GetRequiredService<IJyotishEngine>();
        var settings = StandardLahiriSettings();
        var mailTemplates = provider.GetRequiredService<IMailTemplateStore>().Load();

        var letters = new List<JyotishPro.Application.Operations.FollowUpLetterInput>();
        var skipped = new List<string>();
        // A per-customer try keeps one customer's failure from stopping the rest. Only customers
        // without resolvable birth data are named in skipped; customers that failed are not
        // listed.
        foreach (var customer in customers)
        {
            try
            {
                var detail = getCustomer.ExecuteAsync(customer.CustomerId).GetAwaiter().GetResult();
                var birth = detail is null ? null : ResolveBirthDataFromDetail(detail);
                if (birth is null)
                {
                    skipped.Add(customer.DisplayName);
                    continue;
                }

                // Customers with no events in the window are left out without a letter and without
                // a skipped entry.
                var events = JyotishFollowUpDetector.Detect(engine, settings,
                    customer.CustomerId, customer.DisplayName, birth, customer.BirthDate, asOf, months);
                if (events.Count == 0)
                {
                    continue;
                }

                // The full reading is calculated only for customers that have events, for their
                // dasha summary.
                var reading = engine.Calculate(birth, settings);
                var dashaSummary = CurrentDashaSummary.Describe(reading.VimshottariTimeline, reading.CurrentGochara.AsOfUtc)
                           ?? "評価基準日はヴィムショッタリ・ダシャーの表示範囲外です。";

                letters.Add(new JyotishPro.Application.Operations.FollowUpLetterInput(
                    customer.CustomerId,
                    customer.DisplayName,
                    dashaSummary,
                    events,
                    Fill(mailTemplates.Greeting, customer.DisplayName),
                    Fill(mailTemplates.Closing, customer.DisplayName)));
            }
            catch
            {
                // 顧客単位の不備は無視し、他顧客の出力を継続する
            }
        }

        var totalEvents = letters.Sum(l => l.Events.Count);

        // The dashboard JSON is written before the PDF export, so it exists even when the export
        // fails. ByKind counts events per Kind across all letters.
        File.WriteAllText(
            Path.Combine(dir, "followup-dashboard-result.json"),
            System.Text.Json.JsonSerializer.Serialize(new
            {
                Today = asOf.ToString("yyyy-MM-dd"),
                ToDate = dueDate.ToString("yyyy-MM-dd"),
                Months = months,
                CustomerCount = customers.Count,
                SkippedCustomerCount = skipped.Count,
                SkippedCustomerNames = skipped,
                FollowUpTargetCount = letters.Count,
                EventCount = totalEvents,
                ByKind = letters.SelectMany(l => l.Events).GroupBy(ev => ev.Kind).ToDictionary(g => g.Key, g => g.Count()),
                Letters = letters
            }, new System.Text.Json.JsonSerializerOptions { WriteIndented = true }),
            System.Text.Encoding.UTF8);

        var centerExporter = provider.GetRequiredService<IFollowUpCenterPdfExporter>();
        var profile = provider.GetRequiredService<IPractitionerProfileStore>().Load();
        // The disclaimer is filled with an empty customer name because it is shared by every
        // letter.
        var result = centerExporter.Export(new JyotishPro.Application.Operations.FollowUpCenterPdfRequest(
            asOf, dueDate, months, customers.Count, letters, skipped,
            Fill(mailTemplates.Disclaimer, ""), dir, profile, IsTrialLicense(provider)));

        File.WriteAllText(
            Path.Combine(dir, "followup-letter-result.json"),
            System.Text.Json.JsonSerializer.Serialize(result, new System.Text.Json.JsonSerializerOptions { WriteIndented = true }),
            System.Text.Encoding.UTF8);

        if (string.IsNullOrEmpty(result.OutputPath))
        {
            Console.Error.WriteLine(result.Message);
            return false;
        }

        return true;
    }

    // 鑑定準備シートPDF（--export-prepsheet）。対象日（既定は今日）の予約を顧客名の完全一致で顧客と紐付ける。
    private static bool ExportPrepSheetPdf(IServiceProvider provider, string outputDirectory, string? dateText)
    {
        if (!AppEdition.IsPremium)
        {
            Console.Error.WriteLine("鑑定準備シートPDFはプロプレミアム版限定の機能です。");
            return false;
        }

        var dir = Path.GetFullPath(outputDirectory);
        Directory.CreateDirectory(dir);

        // Parsed with the invariant culture; today's local date is used when missing or
        // unparsable.
        var targetDate = DateOnly.TryParse(dateText, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedDate)
            ? parsedDate
            : DateOnly.FromDateTime(DateTime.Now);

        // Both stores are initialized before listing appointments and searching customers.
        provider.GetRequiredService<InitializePracticeStoreUseCase>().ExecuteAsync().GetAwaiter().GetResult();
        provider.GetRequiredService<InitializeCustomerStoreUseCase>().ExecuteAsync().GetAwaiter().GetResult();
        // Up to 2000 appointments are read. ScheduledAt is converted to local time before its date
        // is compared with the target date.
        var appointments = provider.GetRequiredService<ListAppointmentsUseCase>()
            .ExecuteAsync(2000)
            .GetAwaiter()
            .GetResult()
            .Where(a => DateOnly.FromDateTime(a.ScheduledAt.LocalDateTime) == targetDate)
            .ToList();

        var customers = provider.GetRequiredService<SearchCustomersUseCase>()
            .ExecuteAsync(new CustomerSearchQuery("", 500, 0))
            .GetAwaiter()
            .GetResult();
        var getCustomer = provider.GetRequiredService<GetCustomerUseCase>();
        var listReadingSessions = provider.GetRequiredService<ListReadingSessionsUseCase>();
        var noteStore = provider.GetRequiredService<JyotishPro.Application.Operations.ICockpitNoteStore>();
        var engine = provider.GetRequiredService<IJyotishEngine>();
        var settings = StandardLahiriSettings();

        var prepInputs = appointments.Select(a =>
        {
            // Matches the trimmed appointment name exactly against customer display names. One
            // match links the customer; several matches set ambiguous and link none; with no match
            // the lookup is null and a sheet is still built.
            var matches = customers.Where(c => c.DisplayName == a.CustomerName.Trim()).ToList();
            var matched = matches.Count == 1 ? matches[0] : null;
            var ambiguous = matches.Count > 1;
            JyotishPro.Application.Operations.PrepSheetContentBuilder.CustomerLookup? lookup = null;
            if (matched is not null)
            {
                var detail = getCustomer.ExecuteAsync(matched.CustomerId).GetAwaiter().GetResult();
                if (detail is not null)
                {
                    lookup = new JyotishPro.Application.Operations.PrepSheetContentBuilder.CustomerLookup(
                        detail.CustomerId,
                        detail.DisplayName,
                        detail.BirthDate,
                        detail.BirthTime,
                        detail.Gender,
                        detail.BirthPlace);
                }
            }

            // The last session is the first entry returned when the listing is limited to 1. The
            // last note is the one with the latest SavedAt.
            var lastSession = matched is null
                ? null
                : listReadingSessions.ExecuteAsync(matched.CustomerId, 1).GetAwaiter().GetResult().FirstOrDefault();
            var lastNote = matched is null
                ? null
                : noteStore.Load(matched.CustomerId).OrderByDescending(note => note.SavedAt).FirstOrDefault();

            return JyotishPro.Application.Operations.PrepSheetContentBuilder.Build(
                engine, settings, a, lookup, targetDate, lastSession, lastNote, ambiguous);
        }).ToList();

        var prepExporter = provider.GetRequiredService<IPrepSheetPdfExporter>();
        var profile = provider.GetRequiredService<IPractitionerProfileStore>().Load();
        var result = prepExporter.Export(new JyotishPro.Application.Operations.PrepSheetPdfRequest(
            targetDate, prepInputs, dir, profile, IsTrialLicense(provider)));

        // AppointmentCount is the number of appointments on the target date.
        File.WriteAllText(
            Path.Combine(dir, "prepsheet-result.json"),
            System.Text.Json.JsonSerializer.Serialize(new
            {
                TargetDate = targetDate.ToString("yyyy-MM-dd"),
                AppointmentCount = appointments.Count,
                result.OutputPath,
                result.PageCount,
                result.Message
            }, new System.Text.Json.JsonSerializerOptions { WriteIndented = true }),
            System.Text.Encoding.UTF8);

        if (string.IsNullOrEmpty(result.OutputPath))
        {
            Console.Error.WriteLine(result.Message);
            return false;
        }

        return true;
    }

    // SNS投稿用カード画像（--export-sns）。--week 指定時は1週間分を出力する。
    private static bool ExportSnsImages(
        IServiceProvider provider,
        string outputDirectory,
        string? dateText,
        string? templateText,
        string? sizeText,
        string? colorText,
        bool week)
    {
        if (!AppEdition.IsPremium)
        {
            Console.Error.WriteLine("SNS投稿素材スタジオはプロプレミアム版限定の機能です。");
            return false;
        }

        var dir = Path.GetFullPath(outputDirectory);
        Directory.CreateDirectory(dir);

        var targetDate = DateOnly.TryParse(dateText, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedDate)
            ? parsedDate
            : DateOnly.FromDateTime(DateTime.Now);

        // Missing input is treated as "1". "2" and its aliases select nine grahas, "3" and its
        // aliases select the month's gochara, and anything else selects today's panchanga.
        var templateKind = (templateText ?? "1").Trim().ToLowerInvariant() switch
        {
            "2" or "nine-grahas" or "grahas" => JyotishPro.Application.Operations.SnsCardTemplateKind.NineGrahas,
            "3" or "month-gochara" or "gochara" => JyotishPro.Application.Operations.SnsCardTemplateKind.MonthGochara,
            _ => JyotishPro.Application.Operations.SnsCardTemplateKind.TodayPanchanga
        };
        // Only "portrait", in any letter case, selects portrait. Any other value selects the
        // standard square.
        var sizeKind = (sizeText ?? "square").Trim().Equals("portrait", StringComparison.OrdinalIgnoreCase)
            ? JyotishPro.Application.Operations.SnsCardSizeKind.Portrait
            : JyotishPro.Application.Operations.SnsCardSizeKind.StandardSquare;
        // "navy" and "kinari" select those themes. Anything else, a missing value included,
        // selects white.
        var colorKind = (colorText ?? "white").Trim().ToLowerInvariant() switch
        {
            "navy" => JyotishPro.Application.Operations.SnsCardColorThemeKind.Navy,
            "kinari" => JyotishPro.Application.Operations.SnsCardColorThemeKind.Kinari,
            _ => JyotishPro.Application.Operations.SnsCardColorThemeKind.White
        };

        var shell = provider.GetRequiredService<ShellViewModel>();
        var reading = EnsureReadingComputed(shell);
        var profile = provider.GetRequiredService<IPractitionerProfileStore>().Load();
        var exporter = provider.GetRequiredService<JyotishPro.Application.Operations.ISnsCardImageExporter>();
        var request = new JyotishPro.Application.Operations.SnsCardExportRequest(
            templateKind, reading, shell.IntakeDisplayName, targetDate, sizeKind, colorKind, profile, dir);

        // With --week, ExportWeek produces several cards; otherwise the single result is wrapped
        // in a one-element array, so the checks below treat both cases alike.
        var results = week
            ? exporter.ExportWeek(request)
            : new[] { exporter.Export(request) };

        File.WriteAllText(
            Path.Combine(dir, "sns-export-result.json"),
            System.Text.Json.JsonSerializer.Serialize(new
            {
                Template = templateKind.ToString(),
                Size = sizeKind.ToString(),
                Color = colorKind.ToString(),
                Week = week,
                Results = results
            }, new System.Text.Json.JsonSerializerOptions { WriteIndented = true }),
            System.Text.Encoding.UTF8);

        // Success needs at least one result and an OutputPath on every result. If one day of a
        // week fails, the others are still written, but the run gets exit code 1 and the failure
        // messages are printed.
        if (results.Count > 0 && results.All(r => !string.IsNullOrEmpty(r.OutputPath)))
        {
            return true;
        }

        foreach (var failed in results.Where(r => string.IsNullOrEmpty(r.OutputPath)))
        {
            Console.Error.WriteLine(failed.Message);
        }

        return false;
    }

    private static void ApplyScreen(ShellViewModel shell, string screen)
    {
        // Lower-cases but does not trim. RenderUi passes trimmed text, while OnStartup passes
        // --open-screen as given. Unknown names fall back to the chart screen, and several aliases
        // share a target: "sns" and "chat" both open the AI screen.
        var normalized = screen.ToLowerInvariant();
        shell.SelectedScreen = normalized switch
        {
            "diagnostics" or "first-run" => AppScreen.FirstRun,
            "activation" or "manual-activation" => AppScreen.Activation,
            "dashboard" => AppScreen.Dashboard,
            "customers" or "customer" => AppScreen.Customers,
            "intake" => AppScreen.Intake,
            "meiban" or "chart" or "board" => AppScreen.Chart,
            "varga" or "details" => AppScreen.Details,
            "timeline" or "dasha" or "dasha-timeline" or "lifetimeline" => AppScreen.Dasha,
            "fortune" => AppScreen.Fortune,
            "comparison" => AppScreen.Comparison,
            "compatibility" => AppScreen.Compatibility,
            "group" => AppScreen.Group,
            "editor" or "reading-editor" => AppScreen.Editor,
            "pdf" => AppScreen.Pdf,
            "practice" or "appointments" => AppScreen.Practice,
            "dictionary" or "tools" or "encyclopedia" => AppScreen.Tools,
            "ruleset-settings" or "rulesetsettings" => AppScreen.RulesetSettings,
            "master-data" or "master" => AppScreen.Master,
            "settings" => AppScreen.Settings,
            "assistant" or "social" or "ai-assistant" or "sns" or "ai" or "chat" => AppScreen.Ai,
            "studio" or "report-studio" => AppScreen.ReportStudio,
            "bunko" or "library" or "library-viewer" => AppScreen.LibraryViewer,
            "cockpit" or "live-cockpit" or "live" => AppScreen.LiveCockpit,
            "mail-pack" or "mail-reading-pack" or "mail" => AppScreen.MailReadingPack,
            "presentation-mode" or "presentation" => AppScreen.PresentationMode,
            "themes" or "lifemap" or "theme-lifemap" => AppScreen.ThemeLifeMap,
            "wealth" or "theme-wealth" => AppScreen.ThemeWealth,
            "health" or "theme-health" => AppScreen.ThemeHealth,
            "relationship" or "theme-relationship" => AppScreen.ThemeRelationship,
            "career" or "theme-career" => AppScreen.ThemeCareer,
            "moving" or "theme-moving" => AppScreen.ThemeMoving,
            _ => AppScreen.Chart
        };
    }

    /// <summary>
    /// Enters a fixed sample person (1985-06-15 12:00 Tokyo) and calculates first, so the assistant
    /// has a reading. The stopwatch measures only the chat send.
    /// </summary>
    private static void RunChatTest(IServiceProvider provider, string path, string question)
    {
        // Creates the report file's folder. The null-forgiving "!" is needed because
        // GetDirectoryName returns null only for a root path.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        var shell = provider.GetRequiredService<ShellViewModel>();
        shell.IntakeDisplayName = "サンプル 花子";
        shell.IntakeThemeText = "総合";
        shell.SelectedRulesetId = "STANDARD_LAHIRI";
        shell.IntakeYearText = "1985";
        shell.IntakeMonthText = "6";
        shell.IntakeDayText = "15";
        shell.IntakeHourText = "12";
        shell.IntakeMinuteText = "0";
        shell.IntakePrefecture = "東京都";
        shell.IntakeCity = JyotishPro.Core.Domain.BirthPlaceGazetteer.CitiesIn("東京都").FirstOrDefault() ?? shell.IntakeCity;
        shell.ExecuteCalculateCommand.Execute(null);

        var sw = System.Diagnostics.Stopwatch.StartNew();
        // ChatInput is set inside the thread-pool task just before the command awaits, so the
        // question and the send happen in that order.
        Task.Run(async () =>
        {
            shell.ChatInput = question;
            await shell.SendChatCommand.ExecuteAsync(null);
        }).GetAwaiter().GetResult();
        sw.Stop();

        // The reply is the last message that is neither from the user nor the welcome text, or
        // "(回答なし)" when there is none.
        var reply = shell.ChatMessages.LastOrDefault(m => !m.IsUser && !m.IsWelcome)?.Text ?? "(回答なし)";
        var host = provider.GetRequiredService<LlamaServerHost>();
        var report = new
        {
            Question = question,
            Answer = reply,
            ElapsedMs = sw.ElapsedMilliseconds,
            ReadingLoaded = shell.LastReading is not null,
            AiAvailable = host.IsAvailable()
        };
        // No encoding argument, so File.WriteAllText writes UTF-8 without a byte-order mark, while
        // helpers that pass Encoding.UTF8 write one.
        File.WriteAllText(path, System.Text.Json.JsonSerializer.Serialize(report, new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
    }

    /// <summary>SNS投稿用の下書き生成をサンプル命式で確認するCLIルート。</summary>
    private static void RunSocialPostTest(IServiceProvider provider, string path)
    {
        // Same sample person as the chat test, with the theme "仕事・転職".
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        var shell = provider.GetRequiredService<ShellViewModel>();
        shell.IntakeDisplayName = "サンプル 花子";
        shell.IntakeThemeText = "仕事・転職";
        shell.SelectedRulesetId = "STANDARD_LAHIRI";
        shell.IntakeYearText = "1985";
        shell.IntakeMonthText = "6";
        shell.IntakeDayText = "15";
        shell.IntakeHourText = "12";
        shell.IntakeMinuteText = "0";
        shell.IntakePrefecture = "東京都";
        shell.IntakeCity = JyotishPro.Core.Domain.BirthPlaceGazetteer.CitiesIn("東京都").FirstOrDefault() ?? shell.IntakeCity;
        shell.ExecuteCalculateCommand.Execute(null);

        var sw = System.Diagnostics.Stopwatch.StartNew();
        Task.Run(async () =>
        {
            await shell.GenerateSocialPostCommand.ExecuteAsync(null);
        }).GetAwaiter().GetResult();
        sw.Stop();

        var host = provider.GetRequiredService<LlamaServerHost>();
        // A null draft becomes "", so Length and Contains work. The two flags record, by ordinal
        // search, whether the draft contains "花子" or "サンプル".
        var draft = shell.SocialPostDraftText ?? "";
        var report = new
        {
            ReadingLoaded = shell.LastReading is not null,
            ElapsedMs = sw.ElapsedMilliseconds,
            AiAvailable = host.IsAvailable(),
            shell.SocialPostStatus,
            SocialPostDraftText = draft,
            DraftLength = draft.Length,
            DraftContainsSampleGivenName = draft.Contains("花子", StringComparison.Ordinal),
            DraftContainsSampleLabel = draft.Contains("サンプル", StringComparison.Ordinal)
        };
        File.WriteAllText(path, System.Text.Json.JsonSerializer.Serialize(report, new System.Text.Json.JsonSerializerOptions { WriteIndented = true }), System.Text.Encoding.UTF8);
    }

    /// <summary>
    /// Builds a minimal reading with a fixed birth record, empty dashas, empty yogas and a Moon as
    /// the only position. The Moon's longitude is the rashi's enum value times 30 plus 15, which
    /// puts it mid-sign: enum value 7 gives 225°. The caller's nakshatra is used for both the Moon
    /// and the panchanga.
    /// </summary>
    private static JyotishPro.Core.Domain.JyotishReading BuildAshtakutaStubReading(
        Rashi moonRashi,
        int nakshatraNo,
        string sanskrit,
        string kana,
        Graha rulingPlanet,
        int pada)
    {
        // アシュタクータ計算は月の宿・ラシ情報のみ参照するため、最小構成のダミー命式を組む。
        var birth = new BirthData(2000, 1, 1, 0, 0, 0, "Asia/Tokyo", 0, 35.0d, 139.0d, "テスト");
        var chartSettings = new ChartSettings("TEST", AyanamsaType.Lahiri, Core.Domain.NodeType.True, HouseSystem.WholeSign, false, Core.Domain.ChartStyle.NorthIndian, Core.Domain.DashaDisplayDepth.Maha, false);
        var birthChart = new BirthChart(birth, chartSettings, HouseSystem.WholeSign, 0d, Rashi.Mesha, 0d, Enum.GetValues<Rashi>().ToList());
        var nakshatra = new Nakshatra(nakshatraNo, sanskrit, kana, rulingPlanet, pada);
        var moon = new GrahaPosition(Graha.Moon, (int)moonRashi * 30.0d + 15.0d, moonRashi, 15.0d, nakshatra, false, false, 13.0d);
        var timeline = new DashaTimeline(Array.Empty<JyotishPro.Core.Domain.DashaPeriod>(), 0d);
        var gochara = new GocharaSnapshot(DateTimeOffset.UtcNow, Array.Empty<GocharaTransit>());
        var sadeSati = new SadeSatiStatus(false, SadeSatiPhase.None, null, null, null, null);
        var panchanga = new Panchanga(DateTimeOffset.UtcNow, 1, "", nakshatra, 1, "", 1, "", DayOfWeek.Sunday);
        return new JyotishPro.Core.Domain.JyotishReading(
            birthChart,
            new[] { moon },
            new Dictionary<JyotishPro.Core.Domain.VargaChart, IReadOnlyList<GrahaPosition>>(),
            Array.Empty<Dignity>(),
            Array.Empty<GrahaDrishti>(),
            timeline,
            gochara,
            sadeSati,
            Array.Empty<Yoga>(),
            panchanga);
    }

    /// <summary>
    /// The comparison is strict, so a difference exactly equal to the tolerance fails. 154.75
    /// against 154.703889 differs by about 0.046, which passes 0.1.
    /// </summary>
    private static bool NearDeg(double actual, double expected, double toleranceDeg)
    {
        return Math.Abs(actual - expected) < toleranceDeg;
    }

    /// <summary>
    /// Runs checks in a set order: capture startup state, probe trial limits, start work, activate,
    /// calculate the sample twice, check golden values and a known ashtakuta pair, compute
    /// fortunes, create a customer, compute compatibility, query the dictionary, probe birth-data
    /// following. It writes a PASS/FAIL JSON report.
    /// </summary>
    private static void RunSelfTest(IServiceProvider provider, string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        var shell = provider.GetRequiredService<ShellViewModel>();
        var engine = provider.GetRequiredService<IJyotishEngine>();
        var master = provider.GetRequiredService<IJyotishMasterProvider>();
        var masterIntegrity = engine.VerifyMaster();
        // Counts the .csv resources embedded in the master provider's assembly.
        var embeddedCsvCount = master.GetType().Assembly.GetManifestResourceNames().Count(n => n.EndsWith(".csv", StringComparison.OrdinalIgnoreCase));
        var initialTitle = shell.CurrentScreenTitle;
        var initialLocked = shell.IsLocked;
        var initialNav = shell.IsNavigationEnabled;
        var initialTrial = shell.IsTrial;

        // The trial probe runs before StartWork and before activation is forced, so it sees the
        // startup state. It restores that state itself.
        var trialProbe = ProbeTrialRestrictions(shell);

        shell.StartWorkCommand.Execute(null);
        // Activation stays forced on for the rest of the test so that full-edition features are
        // reachable.
        shell.IsActivated = true;
        shell.IntakeDisplayName = "サンプル 花子";
        shell.IntakeThemeText = "総合";
        shell.SelectedRulesetId = "STANDARD_LAHIRI";
        shell.IntakeYearText = "1985";
        shell.IntakeMonthText = "6";
        shell.IntakeDayText = "15";
        shell.IntakeHourText = "12";
        shell.IntakeMinuteText = "0";
        shell.IntakePrefecture = "東京都";
        shell.IntakeCity = JyotishPro.Core.Domain.BirthPlaceGazetteer.CitiesIn("東京都").FirstOrDefault() ?? shell.IntakeCity;
        shell.ExecuteCalculateCommand.Execute(null);

        // Calculates twice with identical input. The two readings must agree exactly on the
        // ascendant longitude, the number of maha periods, and the first period's lord and start.
        var firstReading = shell.LastReading;
        shell.ExecuteCalculateCommand.Execute(null);
        var secondReading = shell.LastReading;
        var deterministicOk = firstReading is not null && secondReading is not null
            && firstReading.Chart.AscendantSiderealLongitude == secondReading.Chart.AscendantSiderealLongitude
            && firstReading.VimshottariTimeline.MahaDashaPeriods.Count == secondReading.VimshottariTimeline.MahaDashaPeriods.Count
            && firstReading.VimshottariTimeline.MahaDashaPeriods[0].Lord == secondReading.VimshottariTimeline.MahaDashaPeriods[0].Lord
            && firstReading.VimshottariTimeline.MahaDashaPeriods[0].StartUtc == secondReading.VimshottariTimeline.MahaDashaPeriods[0].StartUtc;

        // Golden values for the 1985-06-15 12:00 Tokyo sample: ascendant in Kanya at 154.703889
        // ±0.1°, Sun in Mithuna in nakshatra 5, Moon in Mesha in nakshatra 2. Changing the engine,
        // the ephemeris or the sample input changes these.
        var reading = shell.LastReading;
        var preview = shell.PreviewText;
        var sun = reading?.Positions.FirstOrDefault(p => p.Graha == Graha.Sun);
        var moon = reading?.Positions.FirstOrDefault(p => p.Graha == Graha.Moon);

        // 固定データ期待値テスト（サンプル 花子の命式）
        var baseExpectedOk = reading is not null
                             && sun is not null
                             && moon is not null
                             && reading.Chart.AscendantRashi == Rashi.Kanya
                             && NearDeg(reading.Chart.AscendantSiderealLongitude, 154.703889, 0.1)
                             && sun.Rashi == Rashi.Mithuna
                             && sun.Nakshatra.Number == 5
                             && moon.Rashi == Rashi.Mesha
                             && moon.Nakshatra.Number == 2;

        // アシュタクータの既知値検算（Ashvini/Mesha と Anuradha/Vrishchika）
        var ashtakuta = engine.ComputeAshtakuta(
            BuildAshtakutaStubReading(
                Rashi.Mesha, 1, "Ashvini", "アシュヴィニー", Graha.Ketu, 1),
            BuildAshtakutaStubReading(
                Rashi.Vrishchika, 17, "Anuradha", "アヌラーダー", Graha.Saturn, 1));
        // The stub pair built above must score 31.5 points, within 0.001, out of a maximum of 36.
        var ashtakutaExpectedOk = Math.Abs(ashtakuta.TotalPoints - 31.5) < 0.001 && ashtakuta.MaxPoints == 36;

        shell.ComputeAnnualFortuneCommand.Execute(null);
        // Each fortune text must be non-blank and must not contain "エラー".
        var annualExpectedOk = !string.IsNullOrWhiteSpace(shell.AnnualFortuneText)
                               && !shell.AnnualFortuneText.Contains("エラー", StringComparison.Ordinal);
        shell.ComputeMonthlyFortuneCommand.Execute(null);
        var monthlyExpectedOk = !string.IsNullOrWhiteSpace(shell.MonthlyFortuneText)
                                && !shell.MonthlyFortuneText.Contains("エラー", StringComparison.Ordinal);
        shell.ComputeDailyFortuneCommand.Execute(null);
        var dailyExpectedOk = !string.IsNullOrWhiteSpace(shell.DailyFortuneText)
                              && !shell.DailyFortuneText.Contains("エラー", StringComparison.Ordinal);
        // Recorded in the report but not part of the pass condition.
        var rulesetRowCount = shell.RulesetComparisonRows.Count;

        // 顧客作成
        var originalName = shell.IntakeDisplayName;
        // CreateCustomerCommand takes the name from IntakeDisplayName here, so the sample name is
        // set and then restored.
        shell.IntakeDisplayName = "サンプル 次郎";
        shell.CreateCustomerCommand.Execute(null);
        shell.IntakeDisplayName = originalName;
        var customerCount = shell.Customers.Count;

        var compatibilityExpected = shell.ComputeOneToOneCompatibility();
        var kutaRowCount = shell.KutaRows.Count;

        var nakshatraCount = shell.Dictionary.FilteredNakshatras.Count;
        // The dictionary is searched and then reset to empty text, so later readers see the full
        // list. The pass condition requires 108 nakshatras in total.
        shell.Dictionary.NakshatraSearchText = "アシュヴィニー";
        var nakshatraSearchCount = shell.Dictionary.FilteredNakshatras.Count;
        shell.Dictionary.NakshatraSearchText = "";
        var yogaCount = shell.Dictionary.FilteredYogas.Count;
        var birthDataFollowsCustomer = ProbeBirthDataFollowsCustomer(shell);

        // Every listed check must hold. Row counts, the customer count and the yoga count are
        // reported only.
        var passed = masterIntegrity.IsValid
                     && deterministicOk
                     && baseExpectedOk
                     && ashtakutaExpectedOk
                     && annualExpectedOk
                     && monthlyExpectedOk
                     && dailyExpectedOk
                     && compatibilityExpected
                     && nakshatraCount == 108
                     && trialProbe.RestrictsToFourScreens
                     && trialProbe.ClampsToTrialWindow
                     && birthDataFollowsCustomer;

        var firstMahaDasha = firstReading?.VimshottariTimeline.MahaDashaPeriods.FirstOrDefault();

        // ReadingSectionCount counts "【" by splitting: "【A】x【B】y" splits into three parts, giving
        // 2. ReadingPreviewHead is the first 48 characters of the preview.
        var result = new
        {
            Result = passed ? "PASS" : "FAIL",
            BirthDataFollowsCustomer = birthDataFollowsCustomer,
            IsTrialAtStartup = initialTrial,
            TrialProductName = trialProbe.ProductName,
            TrialIsLocked = trialProbe.IsLocked,
            TrialNavEnabled = trialProbe.NavEnabled,
            TrialNavCount = trialProbe.NavCount,
            TrialNavScreens = trialProbe.NavScreens,
            TrialRestrictsToFourScreens = trialProbe.RestrictsToFourScreens,
            TrialClampsBirthYearMonthToJan1990 = trialProbe.ClampsToTrialWindow,
            FullEditionNavCount = trialProbe.FullEditionNavCount,
            RestoresFullNavListAfterActivation = trialProbe.RestoresFullNavList,
            ProductName = shell.ProductName,
            CurrentScreenTitle = shell.CurrentScreenTitle,
            RecommendedAiMode = shell.RecommendedAiMode,
            LicenseState = shell.LicenseState,
            NavCount = shell.NavItems.Count,
            DiagnosticsCount = shell.DiagnosticsLines.Count,
            ProductNameHasOnlyPublicTitle = shell.ProductName == "インド占星術プロ鑑定ソフト",
            MasterValid = masterIntegrity.IsValid,
            CsvFileCount = embeddedCsvCount,
            NakshatraPadaCount = masterIntegrity.NakshatraPadaCount,
            DignityRowCount = masterIntegrity.DignityRowCount,
            FriendshipRowCount = masterIntegrity.FriendshipRowCount,
            YogaConditionCount = masterIntegrity.YogaConditionCount,
            MasterIssues = masterIntegrity.Issues,
            MasterIntegritySummary = shell.MasterIntegritySummary,
            RashiMasterCount = master.RashiMasters.Count,
            HouseMasterCount = master.HouseMasters.Count,
            GrahaMasterCount = master.GrahaMasters.Count,
            DashaLordThemeCount = master.DashaLordThemes.Count,
            BirthPlaceCount = master.BirthPlaces.Count,
            StartupScreen = initialTitle,
            StartupIsLocked = initialLocked,
            StartupNavEnabled = initialNav,
            ScreenAfterCalculate = shell.CurrentScreenTitle,
            ReadingExecuted = reading is not null && !string.IsNullOrEmpty(preview),
            AscendantRashi = reading?.Chart.AscendantRashi.ToString(),
            AscendantSiderealLongitude = reading?.Chart.AscendantSiderealLongitude,
            GoldenCalculationMatches = baseExpectedOk,
            DashaDeterministic = deterministicOk,
            FirstMahaDashaLord = firstMahaDasha?.Lord.ToString(),
            FirstMahaDashaStartUtc = firstMahaDasha?.StartUtc,
            AshtakutaKnownValueMatches = ashtakutaExpectedOk,
            AshtakutaKnownTotalPoints = ashtakuta.TotalPoints,
            AshtakutaKnownMaxPoints = ashtakuta.MaxPoints,
            ReadingLength = (preview ?? string.Empty).Length,
            ReadingSectionCount = (preview ?? string.Empty).Split('【').Length - 1,
            ReadingPreviewHead = (preview ?? string.Empty).Length > 48 ? preview![..48] : preview,
            AnnualFortuneOk = annualExpectedOk,
            MonthlyFortuneOk = monthlyExpectedOk,
            DailyFortuneOk = dailyExpectedOk,
            RulesetComparisonRowCount = rulesetRowCount,
            CustomerCountAfterCreate = customerCount,
            CompatibilityWorked = compatibilityExpected,
            CompatibilityKutaCount = kutaRowCount,
            CompatibilitySummary = shell.CompatibilitySummary,
            DictionaryNakshatraTotalCount = nakshatraCount,
            DictionaryNakshatraFilteredAfterSearch = nakshatraSearchCount,
            DictionaryYogaTotalCount = yogaCount
        };

        // Written without an encoding argument, as in the chat test, so no byte-order mark.
        File.WriteAllText(path, System.Text.Json.JsonSerializer.Serialize(result, new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
    }

    // 体験版（未アクティベート）でナビゲーションと生年月日が制限されることを検査する。
    private sealed record TrialProbeResult(
        string ProductName,
        bool IsLocked,
        bool NavEnabled,
        int NavCount,
        string NavScreens,
        bool RestrictsToFourScreens,
        bool ClampsToTrialWindow,
        int FullEditionNavCount,
        bool RestoresFullNavList);

    /// <summary>
    /// Saves the fields it touches and restores them in finally. Activation is switched on to
    /// record the full navigation count, then off to see the trial navigation, where exactly four
    /// items are expected. Then a 1985-06-15 birth is entered, and the trial calculation is
    /// expected to use 1990-01.
    /// </summary>
    private static TrialProbeResult ProbeTrialRestrictions(ShellViewModel shell)
    {
        var originalActivated = shell.IsActivated;
        var originalYear = shell.IntakeYearText;
        var originalMonth = shell.IntakeMonthText;
        var originalDay = shell.IntakeDayText;
        var originalHour = shell.IntakeHourText;
        var originalMinute = shell.IntakeMinuteText;
        var originalScreen = shell.SelectedScreen;
        try
        {
            shell.IsActivated = true;
            var fullEditionNavCount = shell.NavItems.Count;

            shell.IsActivated = false;
            var freeNavCount = shell.NavItems.Count;
            var freeNavScreens = string.Join("/", shell.NavItems.Select(n => n.Screen));
            var title = shell.ProductName;
            var locked = shell.IsLocked;
            var navEnabled = shell.IsNavigationEnabled;
            var restrictsToFourScreens = freeNavCount == 4;

            shell.IntakeYearText = "1985";
            shell.IntakeMonthText = "6";
            shell.IntakeDayText = "15";
            shell.IntakeHourText = "12";
            shell.IntakeMinuteText = "0";
            shell.ExecuteCalculateCommand.Execute(null);
            var reading = shell.LastReading;
            // Checks only year and month, not the day.
            var clampsToTrialWindow = reading is not null
                                      && reading.Chart.BirthData.Year == 1990
                                      && reading.Chart.BirthData.Month == 1;

            shell.IsActivated = true;
            // Switching activation back on must bring back the same navigation count as at the
            // start of the probe.
            var restoresFullNavList = shell.NavItems.Count == fullEditionNavCount;

            return new TrialProbeResult(
                title,
                locked,
                navEnabled,
                freeNavCount,
                freeNavScreens,
                restrictsToFourScreens,
                clampsToTrialWindow,
                fullEditionNavCount,
                restoresFullNavList);
        }
        finally
        {
            // Restores the intake texts, then activation, then the screen. The reading computed
            // here stays in LastReading; RunSelfTest recalculates afterwards.
            shell.IntakeYearText = originalYear;
            shell.IntakeMonthText = originalMonth;
            shell.IntakeDayText = originalDay;
            shell.IntakeHourText = originalHour;
            shell.IntakeMinuteText = originalMinute;
            shell.IsActivated = originalActivated;
            shell.SelectedScreen = originalScreen;
        }
    }

    // 顧客を選び替えたとき、出生データが選択中の顧客に追従することを検査する。
    private static bool ProbeBirthDataFollowsCustomer(ShellViewModel shell)
    {
        // Adds two in-memory customers, switches between them and checks that the intake fields
        // follow the selection.
        var originalCustomer = shell.SelectedCustomer;
        var hokkaidoCities = BirthPlaceGazetteer.CitiesIn("北海道");
        var okinawaCities = BirthPlaceGazetteer.CitiesIn("沖縄県");
        // Uses the second Hokkaido city and the first Okinawa city, so it needs at least two and
        // one. With fewer it returns false, which fails the self-test.
        if (hokkaidoCities.Count < 2 || okinawaCities.Count == 0)
        {
            return false;
        }

        // Items are added directly to Customers. A has 06:45, and B has no birth time. The place
        // labels use "prefecture city" with an ASCII space.
        var customerA = new CustomerListItem("PROBE-A", "確認 A", "", new DateOnly(1970, 3, 4), new TimeOnly(6, 45), "女", $"北海道 {hokkaidoCities[1]}", "未実行");
        var customerB = new CustomerListItem("PROBE-B", "確認 B", "", new DateOnly(1980, 7, 8), null, "男", $"沖縄県 {okinawaCities[0]}", "未実行");
        shell.Customers.Add(customerA);
        shell.Customers.Add(customerB);
        try
        {
            shell.SelectedCustomer = customerA;
            var aligned = shell.IntakeHourText == "6"
                          && shell.IntakeMinuteText == "45"
                          && shell.IntakePrefecture == "北海道"
                          && shell.IntakeCity == hokkaidoCities[1];

            shell.SelectedCustomer = customerB;
            // B has no time, so the fields must show 12 and 0, replacing A's values rather than
            // keeping them.
            var overwritten = shell.IntakeHourText == "12"
                              && shell.IntakeMinuteText == "0"
                              && shell.IntakePrefecture == "沖縄県"
                              && shell.IntakeCity == okinawaCities[0];

            // A→B→Aと戻したときにAの値へ戻ること
            shell.SelectedCustomer = customerA;
            // Switching back to A must bring back A's place and hour.
            var restoredFromDataB = shell.IntakePrefecture == "北海道"
                                    && shell.IntakeCity == hokkaidoCities[1]
                                    && shell.IntakeHourText == "6";

            // The snapshot label joins prefecture and city without a space, the form
            // ResolveBirthDataFromDetail produces.
            var resolved = ShellViewModel.ResolvePlaceFromSnapshot("沖縄県" + okinawaCities[0]);
            var snapshotFallbackResolvable = resolved is not null
                                             && resolved.Prefecture == "沖縄県"
                                             && resolved.Name == okinawaCities[0];

            return aligned && overwritten && restoredFromDataB && snapshotFallbackResolvable;
        }
        finally
        {
            // Removes both probe items and restores the original selection even when a check
            // throws.
            shell.Customers.Remove(customerA);
            shell.Customers.Remove(customerB);
            shell.SelectedCustomer = originalCustomer;
        }
    }
}
