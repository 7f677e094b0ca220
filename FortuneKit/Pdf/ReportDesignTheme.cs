/*
 * A report design: id and display name, palette, a free description, the page background colour,
 * and whether inner pages get the premium finish (striped table rows).
 */
namespace FortuneKit.Pdf;

/// <summary>帳票の意匠（配色・用紙色・内頁の仕上げ）。</summary>
public sealed record ReportDesignTheme(
    string Id,
    string DisplayName,
    PdfPalette Palette,
    string Description,
    string PageBackgroundHex,
    bool PremiumInnerPages);
