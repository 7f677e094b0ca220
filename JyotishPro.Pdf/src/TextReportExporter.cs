/*
 * Checks the request, makes sure the output folder exists, renders RTF or plain text, writes it
 * under a timestamped sanitized name, and returns the path, size, time and a message.
 */
using System.Text;
using FortuneKit.Pdf;
using JyotishPro.Application.Operations;

namespace JyotishPro.Pdf;

/// <summary>
/// 鑑定文を整形テキスト（.txt）またはリッチテキスト（.rtf）として書き出す。
/// </summary>
public sealed class TextReportExporter : ITextReportExporter
{
    private const bool IsPremiumBuild = true;

    public TextReportExportResult Export(TextReportExportRequest request)
    {
        if (string.IsNullOrWhiteSpace(request.CustomerName))
        {
            throw new ArgumentException("Customer name is required.", nameof(request));
        }

        if (string.IsNullOrWhiteSpace(request.OutputDirectory))
        {
            throw new ArgumentException("Output directory is required.", nameof(request));
        }

        // Creates any missing folders, and does nothing if the folder already exists.
        Directory.CreateDirectory(request.OutputDirectory);

        bool useRtf = request.Format == Application.Operations.TextReportFormat.Rtf;
        string content = useRtf
            ? RtfReportBuilder.Build(request)
            : PlainTextReportBuilder.Build(request);
        string outputExtension = useRtf ? "rtf" : "txt";

        // Names are unique only to the second, so a second export for the same customer within one
        // second overwrites the first file.
        string fileName = PdfReportComponents.MakeSafeFileName(
            $"{request.CustomerName}_{DateTime.Now:yyyyMMdd_HHmmss}_鑑定文.{outputExtension}");
        string outputPath = Path.Combine(request.OutputDirectory, fileName);
        // RTF is written without a byte-order mark so the file begins with its header; plain text
        // keeps one so editors detect UTF-8.
        UTF8Encoding encoding = useRtf ? new UTF8Encoding(false) : new UTF8Encoding(true);
        File.WriteAllText(outputPath, content, encoding);

        long bytes = new FileInfo(outputPath).Length;
        string message = useRtf
            ? "Wordで開けるリッチテキスト（.rtf）を作成しました。"
            : "整形テキスト（.txt）を作成しました。";
        return new TextReportExportResult(outputPath, bytes, DateTimeOffset.Now, message);
    }
}
