/*
 * Contract for the theme life map PDF export, implemented in the PDF project.
 */
namespace JyotishPro.Application.Operations;

/// <summary>テーマ別ライフマップPDFの出力。</summary>
public interface ILifeMapPdfExporter
{
    LifeMapPdfResult Export(LifeMapPdfRequest request);
}
