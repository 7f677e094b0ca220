/*
 * Splits a generated reading text into its sections. A section starts at a line of the form
 * 【heading】 and runs to the next such line; text before the first heading is not a section.
 * The splitting itself is FortuneKit's, shared with the PDF pages.
 */
using FortuneKit.Pdf;

namespace JyotishPro.Application.Readings;

/// <summary>鑑定本文を【見出し】ごとの節に分ける。</summary>
public static class ReadingTextSections
{
    /// <summary>見出し（【】を除く）と本文（前後の空白を除く）の組を本文の順に返す。</summary>
    public static IEnumerable<(string Heading, string Body)> Split(string text) =>
        PdfReportComponents.SplitReadingTextOrdered(text).Where(s => s.Label.Length > 0);
}
