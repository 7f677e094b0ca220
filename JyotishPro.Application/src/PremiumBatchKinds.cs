/*
 * Reads the --kinds option of the batch export: a comma-separated list of kind names (case
 * ignored, unknown names and repeats dropped); blank means every kind.
 */
namespace JyotishPro.Application.Operations;

/// <summary>一括量産の種類指定（techo,diff,monthly）を解釈する。</summary>
public static class PremiumBatchKinds
{
    public static IReadOnlyList<PremiumBatchKind> Parse(string? text) =>
        string.IsNullOrWhiteSpace(text)
            ? Enum.GetValues<PremiumBatchKind>()
            : [.. text.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(t => Enum.TryParse<PremiumBatchKind>(t, true, out var k) && Enum.IsDefined(k) ? k : (PremiumBatchKind?)null)
                .OfType<PremiumBatchKind>()
                .Distinct()];
}
