/*
 * Contract for the mail reading PDF export, implemented in the PDF project.
 */
namespace JyotishPro.Application.Operations;

/// <summary>メール鑑定PDFの出力。</summary>
public interface IMailReadingPdfExporter
{
    MailReadingPdfResult Export(MailReadingPdfRequest request);
}
