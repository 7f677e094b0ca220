using FortuneKit.Application.Operations;
using JyotishPro.Core.Charting;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Domain.Master;
using JyotishPro.Core.Dasha;

namespace JyotishPro.Application.Operations;

/// <summary>ルールセット比較PDF出力の要求。</summary>
public sealed record RuleSetComparisonPdfRequest(
    string CustomerName,
    IReadOnlyList<RuleSetComparisonBuilder.Entry> Entries,
    string OutputDirectory,
    PractitionerProfile? Profile = null,
    bool IsTrial = false,
    string? DesignThemeId = null);

/// <summary>ルールセット比較PDF出力の結果。</summary>
public sealed record RuleSetComparisonPdfResult(
    string OutputPath,
    long BytesWritten,
    int PageCount,
    DateTimeOffset CreatedAt,
    string Message);
