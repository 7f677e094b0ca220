/*
 * Shared helper for the text and operations tests: the real engine over the embedded masters and
 * the standard Lahiri ruleset, a reading for a Tokyo birth, and a temporary folder per test.
 */
using JyotishPro.Core.Domain;
using JyotishPro.Core.Ephemeris;
using JyotishPro.Core.Services;
using JyotishPro.Rulesets;

namespace JyotishPro.Tests;

internal static class TextReadings
{
    public static readonly EmbeddedJyotishMasterProvider Master = new();
    public static readonly JyotishEngine Engine = new(new AstronomyEngineEphemeris(), Master);
    public static readonly DateTimeOffset AsOf = new(2026, 3, 1, 0, 0, 0, TimeSpan.Zero);

    public static ChartSettings Settings { get; } = ToSettings(new DefaultRulesetCatalog().GetRequired(JyotishRulesetIds.StandardLahiri));

    public static ChartSettings ToSettings(JyotishRulesetProfile p) =>
        new(p.RulesetId, p.Ayanamsa, p.Node, p.PrimaryHouseSystem, p.ShowBhavaChalitSupplement, p.ChartStyle, p.DashaDepth, p.ApplyManglikDosha);

    public static BirthData Birth(int year = 1985, int month = 6, int day = 15, int hour = 12)
    {
        var place = BirthPlaceGazetteer.ResolveCity("東京都", BirthPlaceGazetteer.CitiesIn("東京都").First())!;
        return new BirthData(year, month, day, hour, 0, 0, place.TimeZoneId, 0, place.Latitude, place.Longitude, place.Prefecture + place.Name);
    }

    public static JyotishReading Reading(int year = 1985, int month = 6, int day = 15, int hour = 12) =>
        Engine.Calculate(Birth(year, month, day, hour), Settings, AsOf);

    public static string TempDir() => Directory.CreateTempSubdirectory("textops-").FullName;
}
