/*
 * Pairs the ordered maha dasha periods with a balance-at-birth figure.
 */
namespace JyotishPro.Core.Domain;

public sealed record DashaTimeline(
    IReadOnlyList<DashaPeriod> MahaDashaPeriods,
    double BalanceAtBirth);
