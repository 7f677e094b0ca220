/*
 * Appointment counts and fee totals: this calendar month (local time), all time, and the number
 * of appointments from now on.
 */
namespace FortuneKit.Application.Practice;

/// <summary>売上の集計。</summary>
public sealed record RevenueSummaryDto(int MonthCount, long MonthRevenue, int TotalCount, long TotalRevenue, int UpcomingCount);
