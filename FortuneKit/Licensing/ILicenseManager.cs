/*
 * The product's licence state: the activated token kept on disk, checked against the embedded key.
 */
namespace FortuneKit.Licensing;

/// <summary>この端末のライセンス状態の取得とアクティベーション。</summary>
public interface ILicenseManager
{
    /// <summary>保存済みトークンを検証した現在の状態（無い・無効なら体験版）。</summary>
    LicenseStatus GetStatus();

    /// <summary>トークン文字列またはトークンファイルのパスで認証する。検証できたトークンだけを保存する。</summary>
    LicenseStatus Activate(string tokenOrPath);
}
