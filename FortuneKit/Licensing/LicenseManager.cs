/*
 * Checks licence tokens against the product's public key (PEM, P-256) and keeps the activated token
 * at tokenPath. A token bound to a request must match the request code of this machine (the
 * descriptor given, or "MachineName|UserName" as the --license-request mode uses); a batch licence
 * (no request) is accepted on any machine. With no valid stored token the product is a trial.
 * The stored token is verified again on every status read, so an edited file falls back to trial.
 */
using System.Security.Cryptography;

namespace FortuneKit.Licensing;

/// <summary>公開鍵でトークンを検証し、認証済みトークンを保存するライセンス管理。</summary>
public sealed class LicenseManager : ILicenseManager
{
    private readonly ILicenseService _service;
    private readonly ECDsa _publicKey = ECDsa.Create();
    private readonly string _tokenPath;
    private readonly string _machineDescriptor;

    /// <param name="machineDescriptor">この端末の記述子。null なら「マシン名|ユーザー名」。</param>
    public LicenseManager(ILicenseService service, string publicKeyPem, string tokenPath, string? machineDescriptor)
    {
        _service = service;
        _publicKey.ImportFromPem(publicKeyPem);
        _tokenPath = tokenPath;
        _machineDescriptor = machineDescriptor ?? Environment.MachineName + "|" + Environment.UserName;
    }

    public LicenseStatus GetStatus() => File.Exists(_tokenPath)
        ? Evaluate(File.ReadAllText(_tokenPath))
        : LicenseStatus.Trial("体験版（ライセンス未認証）");

    public LicenseStatus Activate(string tokenOrPath)
    {
        string token;
        try
        {
            token = File.Exists(tokenOrPath) ? File.ReadAllText(tokenOrPath) : tokenOrPath;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return LicenseStatus.Trial("ライセンスファイルを読み込めません: " + ex.Message);
        }

        var status = Evaluate(token);
        if (status.IsActivated)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_tokenPath))!);
            File.WriteAllText(_tokenPath, token.Trim());
        }

        return status;
    }

    private LicenseStatus Evaluate(string token)
    {
        var payload = _service.Verify(token, _publicKey);
        if (payload is null)
        {
            return LicenseStatus.Trial("ライセンスの署名を確認できません（体験版）。");
        }

        if (payload.Request is not null && payload.Request != _service.CreateRequestCode(payload.Product, _machineDescriptor))
        {
            return LicenseStatus.Trial("このPC向けに発行されたライセンスではありません（体験版）。");
        }

        return new LicenseStatus(true, payload.Product,
            $"認証済み（{payload.Serial ?? payload.Request} / {payload.Reason} / 発行 {payload.IssuedAt:yyyy-MM-dd}）");
    }
}
