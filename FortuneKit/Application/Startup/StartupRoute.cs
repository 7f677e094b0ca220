/*
 * Where the shell goes at start-up (NavigateToDiagnostics / NavigateToActivation / NavigateToDashboard).
 */
namespace FortuneKit.Application.Startup;

/// <summary>起動時の遷移先。</summary>
public enum StartupRoute
{
    /// <summary>初回起動：自動診断画面。</summary>
    Diagnostics,

    /// <summary>未認証で体験利用を認めない：認証画面。</summary>
    Activation,

    /// <summary>通常：ダッシュボード。</summary>
    Dashboard,
}
