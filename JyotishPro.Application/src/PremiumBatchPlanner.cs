/*
 * Chooses the customers of a batch export: those named in the id filter (all when there is none),
 * minus those without a birth date (an unset DateOnly), whose names are listed as skipped.
 */
using FortuneKit.Domain;

namespace JyotishPro.Application.Operations;

/// <summary>一括量産の対象顧客を選ぶ。</summary>
public static class PremiumBatchPlanner
{
    /// <summary>対象（顧客ID・表示名）と、生年月日が無いため外した顧客名。</summary>
    public sealed record Selection(IReadOnlyList<(string CustomerId, string DisplayName)> Targets, IReadOnlyList<string> SkippedNames);

    public static Selection SelectTargets(
        IEnumerable<(string CustomerId, string DisplayName, DateOnly BirthDate, TimeOnly? BirthTime, Gender Gender)> customers,
        IReadOnlyCollection<string>? idFilter)
    {
        var chosen = customers.Where(c => idFilter is null || idFilter.Contains(c.CustomerId)).ToList();
        return new Selection(
            [.. chosen.Where(c => c.BirthDate != default).Select(c => (c.CustomerId, c.DisplayName))],
            [.. chosen.Where(c => c.BirthDate == default).Select(c => c.DisplayName)]);
    }
}
