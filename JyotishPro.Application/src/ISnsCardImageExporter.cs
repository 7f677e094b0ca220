/*
 * Contract for the social-media card images: one card, or seven daily cards for a week.
 */
namespace JyotishPro.Application.Operations;

/// <summary>SNSカード画像の出力。</summary>
public interface ISnsCardImageExporter
{
    SnsCardExportResult Export(SnsCardExportRequest request);
    IReadOnlyList<SnsCardExportResult> ExportWeek(SnsCardExportRequest request);
}
