/*
 * Appointment count and fee total of one calendar month (local time).
 */
namespace FortuneKit.Application.Practice;

/// <summary>月別売上 1 か月分。</summary>
public sealed record MonthlyRevenueDto(int Year, int Month, int Count, long Revenue);
