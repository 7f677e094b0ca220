/*
 * Works out whether sidereal Saturn is in the sign before, on or after the natal Moon sign, and if
 * so dates both its stay in the current sign and the wider span over those signs. Saturn's sign at
 * any instant comes from the ephemeris's tropical longitude, converted with the chosen ayanamsa.
 * Each boundary is found by stepping five days until the sign test fails and then halving the
 * bracket. The span is widened outward from the stay by repeatedly looking near each end for
 * Saturn in the three signs and extending from the sample found.
 */
using JyotishPro.Core.Astronomy;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Services;

namespace JyotishPro.Core.Transits;

public static class SadeSatiCalculator
{
    /// <summary>
    /// Length in days of the window searched beyond each end of the span when widening it.
    /// </summary>
    private const double MergeGapDays = 500;
    private const int CoarseStepDays = 5;
    /// <summary>
    /// Caps each coarse walk at 20*365/5 = 1460 steps; if the test never fails, the last probe
    /// reached is returned as the boundary.
    /// </summary>
    private const int MaxLookbackYears = 20;

    public static SadeSatiStatus Compute(Rashi natalMoonRashi, DateTimeOffset asOfUtc, AyanamsaType ayanamsa, IEphemerisSource ephemeris)
    {
        // The offset wraps, so for Moon sign 0 the rising sign is 11 and the setting sign is 1.
        var risingRashi = OffsetRashi(natalMoonRashi, -1);
        var peakRashi = natalMoonRashi;
        var settingRashi = OffsetRashi(natalMoonRashi, 1);

        Rashi SaturnRashiAt(DateTimeOffset t)
        {
            double jd = JulianDay.FromUtc(t);
            var pos = ephemeris.CalculateTropicalLongitude(jd, Graha.Saturn);
            double sidereal = Ayanamsa.ToSidereal(pos.Longitude, ayanamsa, jd);
            return AngleMath.SignOf(sidereal);
        }

        bool InSadeSati(Rashi r) => r == risingRashi || r == peakRashi || r == settingRashi;

        var currentRashi = SaturnRashiAt(asOfUtc);
        if (!InSadeSati(currentRashi))
        {
            // Outside the three signs, no boundary dates are searched for and all four dates are
            // null.
            return new SadeSatiStatus(false, SadeSatiPhase.None, null, null, null, null);
        }

        var phase = currentRashi == risingRashi ? SadeSatiPhase.Rising : (currentRashi == peakRashi ? SadeSatiPhase.Peak : SadeSatiPhase.Setting);

        bool MatchesCurrent(DateTimeOffset t) => SaturnRashiAt(t) == currentRashi;
        // Both stay dates are the last instants still in the current sign, to within the
        // bisection's precision.
        var stayStart = BisectBoundary(asOfUtc, backward: true, MatchesCurrent);
        var stayEnd = BisectBoundary(asOfUtc, backward: false, MatchesCurrent);

        var overallStart = ExpandBackward(stayStart, SaturnRashiAt, InSadeSati);
        var overallEnd = ExpandForward(stayEnd, SaturnRashiAt, InSadeSati);

        return new SadeSatiStatus(true, phase, stayStart, stayEnd, overallStart, overallEnd);
    }

    /// <summary>
    /// Double modulo keeps negative offsets in 0..11: (0-1)%12 is -1, adding 12 gives 11, and %12
    /// leaves 11.
    /// </summary>
    private static Rashi OffsetRashi(Rashi r, int offset) => (Rashi)((((int)r + offset) % 12 + 12) % 12);

    /// <summary>
    /// Expects the predicate to hold at from. It walks five-day steps to the first probe where the
    /// predicate fails, then bisects between the last passing and first failing times and returns
    /// the last passing one.
    /// </summary>
    private static DateTimeOffset BisectBoundary(DateTimeOffset from, bool backward, Func<DateTimeOffset, bool> predicate)
    {
        var step = TimeSpan.FromDays(backward ? -CoarseStepDays : CoarseStepDays);
        var lastTrue = from;
        var probe = from;
        int maxIterations = (MaxLookbackYears * 365) / CoarseStepDays;
        for (int i = 0; i < maxIterations; i++)
        {
            var next = probe + step;
            if (!predicate(next))
            {
                probe = next;
                break;
            }
            lastTrue = next;
            probe = next;
        }

        // Thirty halvings shrink a five-day bracket to about 0.4 ms (432000 s / 2^30).
        for (int i = 0; i < 30; i++)
        {
            var mid = lastTrue + TimeSpan.FromTicks((probe - lastTrue).Ticks / 2);
            if (predicate(mid)) lastTrue = mid;
            else probe = mid;
        }
        return lastTrue;
    }

    /// <summary>
    /// Looks up to MergeGapDays before the current start for a time in the three signs and moves
    /// the start to that sample's own backward boundary, repeating until nothing is found.
    /// </summary>
    private static DateTimeOffset ExpandBackward(DateTimeOffset start, Func<DateTimeOffset, Rashi> rashiAt, Func<Rashi, bool> inSpan)
    {
        var current = start;
        while (true)
        {
            var gapFrom = current - TimeSpan.FromDays(MergeGapDays);
            var found = ScanForTrue(gapFrom, current - TimeSpan.FromDays(CoarseStepDays), t => inSpan(rashiAt(t)), scanBackward: true);
            if (found is null) return current;
            var newStart = BisectBoundary(found.Value, backward: true, t => inSpan(rashiAt(t)));
            current = newStart;
        }
    }

    private static DateTimeOffset ExpandForward(DateTimeOffset end, Func<DateTimeOffset, Rashi> rashiAt, Func<Rashi, bool> inSpan)
    {
        var current = end;
        while (true)
        {
            var gapTo = current + TimeSpan.FromDays(MergeGapDays);
            var found = ScanForTrue(current + TimeSpan.FromDays(CoarseStepDays), gapTo, t => inSpan(rashiAt(t)), scanBackward: false);
            if (found is null) return current;
            var newEnd = BisectBoundary(found.Value, backward: false, t => inSpan(rashiAt(t)));
            current = newEnd;
        }
    }

    /// <summary>
    /// Samples every five days, with both ends inclusive, starting from the end nearest the span. A
    /// stay shorter than five days can fall between samples, and null is returned when no sample
    /// matches.
    /// </summary>
    private static DateTimeOffset? ScanForTrue(DateTimeOffset from, DateTimeOffset to, Func<DateTimeOffset, bool> predicate, bool scanBackward)
    {
        var step = TimeSpan.FromDays(CoarseStepDays);
        if (!scanBackward)
        {
            var t = from;
            while (t <= to)
            {
                if (predicate(t)) return t;
                t += step;
            }
            return null;
        }
        else
        {
            var t = to;
            while (t >= from)
            {
                if (predicate(t)) return t;
                t -= step;
            }
            return null;
        }
    }
}
