/*
 * Request code: "<product>.<first 10 bytes of SHA-256 of the machine descriptor, hex>", so the
 * machine name and user name are not sent in the clear. Token: base64url(JSON payload) "."
 * base64url(ECDSA P-256 / SHA-256 signature of the payload bytes, IEEE P1363 form).
 */
using System.Buffers.Text;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace FortuneKit.Licensing;

/// <summary>要求コード・署名付きライセンストークンの既定実装。</summary>
public sealed class LicenseService : ILicenseService
{
    public string CreateRequestCode(string productCode, string machineDescriptor) =>
        productCode + "." + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(machineDescriptor)), 0, 10);

    public string Sign(LicenseTokenPayload payload, ECDsa privateKey)
    {
        var body = JsonSerializer.SerializeToUtf8Bytes(payload);
        return Base64Url.EncodeToString(body) + "." + Base64Url.EncodeToString(privateKey.SignData(body, HashAlgorithmName.SHA256));
    }

    public LicenseTokenPayload? Verify(string token, ECDsa publicKey)
    {
        var parts = token.Trim().Split('.');
        if (parts.Length != 2 || !Base64Url.IsValid(parts[0]) || !Base64Url.IsValid(parts[1]))
        {
            return null;
        }

        var body = Base64Url.DecodeFromChars(parts[0]);
        return publicKey.VerifyData(body, Base64Url.DecodeFromChars(parts[1]), HashAlgorithmName.SHA256)
            ? JsonSerializer.Deserialize<LicenseTokenPayload>(body)
            : null;
    }
}
