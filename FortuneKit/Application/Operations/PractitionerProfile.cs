/*
 * The practitioner's branding printed on reports and cards: brand name, practitioner name,
 * contact e-mail, accent colour ("#RRGGBB"), masthead text and disclaimer.
 */
namespace FortuneKit.Application.Operations;

/// <summary>鑑定者プロフィール（屋号・鑑定者名・連絡先・アクセント色・見出し文字・免責文）。</summary>
public sealed record PractitionerProfile(
    string Brand,
    string PractitionerName,
    string ContactEmail,
    string AccentColorHex,
    string MastheadText,
    string Disclaimer);
