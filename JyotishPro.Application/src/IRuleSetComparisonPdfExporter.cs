/*
 * Contract for the ruleset comparison PDF export, implemented in the PDF project.
 */
namespace JyotishPro.Application.Operations;

/// <summary>流派比較レポートPDFの出力。</summary>
public interface IRuleSetComparisonPdfExporter
{
    RuleSetComparisonPdfResult Export(RuleSetComparisonPdfRequest request);
}
