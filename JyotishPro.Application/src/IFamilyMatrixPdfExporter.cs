/*
 * Contract for the family compatibility matrix PDF export, implemented in the PDF project.
 */
namespace JyotishPro.Application.Operations;

/// <summary>家族相性マトリクスPDFの出力。</summary>
public interface IFamilyMatrixPdfExporter
{
    FamilyMatrixPdfResult Export(FamilyMatrixPdfRequest request);
}
