/*
 * The signed body of a licence token. A token issued for a customer's request carries that request
 * code, which binds it to the machine; a batch licence carries a serial and no request, so it
 * activates whichever machine it is entered on.
 */
namespace FortuneKit.Licensing;

/// <summary>ライセンストークンの署名対象（製品コード・要求コード・シリアル・発行理由・発行日時）。</summary>
public sealed record LicenseTokenPayload(
    string Product,
    string? Request,
    string? Serial,
    string Reason,
    DateTimeOffset IssuedAt);
