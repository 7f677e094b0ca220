/*
 * Sums the appointments of each of the last N local calendar months (the current one included),
 * oldest month first; a month without appointments gives zeros.
 */
namespace FortuneKit.Application.Practice;

/// <summary>直近 N か月（今月を含む）の月別売上を古い月から順に返す。</summary>
public sealed class GetMonthlyRevenueUseCase(IPracticeRepository repository)
{
    public async Task<IReadOnlyList<MonthlyRevenueDto>> ExecuteAsync(int months)
    {
        var now = DateTime.Now;
        var result = new List<MonthlyRevenueDto>();
        for (var start = new DateTime(now.Year, now.Month, 1).AddMonths(1 - months); result.Count < months; start = start.AddMonths(1))
        {
            var (count, revenue) = await repository.SumAsync(new DateTimeOffset(start), new DateTimeOffset(start.AddMonths(1)));
            result.Add(new MonthlyRevenueDto(start.Year, start.Month, count, revenue));
        }

        return result;
    }
}
