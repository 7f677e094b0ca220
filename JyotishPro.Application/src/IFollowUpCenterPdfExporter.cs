/*
 * Contract for the follow-up center bulk letter PDF export, implemented in the PDF project.
 */
namespace JyotishPro.Application.Operations;

/// <summary>フォローセンター便りPDFの出力。</summary>
public interface IFollowUpCenterPdfExporter
{
    FollowUpCenterPdfResult Export(FollowUpCenterPdfRequest request);
}
