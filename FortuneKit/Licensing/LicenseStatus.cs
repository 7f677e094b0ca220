/*
 * The licence state reported to the shell and printed by --license-activate (also written as JSON).
 */
namespace FortuneKit.Licensing;

/// <summary>ライセンスの認証状態。未認証は Edition が "Trial"（体験版）。</summary>
public sealed record LicenseStatus(bool IsActivated, string Edition, string Detail)
{
    /// <summary>体験版（未認証）の状態を理由つきで作る。</summary>
    public static LicenseStatus Trial(string detail) => new(false, "Trial", detail);
}
