/*
 * Tests of AstronomyEngineEphemeris (through the Astronomy Engine replacement in stubs/): the program's
 * self-test chart (1985-06-15 12:00 Tokyo, Lahiri) computed the way the engine joins the classes, planet
 * positions against reference values, midheaven and mean node.
 */
using JyotishPro.Core.Astronomy;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Ephemeris;

namespace JyotishPro.Tests;

public class EphemerisTests
{
    private static readonly AstronomyEngineEphemeris Ephemeris = new();

    /// <summary>
    /// Turns 12:00 Tokyo local time into UTC, which is 03:00 UTC, and then into the Julian day
    /// 2446231.625. Every test here uses that instant.
    /// </summary>
    private static double SelfTestJd() =>
        JulianDay.FromUtc(LocalTimeConverter.ToUtc(1985, 6, 15, 12, 0, 0, "Asia/Tokyo").UtcDateTime);

    [Fact]
    public void Self_test_chart_has_its_ascendant_sun_and_moon()
    {
        // Takes the first city the gazetteer lists for 東京都. The ascendant comes from the RAMC at
        // that city's longitude and is then moved to sidereal with Lahiri.
        var place = BirthPlaceGazetteer.ResolveCity("東京都", BirthPlaceGazetteer.CitiesIn("東京都").First())!;
        double jd = SelfTestJd();
        double asc = Ayanamsa.ToSidereal(Ephemeris.Ascendant(Ephemeris.Ramc(jd, place.Longitude), place.Latitude), AyanamsaType.Lahiri, jd);
        Assert.Equal(Rashi.Kanya, AngleMath.SignOf(asc));
        // 154.703889° lies in the 150°–180° band, so this also pins the sign checked above, within
        // ±0.1°.
        Assert.InRange(asc, 154.703889 - 0.1, 154.703889 + 0.1);

        double Sidereal(Graha g) => Ayanamsa.ToSidereal(Ephemeris.CalculateTropicalLongitude(jd, g).Longitude, AyanamsaType.Lahiri, jd);
        // Divides the circle into 27 equal parts of 13.333° and numbers them from 1. For example,
        // 20° gives 20 / 13.333 = 1.5, which truncates to 1, so the result is 2.
        int NakshatraNo(double lon) => (int)(lon / (360.0 / 27.0)) + 1;
        double sun = Sidereal(Graha.Sun), moon = Sidereal(Graha.Moon);
        Assert.Equal((Rashi.Mithuna, 5), (AngleMath.SignOf(sun), NakshatraNo(sun)));
        Assert.Equal((Rashi.Mesha, 2), (AngleMath.SignOf(moon), NakshatraNo(moon)));
    }

    // Apparent tropical longitude (true equinox of date) and motion over the next day at the self-test instant.
    [Theory]
    [InlineData(Graha.Sun, 83.96246, 0.955)]
    [InlineData(Graha.Moon, 46.16964, 11.95)]
    [InlineData(Graha.Mercury, 93.05594, 2.07)]
    [InlineData(Graha.Venus, 38.23581, 0.972)]
    [InlineData(Graha.Mars, 93.78131, 0.664)]
    [InlineData(Graha.Jupiter, 316.79816, -0.032)]
    [InlineData(Graha.Saturn, 232.72958, -0.058)]
    public void Planet_longitudes_match_reference_values(Graha graha, double longitude, double speed)
    {
        var p = Ephemeris.CalculateTropicalLongitude(SelfTestJd(), graha);
        // Longitude must be within ±0.03° and daily motion within ±0.02°. The negative speeds
        // given for Jupiter and Saturn mean their longitude is decreasing.
        Assert.InRange(p.Longitude, longitude - 0.03, longitude + 0.03);
        Assert.InRange(p.SpeedLongitude, speed - 0.02, speed + 0.02);
    }

    [Fact]
    public void Midheaven_sidereal_time_and_mean_node()
    {
        double jd = SelfTestJd();
        // The longitude is given directly here, not taken from the gazetteer. The Midheaven is
        // derived from this RAMC alone.
        double ramc = Ephemeris.Ramc(jd, 139.7532);
        Assert.InRange(ramc, 88.0965 - 0.005, 88.0965 + 0.005);
        Assert.InRange(Ephemeris.Midheaven(ramc), 88.2535 - 0.01, 88.2535 + 0.01);
        Assert.InRange(Ephemeris.MeanNorthNodeLongitude(jd), 46.4043 - 0.01, 46.4043 + 0.01);
        // Rahu has no tropical position from CalculateTropicalLongitude. The node is only
        // available through MeanNorthNodeLongitude.
        Assert.Throws<NotSupportedException>(() => Ephemeris.CalculateTropicalLongitude(jd, Graha.Rahu));
    }
}
