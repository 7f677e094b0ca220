/*
 * The licence formats: request codes, and tokens signed with ECDSA P-256.
 */
using System.Security.Cryptography;

namespace FortuneKit.Licensing;

/// <summary>要求コードとライセンストークンの作成・検証。</summary>
public interface ILicenseService
{
    /// <summary>製品コードと端末記述子（ハッシュ化）から要求コードを作る。</summary>
    string CreateRequestCode(string productCode, string machineDescriptor);

    /// <summary>本文を秘密鍵で署名したトークンを返す。</summary>
    string Sign(LicenseTokenPayload payload, ECDsa privateKey);

    /// <summary>公開鍵で署名を確かめ、本文を返す。形式違い・署名不一致は null。</summary>
    LicenseTokenPayload? Verify(string token, ECDsa publicKey);
}
