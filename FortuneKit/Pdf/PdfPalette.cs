/*
 * The seven colours a report design uses, as "#RRGGBB" strings: primary (navy), gold accent,
 * dark-red accent (enji), rule lines, paper tint (washi), body ink and secondary ink.
 */
namespace FortuneKit.Pdf;

/// <summary>帳票の配色（紺・金・臙脂・罫線・和紙・墨・薄墨）。</summary>
public sealed record PdfPalette(string Navy, string Gold, string Enji, string Line, string Washi, string Ink, string SubInk);
