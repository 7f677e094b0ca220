/*
 * Reads the current licence state (trial unless a stored token verifies).
 */
namespace FortuneKit.Licensing;

/// <summary>現在のライセンス状態を返す。</summary>
public sealed class GetLicenseStatusUseCase(ILicenseManager licenseManager)
{
    public LicenseStatus Execute() => licenseManager.GetStatus();
}
