/*
 * Tests of the time and zodiac conversions the chart rests on: local birth time to UTC (with the
 * daylight-saving gap and fold), Julian days both ways, and the ayanamsa models.
 */
using JyotishPro.Core.Astronomy;
using JyotishPro.Core.Domain;

namespace JyotishPro.Tests;

public class TimeAndAyanamsaTests
{
    [Fact]
    public void ToUtc_converts_a_Tokyo_birth_time()
    {
        var c = LocalTimeConverter.ToUtc(1985, 6, 15, 12, 0, 0, "Asia/Tokyo");
        Assert.Equal(new DateTimeOffset(1985, 6, 15, 3, 0, 0, TimeSpan.Zero), c.UtcDateTime);
        Assert.Equal(TimeSpan.FromHours(9), c.LocalDateTime.Offset);
    }

    [Theory]
    [InlineData(0, 5)] // first 01:30 of 2021-11-07 in New York is EDT (-4h)
    [InlineData(1, 6)] // the repeat is EST (-5h)
    public void ToUtc_fold_chooses_the_occurrence_of_a_repeated_time(int fold, int utcHour)
    {
        var c = LocalTimeConverter.ToUtc(2021, 11, 7, 1, 30, 0, "America/New_York", fold);
        Assert.Equal(new DateTimeOffset(2021, 11, 7, utcHour, 30, 0, TimeSpan.Zero), c.UtcDateTime);
        Assert.Equal(fold, c.Fold);
    }

    [Theory]
    [InlineData(2021, 3, 14, 2, 30, "America/New_York")] // skipped by the spring-forward gap
    [InlineData(2021, 11, 7, 1, 30, "America/New_York")] // repeated, but no fold given
    [InlineData(2021, 6, 1, 12, 0, "Mars/Olympus_Mons")]  // unknown zone
    public void ToUtc_refuses_nonexistent_ambiguous_or_unknown(int y, int mo, int d, int h, int mi, string zone)
    {
        Assert.Throws<TimeConversionException>(() => LocalTimeConverter.ToUtc(y, mo, d, h, mi, 0, zone));
    }

    [Theory]
    [InlineData("2000-01-01T12:00:00Z", 2451545.0)]
    [InlineData("1985-06-15T03:00:00Z", 2446231.625)]
    [InlineData("1987-01-27T00:00:00Z", 2446822.5)]
    [InlineData("2021-06-01T18:00:00Z", 2459367.25)]
    public void JulianDay_converts_both_ways(string utc, double jd)
    {
        var instant = DateTimeOffset.Parse(utc);
        Assert.Equal(jd, JulianDay.FromUtc(instant), 9);
        Assert.Equal(instant, JulianDay.ToUtc(jd), TimeSpan.FromMilliseconds(1));
    }

    [Theory]
    [InlineData(AyanamsaType.Lahiri, 2451545.0, 23.853333)]
    [InlineData(AyanamsaType.Raman, 2415020.0, 21.014444)]
    [InlineData(AyanamsaType.Kp, 2451545.0, 23.759412)] // 22°21′50″ at 1900 plus a century of precession
    public void Ayanamsa_models_give_their_values(AyanamsaType type, double jd, double expected)
    {
        Assert.Equal(expected, Ayanamsa.AyanamsaDegrees(type, jd), 5);
    }

    [Fact]
    public void ToSidereal_wraps_below_zero()
    {
        Assert.Equal(346.146667, Ayanamsa.ToSidereal(10.0, AyanamsaType.Lahiri, JulianDay.J2000Jd), 5);
    }
}
