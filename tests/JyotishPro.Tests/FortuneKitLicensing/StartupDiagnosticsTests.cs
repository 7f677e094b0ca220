/*
 * First-run diagnostics, app state persistence, start-up routing and the Gregorian calendar switch.
 */
using System.Globalization;
using FortuneKit.Application.Startup;
using FortuneKit.Diagnostics;
using FortuneKit.Licensing;

namespace JyotishPro.Tests;

/// <summary>
/// Tests the environment report from a first run, the JSON app state, the choice of start-up screen
/// and the switch of the current culture to the Gregorian calendar. Diagnostics are checked once
/// against the real machine by the form of each line, and then against a fake probe where only
/// memory and core count vary. The routing test shares one state file across three use-case
/// instances, so the result of each call depends on the calls made before it.
/// </summary>
public sealed class StartupDiagnosticsTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("fkstartup").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    /// <summary>
    /// Only memory and core count come from the test. The OS, runtime and free disk (10 &lt;&lt; 30
    /// = 10,737,418,240 bytes) are fixed.
    /// </summary>
    private sealed record FakeProbe(long TotalMemoryBytes, int ProcessorCount) : IEnvironmentProbe
    {
        public string OsDescription => "TestOS";
        public long FreeDiskBytes => 10L << 30;
        public string RuntimeDescription => ".NET test";
    }

    [Fact]
    public void DiagnosticsDescribeThisMachine()
    {
        // On a real machine only the line prefixes and the CPU line can be checked, because the
        // other values change from machine to machine.
        var report = new RunFirstDiagnosticsUseCase(new DiagnosticsService(new SystemEnvironmentProbe("JyotishProTest"))).Execute();
        Assert.Contains(report.Lines, l => l.StartsWith("OS: ") && l.Length > 4);
        Assert.Contains($"CPU: {Environment.ProcessorCount} 論理コア", report.Lines);
        Assert.Contains(report.Lines, l => l.StartsWith("空きディスク: "));
        Assert.Contains(report.Lines, l => l.StartsWith(".NET: ") && l.Contains(".NET"));
        Assert.Contains(report.RecommendedAiMode, new[] { DiagnosticsService.LocalAiMode, DiagnosticsService.OfflineMode });
    }

    [Theory]
    [InlineData(8, 4, true)]
    [InlineData(16, 2, false)]
    [InlineData(4, 8, false)]
    public void RecommendsLocalAiOnlyWithEnoughMemoryAndCores(int gib, int cores, bool local)
    {
        // Shifting the GiB count left by 30 gives bytes, for example 8 << 30 = 8,589,934,592.
        // Local AI is recommended only for 8 GiB with 4 cores: extra memory with 2 cores, or extra
        // cores with 4 GiB, both give offline mode.
        var report = new DiagnosticsService(new FakeProbe((long)gib << 30, cores)).Run();
        Assert.Equal(local ? DiagnosticsService.LocalAiMode : DiagnosticsService.OfflineMode, report.RecommendedAiMode);
        Assert.Contains($"メモリ: {gib:F1} GB", report.Lines);
    }

    [Fact]
    public void AppStateIsSavedAndLoaded()
    {
        // The "sub" folder does not exist yet, so saving must create it. Before any save, the
        // folder reads as null and "ask each time" reads as true.
        var path = Path.Combine(_dir, "sub", "app-state.json");
        var store = new JsonAppStateStore(path);
        Assert.Null(store.GetLastPdfFolder());
        Assert.True(store.GetAskPdfLocationEachTime());

        store.SetLastPdfFolder("/tmp/pdfs");
        store.SetAskPdfLocationEachTime(false);
        // A second store on the same path can only see the values through the saved file.
        var reloaded = new JsonAppStateStore(path);
        Assert.Equal("/tmp/pdfs", reloaded.GetLastPdfFolder());
        Assert.False(reloaded.GetAskPdfLocationEachTime());
    }

    [Fact]
    public void FirstRunGoesToDiagnosticsAndLaterRunsByLicence()
    {
        var path = Path.Combine(_dir, "app-state.json");
        // A freshly made random P-256 key has no token signed for it, and no token file exists, so
        // this licence is never activated.
        var key = System.Security.Cryptography.ECDsa.Create(System.Security.Cryptography.ECCurve.NamedCurves.nistP256);
        var licence = new LicenseManager(new LicenseService(), key.ExportSubjectPublicKeyInfoPem(), Path.Combine(_dir, "license.token"), null);

        // The first call records that the first run has happened, so the second store on the same
        // path routes to Dashboard. With the argument false and no activated licence, the route
        // becomes Activation.
        Assert.Equal(StartupRoute.Diagnostics, new GetStartupRouteUseCase(new JsonAppStateStore(path), licence).Execute(true));
        Assert.Equal(StartupRoute.Dashboard, new GetStartupRouteUseCase(new JsonAppStateStore(path), licence).Execute(true));
        Assert.Equal(StartupRoute.Activation, new GetStartupRouteUseCase(new JsonAppStateStore(path), licence).Execute(false));
    }

    [Fact]
    public void EnsureGregorianCalendarReplacesEraCalendar()
    {
        var original = CultureInfo.CurrentCulture;
        try
        {
            var japanese = new CultureInfo("ja-JP");
            // The ja-JP culture is given the Japanese era calendar, so the call has an era
            // calendar to replace.
            japanese.DateTimeFormat.Calendar = new JapaneseCalendar();
            CultureInfo.CurrentCulture = japanese;

            AppCulture.EnsureGregorianCalendar();

            Assert.IsType<GregorianCalendar>(CultureInfo.CurrentCulture.DateTimeFormat.Calendar);
            Assert.Equal("ja-JP", CultureInfo.CurrentCulture.Name);
            // The year must come out as 2019 in the ja-JP culture, which shows that the culture
            // name was kept and only the calendar was changed.
            Assert.StartsWith("2019", new DateTime(2019, 5, 1).ToString("yyyy/MM/dd", CultureInfo.CurrentCulture));
        }
        finally
        {
            // Both the current culture and the default for new threads are restored, so the change
            // does not carry over into other tests.
            CultureInfo.CurrentCulture = original;
            CultureInfo.DefaultThreadCurrentCulture = null;
        }
    }
}
