/*
 * Supplies one shared default practitioner profile, with empty contact fields, an accent colour,
 * masthead text and a disclaimer, built once when the type initializes.
 */
using FortuneKit.Application.Operations;

namespace JyotishPro.Application.Operations;

/// <summary>
/// インド占星術向けの既定ブランディング（鑑定者プロフィール・アクセント色・免責文）。
/// </summary>
public static class JyotishBranding
{
    public static PractitionerProfile DefaultProfile { get; } = new(
        Brand: "インド占星術プロ鑑定",
        PractitionerName: "",
        ContactEmail: "",
        AccentColorHex: "#3B2E1A",
        MastheadText: "梵",
        Disclaimer: "本鑑定はパラーシャラ系インド占星術（ジョーティッシュ）の伝統的な指標に基づく傾向の整理です。医療・法律・投資・結婚可否など専門的な判断の代替ではありません。");
}
