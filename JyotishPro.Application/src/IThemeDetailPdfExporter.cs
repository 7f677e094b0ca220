/*
 * Contract for the single-theme life map PDF export, implemented in the PDF project.
 */
namespace JyotishPro.Application.Operations;

/// <summary>テーマ別ライフマップ（個別）PDFの出力。</summary>
public interface IThemeDetailPdfExporter
{
    ThemeDetailPdfResult Export(ThemeDetailPdfRequest request);
}
