/*
 * Tests of PanchangaCalculator with the real ephemeris and the embedded nakshatra table: tithi, yoga,
 * karana, nakshatra and weekday around the new and full moons of April 2024.
 */
using JyotishPro.Core.Calendar;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Ephemeris;

namespace JyotishPro.Tests;

public class PanchangaTests
{
    private static Panchanga At(string utc) =>
        PanchangaCalculator.Compute(DateTimeOffset.Parse(utc), AyanamsaType.Lahiri, new AstronomyEngineEphemeris(), TextReadings.Master.NakshatraPadas);

    [Fact]
    public void Panchanga_before_the_new_moon_of_2024_04_08()
    {
        // New moon 18:21 UTC; six hours earlier the Moon (sidereal 351.2°, Revati pada 2) is 3.7° short of the Sun (354.9°).
        var p = At("2024-04-08T12:00:00Z");
        Assert.Equal((30, "アマーヴァスヤー(新月)"), (p.TithiIndex, p.TithiName));
        Assert.Equal((27, 2), (p.Nakshatra.Number, p.Nakshatra.Pada));
        Assert.Equal((26, "インドラ"), (p.PanchangaYogaIndex, p.PanchangaYogaName));
        Assert.Equal((10, "ナーガ"), (p.KaranaIndex, p.KaranaName));
        Assert.Equal(DayOfWeek.Monday, p.Vara);
    }

    [Theory]
    [InlineData("2024-04-09T00:00:00Z", 1, "プラティパダー", 11, "キンストゥグナ")] // just after the new moon
    [InlineData("2024-04-23T18:00:00Z", 15, "プールニマー(満月)", 1, "バヴァ")]     // before the full moon (23:49)
    [InlineData("2024-04-28T12:00:00Z", 20, "パンチャミー", 3, "カウラヴァ")]       // elongation 232.6°: dark half, day 5
    public void Tithi_and_karana_names_follow_the_elongation(string utc, int tithi, string tithiName, int karana, string karanaName)
    {
        var p = At(utc);
        Assert.Equal((tithi, tithiName, karana, karanaName), (p.TithiIndex, p.TithiName, p.KaranaIndex, p.KaranaName));
    }
}
