/*
 * Gives each screen a distinct integer-backed value, with FirstRun as the zero default and every
 * later member numbered in declaration order.
 */
namespace JyotishPro.Presentation.Navigation;

/// <summary>
/// Every screen the JyotishPro app can show. Cross-platform ViewModels
/// fire <see cref="AppShellViewModel.NavigationRequested"/> with one of
/// these values; each platform's shell is responsible for visually
/// switching between hosted views.
///
/// <para>
/// This intentionally mirrors the macOS Studio tabs, with two top-level
/// flows (First-run, Activation) prepended so the same screen-switch logic
/// covers the entire onboarding funnel.
/// </para>
/// </summary>
public enum AppScreen
{
    /// <summary>
    /// FirstRun is pinned to 0, so default(AppScreen) and any unassigned AppScreen field both mean
    /// FirstRun.
    /// </summary>
    FirstRun = 0,
    /// <summary>
    /// Members after FirstRun take consecutive values: Activation is 1, Dashboard 2, and so on.
    /// Inserting or reordering a member shifts the number of every member after it.
    /// </summary>
    Activation,
    Dashboard,
    Customers,
    Intake,
    Chart,
    Details,
    Dasha,
    Fortune,
    Comparison,
    Compatibility,
    Group,
    Editor,
    Pdf,
    Practice,
    Tools,
    RulesetSettings,
    Master,
    Settings,
    /// <summary>
    /// Ai ends this run at 19. The documented members that follow continue the count, from
    /// ReportStudio at 20 to ThemeMoving at 30.
    /// </summary>
    Ai,
    /// <summary>
    /// Section-by-section read-only assembly of an already-rendered
    /// report envelope.
    /// </summary>
    ReportStudio,
    /// <summary>
    /// Read-only corpus catalogue + passage viewer.
    /// </summary>
    LibraryViewer,
    /// <summary>
    /// Read-only Live Practice counter.
    /// </summary>
    LiveCockpit,
    /// <summary>
    /// Operator-reviewed Mail-ready Reading Pack.
    /// </summary>
    MailReadingPack,
    /// <summary>
    /// Back-of-house projector / session-screen cue feed.
    /// </summary>
    PresentationMode,
    /// <summary>
    /// Reading-only theme hub for the product upgrade family.
    /// Each theme reuses one existing screen without
    /// reimplementing its math.
    /// </summary>
    ThemeLifeMap,
    /// <inheritdoc cref="ThemeLifeMap" />
    ThemeWealth,
    /// <inheritdoc cref="ThemeLifeMap" />
    ThemeHealth,
    /// <inheritdoc cref="ThemeLifeMap" />
    ThemeRelationship,
    /// <inheritdoc cref="ThemeLifeMap" />
    ThemeCareer,
    /// <inheritdoc cref="ThemeLifeMap" />
    ThemeMoving
}
