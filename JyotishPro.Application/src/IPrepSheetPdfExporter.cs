/*
 * Contract for the consultation prep sheet PDF export, implemented in the PDF project.
 */
namespace JyotishPro.Application.Operations;

/// <summary>鑑定準備シートPDFの出力。</summary>
public interface IPrepSheetPdfExporter
{
    PrepSheetPdfResult Export(PrepSheetPdfRequest request);
}
