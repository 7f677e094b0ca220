/*
 * Sums the appointments of the current local calendar month and of all time, and counts those
 * scheduled from now on.
 */
namespace FortuneKit.Application.Practice;

/// <summary>今月・通算の件数と売上、今後の予約件数を集計する。</summary>
public sealed class GetRevenueSummaryUseCase(IPracticeRepository repository)
{
    public async Task<RevenueSummaryDto> ExecuteAsync()
    {
        var now = DateTimeOffset.Now;
        var monthStart = new DateTime(now.Year, now.Month, 1);
        var month = await repository.SumAsync(new DateTimeOffset(monthStart), new DateTimeOffset(monthStart.AddMonths(1)));
        var total = await repository.SumAsync(null, null);
        var upcoming = await repository.SumAsync(now, null);
        return new RevenueSummaryDto(month.Count, month.Revenue, total.Count, total.Revenue, upcoming.Count);
    }
}
