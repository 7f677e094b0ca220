/*
 * Estimates a PDF's page count by scanning its raw bytes for page objects.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace JyotishPro.Pdf;

internal static class PdfPageCounter
{
    /// <summary>
    /// The word boundary keeps /Type /Pages tree nodes from matching.
    /// </summary>
    private static readonly Regex PageObjectPattern =
        new(@"/Type\s*/Page\b", RegexOptions.Compiled);

    public static int Count(string pdfPath)
    {
        string text = Encoding.Latin1.GetString(File.ReadAllBytes(pdfPath));
        int count = PageObjectPattern.Matches(text).Count;
        return count > 0 ? count : 1;
    }
}
