/*
 * Contract for the yearly fortune notebook PDF export, implemented in the PDF project.
 */
namespace JyotishPro.Application.Operations;

/// <summary>年間開運手帳PDFの出力。</summary>
public interface IKaiunTechoPdfExporter
{
    KaiunTechoPdfResult Export(KaiunTechoPdfRequest request);
}
