/*
 * Makes the request code for this machine that the customer sends to the vendor (--license-request).
 */
namespace FortuneKit.Licensing;

/// <summary>手動アクティベーション用の要求コードを作る。</summary>
public sealed class CreateManualActivationRequestUseCase(ILicenseService licenseService)
{
    public ManualActivationRequestResult Execute(string productCode, string machineDescriptor) =>
        new(licenseService.CreateRequestCode(productCode, machineDescriptor));
}
