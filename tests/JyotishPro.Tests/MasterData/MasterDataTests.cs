/*
 * Tests of the embedded master tables and the birth-place gazetteer through the real engine:
 * loading and VerifyMaster, a full reading with the self-test's sample birth, the self-test's
 * Ashtakuta pair, transit/sade-sati/panchanga on a stored reading and the gazetteer lookups.
 */
using System.Reflection;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Services;

namespace JyotishPro.Tests;

public class MasterDataTests
{
    // TextReadings' Tokyo 1985-06-15 12:00 birth and Lahiri settings, but at the given as-of instant
    // (TextReadings.Reading() uses its own AsOf).
    private static JyotishReading SampleReading(DateTimeOffset asOfUtc) =>
        TextReadings.Engine.Calculate(TextReadings.Birth(), TextReadings.Settings, asOfUtc);

    // Built as App.xaml.cs BuildAshtakutaStubReading does: only the Moon is placed.
    private static JyotishReading StubReading(Rashi moonRashi, int nakshatraNo, string sanskrit, string kana, Graha lord)
    {
        var birth = new BirthData(2000, 1, 1, 0, 0, 0, "Asia/Tokyo", 0, 35.0, 139.0, "テスト");
        var settings = new ChartSettings("TEST", AyanamsaType.Lahiri, NodeType.True, HouseSystem.WholeSign, false, default, default, false);
        var chart = new BirthChart(birth, settings, HouseSystem.WholeSign, 0, Rashi.Mesha, 0, Enum.GetValues<Rashi>().ToList());
        var nakshatra = new Nakshatra(nakshatraNo, sanskrit, kana, lord, 1);
        var moon = new GrahaPosition(Graha.Moon, (int)moonRashi * 30.0 + 15.0, moonRashi, 15.0, nakshatra, false, false, 13.0);
        return new JyotishReading(chart, [moon], new Dictionary<VargaChart, IReadOnlyList<GrahaPosition>>(), [], [],
            new DashaTimeline([], 0), new GocharaSnapshot(DateTimeOffset.UtcNow, []), new SadeSatiStatus(false, SadeSatiPhase.None, null, null, null, null),
            [], new Panchanga(DateTimeOffset.UtcNow, 1, "", nakshatra, 1, "", 1, "", DayOfWeek.Sunday));
    }

    [Fact]
    public void EmbeddedMaster_LoadsAndPassesVerifyMaster()
    {
        var report = TextReadings.Master.VerifyMaster();
        Assert.Empty(report.Issues);
        Assert.True(report.IsValid);
        Assert.Equal("アシュヴィニー", TextReadings.Master.NakshatraPadas[0].JapaneseKana);
        Assert.NotNull(TextReadings.Master.FindNakshatraPadaNote(27, 4));
    }

    [Fact]
    public void Calculate_SelfTestSample_MatchesExpectedChartAndFillsEverySection()
    {
        var r = SampleReading(new DateTimeOffset(2025, 6, 1, 0, 0, 0, TimeSpan.Zero));
        var sun = r.Positions.Single(p => p.Graha == Graha.Sun);
        var moon = r.Positions.Single(p => p.Graha == Graha.Moon);
        Assert.Equal(Rashi.Kanya, r.Chart.AscendantRashi);
        Assert.InRange(r.Chart.AscendantSiderealLongitude, 154.603889, 154.803889);
        Assert.Equal((Rashi.Mithuna, 5), (sun.Rashi, sun.Nakshatra.Number));
        Assert.Equal((Rashi.Mesha, 2), (moon.Rashi, moon.Nakshatra.Number));
        Assert.Equal(9, r.VimshottariTimeline.MahaDashaPeriods.Count);
        Assert.Equal(Graha.Venus, r.VimshottariTimeline.MahaDashaPeriods[0].Lord);
        Assert.Equal(7, r.VargaPositions.Count);
        // 1985: Saturn in Tula (exalted), Jupiter in Makara (debilitated), Mercury in Mithuna (own sign).
        Assert.Equal(new[] { DignityStatus.OwnSign, DignityStatus.Debilitated, DignityStatus.Exalted },
            new[] { Graha.Mercury, Graha.Jupiter, Graha.Saturn }.Select(g => r.Dignities.Single(d => d.Graha == g).Status));
        Assert.Equal(9, r.Drishtis.Count);
        Assert.Equal(new[] { 3, 7, 10 }, r.Drishtis.Single(d => d.FromGraha == Graha.Saturn).AspectedHouses);
        Assert.Equal(24, r.Yogas.Count);
        Assert.Equal(moon.Nakshatra, r.BirthPanchanga.Nakshatra);
    }

    [Fact]
    public void ComputeAshtakuta_SelfTestPair_Gives31Point5()
    {
        var result = TextReadings.Engine.ComputeAshtakuta(
            StubReading(Rashi.Mesha, 1, "Ashvini", "アシュヴィニー", Graha.Ketu),
            StubReading(Rashi.Vrishchika, 17, "Anuradha", "アヌラーダー", Graha.Saturn));
        Assert.Equal(31.5, result.TotalPoints, 3);
        Assert.Equal(36, result.MaxPoints);
        // Varna 0 (Kshatriya groom, Brahmana bride), Vashya 1, Tara 1.5, Yoni 3 (horse-deer), Maitri 5 (both Mars),
        // Gana 6 (Deva-Deva), Bhakoot 7 (6-8 cancelled by the shared lord), Nadi 8 (Adi-Madhya).
        Assert.Equal(new[] { 0, 1, 1.5, 3, 5, 6, 7, 8 }, result.Kutas.Select(k => k.Points));
    }

