/*
 * Decides the start screen: the first run goes to the diagnostics screen and is recorded as done,
 * so later runs skip it; a later run goes to the activation screen when the product is not
 * activated and the app allows no trial use, and to the dashboard otherwise.
 */
using FortuneKit.Licensing;

namespace FortuneKit.Application.Startup;

/// <summary>起動状態とライセンス状態から起動時の遷移先を決める。</summary>
public sealed class GetStartupRouteUseCase(IAppStateStore appState, ILicenseManager licenseManager)
{
    public StartupRoute Execute(bool allowTrialUsage)
    {
        if (!appState.GetFirstRunCompleted())
        {
            appState.SetFirstRunCompleted(true);
            return StartupRoute.Diagnostics;
        }

        return allowTrialUsage || licenseManager.GetStatus().IsActivated
            ? StartupRoute.Dashboard
            : StartupRoute.Activation;
    }
}
