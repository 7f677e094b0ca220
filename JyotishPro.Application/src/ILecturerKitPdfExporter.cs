/*
 * Contract for the lecturer kit PDF export, implemented in the PDF project.
 */
namespace JyotishPro.Application.Operations;

/// <summary>講師キットPDFの出力。</summary>
public interface ILecturerKitPdfExporter
{
    LecturerKitPdfResult Export(LecturerKitPdfRequest request);
}