    [Fact]
    public void StoredReading_GocharaSadeSatiAndPanchanga()
    {
        var reading = SampleReading(new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero));
        var asOf = new DateTimeOffset(2025, 6, 1, 3, 0, 0, TimeSpan.Zero);
        var gochara = TextReadings.Engine.ComputeGochara(reading, asOf);
        Assert.Equal(9, gochara.Transits.Count);
        // Sidereal Saturn entered Meena at the end of March 2025: 12th from the natal Moon in Mesha.
        var saturn = gochara.Transits.Single(t => t.Graha == Graha.Saturn);
        Assert.Equal((Rashi.Meena, 12), (saturn.TransitingRashi, saturn.HouseFromMoon));
        var sadeSati = TextReadings.Engine.ComputeSadeSati(reading, asOf);
        Assert.True(sadeSati.IsActive);
        Assert.Equal(SadeSatiPhase.Rising, sadeSati.Phase);
        var panchanga = TextReadings.Engine.ComputePanchanga(asOf);
        var moon = gochara.Transits.Single(t => t.Graha == Graha.Moon);
        Assert.Equal(DayOfWeek.Sunday, panchanga.Vara);
        // The pada found from the master rows lies in the Moon's transit sign.
        Assert.Equal(moon.TransitingRashi, (Rashi)(((panchanga.Nakshatra.Number - 1) * 4 + panchanga.Nakshatra.Pada - 1) / 9));
    }

    [Fact]
    public void Gazetteer_LoadsEveryPrefectureAndAnswersLookups()
    {
        Assert.Equal(47, BirthPlaceGazetteer.Prefectures.Count);
        Assert.Equal("北海道", BirthPlaceGazetteer.Prefectures[0]);
        Assert.True(BirthPlaceGazetteer.All.Count >= 1000);
        Assert.Equal("千代田区", BirthPlaceGazetteer.CitiesIn("東京都")[0]);
        Assert.Equal(62, BirthPlaceGazetteer.CitiesIn("東京都").Count);
        Assert.Empty(BirthPlaceGazetteer.CitiesIn("架空県"));
        var kamakura = BirthPlaceGazetteer.ResolveCity("神奈川県", "鎌倉市")!;
        Assert.Equal(("鎌倉市", "Asia/Tokyo"), (kamakura.Name, kamakura.TimeZoneId));
        Assert.InRange(kamakura.Latitude, 35.2, 35.4);
        Assert.InRange(kamakura.Longitude, 139.4, 139.7);
        // An empty or unknown city gives the prefecture's first entry (its capital); an unknown prefecture gives null.
        Assert.Equal("横浜市", BirthPlaceGazetteer.ResolveCity("神奈川県", "")!.Name);
        Assert.Equal("横浜市", BirthPlaceGazetteer.ResolveCity("神奈川県", "存在しない市")!.Name);
        Assert.Null(BirthPlaceGazetteer.ResolveCity("架空県", "鎌倉市"));
        // Prefix matches come first, shorter names first: the city before its wards.
        var hits = BirthPlaceGazetteer.Search("名古屋市");
        Assert.Equal("名古屋市", hits[0].Name);
        Assert.Equal(12, hits.Count);
        Assert.Equal("愛知県", BirthPlaceGazetteer.PrefectureOf("名古屋市中区"));
        Assert.Equal("名古屋市", BirthPlaceGazetteer.Resolve("名古屋市")!.Name);
    }

    [Theory]
    [InlineData("<NakshatraPadas>k__BackingField", "nakshatra_master.csv の行数が108ではありません: 107")]
    [InlineData("<Dignities>k__BackingField", "dignity_master.csv の行数が9(9グラハ分)ではありません: 8")]
    [InlineData("<BirthPlaces>k__BackingField", "出生地ガゼッティアの件数が想定(約1,894件)より少なすぎます: 999")]
    public void VerifyMaster_FlagsShortTable(string backingField, string expectedIssue)
    {
        // The provider reads only its own embedded files, so a short table is made by trimming a loaded one.
        var provider = new EmbeddedJyotishMasterProvider();
        var field = typeof(EmbeddedJyotishMasterProvider).GetField(backingField, BindingFlags.Instance | BindingFlags.NonPublic)!;
        var trimmed = backingField.Contains("BirthPlaces") ? (object)BirthPlaceGazetteer.All.Take(999).ToList()
            : backingField.Contains("Nakshatra") ? provider.NakshatraPadas.Skip(1).ToList() : provider.Dignities.Skip(1).ToList();
        field.SetValue(provider, trimmed);
        var report = provider.VerifyMaster();
        Assert.False(report.IsValid);
        Assert.Equal(expectedIssue, Assert.Single(report.Issues));
    }
}
