/*
 * Activates with a token or a token file (--license-activate and the Activation screen).
 */
namespace FortuneKit.Licensing;

/// <summary>ライセンストークン（文字列またはファイル）で認証する。</summary>
public sealed class ActivateLicenseUseCase(ILicenseManager licenseManager)
{
    public LicenseStatus Execute(string tokenOrPath) => licenseManager.Activate(tokenOrPath);
}
