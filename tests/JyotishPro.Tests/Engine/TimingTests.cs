/*
 * Tests of the timing jobs: the Vimshottari dasha timeline and its lookup, and Sade Sati spans found
 * with the real ephemeris, including Saturn's retrograde returns into the span.
 */
using JyotishPro.Core.Dasha;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Ephemeris;
using JyotishPro.Core.Transits;

namespace JyotishPro.Tests;

public class TimingTests
{
    private static readonly DateTimeOffset Birth = new(1985, 6, 15, 3, 0, 0, TimeSpan.Zero);

    private static DateTimeOffset Years(double years) => Birth.AddDays(years * 365.25);

    [Fact]
    public void Vimshottari_timeline_starts_from_the_moon_nakshatra_balance()
    {
        // 20° is halfway through Bharani (Venus, 20 years): 10 years remain at birth.
        var timeline = VimshottariCalculator.BuildTimeline(20.0, Birth, DashaDisplayDepth.MahaAntarPratyantar);
        Assert.Equal(10.0, timeline.BalanceAtBirth, 9);
        Assert.Equal([Graha.Venus, Graha.Sun, Graha.Moon, Graha.Mars, Graha.Rahu, Graha.Jupiter, Graha.Saturn, Graha.Mercury, Graha.Ketu],
            timeline.MahaDashaPeriods.Select(m => m.Lord));
        Assert.Equal(Birth, timeline.MahaDashaPeriods[0].StartUtc);
        Assert.Equal(Years(110), timeline.MahaDashaPeriods[^1].EndUtc);

        // 10 years into Venus: antar Rahu (7.17-10.17 y), pratyantar Mars (last 0.175 y of it).
        var active = VimshottariCalculator.FindActive(timeline, Years(0.01))!.Value;
        Assert.Equal((Graha.Venus, Graha.Rahu, Graha.Mars), (active.Maha.Lord, active.Antar!.Lord, active.Pratyantar!.Lord));
        Assert.Equal(Birth, active.Antar.StartUtc);
    }

    [Fact]
    public void FindActive_uses_half_open_periods_and_the_display_depth()
    {
        var timeline = VimshottariCalculator.BuildTimeline(20.0, Birth, DashaDisplayDepth.Maha);
        Assert.Null(VimshottariCalculator.FindActive(timeline, Birth.AddSeconds(-1)));
        Assert.Null(VimshottariCalculator.FindActive(timeline, Years(110)));
        var atBoundary = VimshottariCalculator.FindActive(timeline, Years(10))!.Value;
        Assert.Equal((Graha.Sun, Graha.Sun), (atBoundary.Maha.Lord, atBoundary.Antar!.Lord));
        Assert.Null(atBoundary.Pratyantar);
    }

    [Fact]
    public void SadeSati_span_runs_past_Saturns_retrograde_return()
    {
        // Natal Moon in Dhanu; Saturn in Makara on 2021-06-01 left for Kumbha on 2022-04-29,
        // came back on 2022-07-12 and left for good on 2023-01-17.
        var s = SadeSatiCalculator.Compute(Rashi.Dhanu, new DateTimeOffset(2021, 6, 1, 0, 0, 0, TimeSpan.Zero), AyanamsaType.Lahiri, new AstronomyEngineEphemeris());
        Assert.Equal((true, SadeSatiPhase.Setting), (s.IsActive, s.Phase));
        AssertNear(new DateTimeOffset(2022, 4, 29, 0, 0, 0, TimeSpan.Zero), s.PhaseEndUtc);
        AssertNear(new DateTimeOffset(2023, 1, 17, 0, 0, 0, TimeSpan.Zero), s.OverallEndUtc);
        AssertNear(new DateTimeOffset(2014, 11, 2, 0, 0, 0, TimeSpan.Zero), s.OverallStartUtc);
    }

    [Fact]
    public void SadeSati_span_reaches_back_over_an_earlier_retrograde_exit_and_is_off_outside()
    {
        // Natal Moon in Makara: Saturn entered Dhanu on 2017-01-26, went back to Vrishchika on
        // 2017-06-21 and returned on 2017-10-26.
        var ephemeris = new AstronomyEngineEphemeris();
        var s = SadeSatiCalculator.Compute(Rashi.Makara, new DateTimeOffset(2017, 12, 1, 0, 0, 0, TimeSpan.Zero), AyanamsaType.Lahiri, ephemeris);
        Assert.Equal(SadeSatiPhase.Rising, s.Phase);
        AssertNear(new DateTimeOffset(2017, 10, 26, 0, 0, 0, TimeSpan.Zero), s.PhaseStartUtc);
        AssertNear(new DateTimeOffset(2017, 1, 26, 0, 0, 0, TimeSpan.Zero), s.OverallStartUtc);

        var off = SadeSatiCalculator.Compute(Rashi.Mesha, new DateTimeOffset(2021, 6, 1, 0, 0, 0, TimeSpan.Zero), AyanamsaType.Lahiri, ephemeris);
        Assert.Equal(new SadeSatiStatus(false, SadeSatiPhase.None, null, null, null, null), off);
    }

    private static void AssertNear(DateTimeOffset expected, DateTimeOffset? actual) =>
        Assert.InRange(actual!.Value, expected.AddDays(-4), expected.AddDays(4));
}
