/*
 * Tests of the 004 reading texts on real readings: the natal text for a theme with the premium
 * library off and on (the deep-dive sections and the library lookups), the annual, monthly and
 * daily fortune texts and the compatibility text.
 */
using JyotishPro.Core.Charting;
using JyotishPro.Core.Domain;
using JyotishPro.Text;
using JyotishPro.Text.Library;

namespace JyotishPro.Tests;

/// <summary>
/// PremiumReadingLibrary.Enabled is static and is changed by the first test here. xUnit does not
/// run tests in the same collection in parallel, so other tests sharing this collection name cannot
/// see a flipped value.
/// </summary>
[Collection("PremiumReadingLibrary")]
public class ReadingTextTests
{
    private static readonly JyotishReading Reading = TextReadings.Reading();

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NatalTextForTheme_StandardSectionsAndPremiumDeepDivesOnlyWhenEnabled(bool premium)
    {
        // The previous value is saved and restored in finally, so a failing assertion cannot leave
        // the library switched on.
        var before = PremiumReadingLibrary.Enabled;
        PremiumReadingLibrary.Enabled = premium;
        try
        {
            var text = new JyotishReadingTextGenerator(TextReadings.Master).Generate(Reading, "恋愛・結婚");
            var moon = Reading.Positions.First(p => p.Graha == Graha.Moon);
            // The Moon's house is counted from the chart's ascendant using the rashi the Moon
            // occupies.
            var moonHouse = ChartGeometry.HouseOfRashi(moon.Rashi, Reading.Chart);

            Assert.StartsWith("【総論（恋愛・結婚）】", text);
            Assert.Contains("【テーマ別深掘り（恋愛・結婚）】", text);
            Assert.Contains(PlanetHouseReadingMaster.Get(Graha.Moon, moonHouse), text);
            // The planet-in-house sentence names the house in parentheses with its master Japanese
            // name, followed by a full-width colon.
            Assert.Contains("（" + TextReadings.Master.HouseMasters.First(h => h.HouseNo == moonHouse).JapaneseName + "：", PlanetHouseReadingMaster.Get(Graha.Moon, moonHouse));
            Assert.Contains("ナヴァームシャ（D9）", text);
            // Each premium section and library lookup must appear when the library is enabled, and
            // be absent when it is disabled.
            Assert.Equal(premium, text.Contains("【グラハ×ラーシ深読み】"));
            Assert.Equal(premium, text.Contains(GrahaRashiLibrary.Find(Graha.Moon, moon.Rashi)!.Title));
            Assert.Equal(premium, text.Contains(GrahaBhavaLibrary.Find(Graha.Moon, moonHouse)!.Body));
            Assert.Equal(premium, text.Contains(NakshatraLibrary.Find(moon.Nakshatra.Number)!.Body));
        }
        finally
        {
            PremiumReadingLibrary.Enabled = before;
        }
    }

    [Fact]
    public void PremiumLibraries_CoverEveryKeyAndFeedTheCombinedList()
    {
        // The expected total is the sum of each premium library's entry count. Adding or removing
        // an entry in any library changes this number.
        Assert.Equal(108 + 27 + 24 + 108 + 54 + 81 + 18 + 16 + 12, PremiumReadingLibrary.AllEntries().Count());
        // Nakshatra numbers run from 1 to 27, so 28 finds nothing.
        Assert.Null(NakshatraLibrary.Find(28));
        Assert.Equal(["Overall", "Wealth", "Health", "Relationship", "Career", "Moving"], DashaLordDomainLibrary.DomainKeys);
        Assert.Equal("金運", DashaLordDomainLibrary.DomainLabel("Wealth"));
        var career = DashaLordDomainLibrary.Find(Graha.Saturn, "Career")!;
        // The Saturn career entry combines the master's Saturn Dasha theme (GrahaNo 7 here) with
        // the 10th house description.
        Assert.Contains(TextReadings.Master.DashaLordThemes.First(d => d.GrahaNo == 7).Description, career.Body);
        Assert.Contains(TextReadings.Master.HouseMasters.First(h => h.HouseNo == 10).Description, career.Body);
        // A domain key that is not in DomainKeys returns null.
        Assert.Null(DashaLordDomainLibrary.Find(Graha.Saturn, "Fame"));
        Assert.Equal("木星期×土星期の深読み", MdAdPairLibrary.Find(Graha.Jupiter, Graha.Saturn)!.Title);
    }

    [Fact]
    public void FortuneTexts_AnnualMonthlyDaily()
    {
        var generator = new JyotishFortuneTextGenerator(TextReadings.Master);
        var mid = new DateTimeOffset(2026, 7, 1, 0, 0, 0, TimeSpan.Zero);
        var annual = generator.GenerateAnnual(Reading, 2026, TextReadings.Engine.ComputeGochara(Reading, mid), TextReadings.Engine.ComputeSadeSati(Reading, mid));
        var monthly = generator.GenerateMonthly(Reading, 2026, 3, TextReadings.Engine.ComputeGochara(Reading, TextReadings.AsOf));
        var daily = generator.GenerateDaily(Reading, TextReadings.Engine.ComputePanchanga(new DateTimeOffset(2026, 3, 1, 12, 0, 0, TimeSpan.Zero)));

        Assert.StartsWith("【2026年の年運】", annual);
        Assert.Contains("マハーダシャー（大運）は", annual);
        // The annual text has four bullet lines for transits relative to the natal Moon. The
        // monthly text below has nine.
        Assert.Equal(4, annual.Split('\n').Count(l => l.StartsWith("・") && l.Contains("出生の月から見て")));
        Assert.StartsWith("【2026年3月の月運】", monthly);
        Assert.Equal(9, monthly.Split('\n').Count(l => l.StartsWith("・") && l.Contains("出生の月から見て")));
        Assert.StartsWith("【2026年3月1日のパンチャンガ（日運）】", daily);
        Assert.Contains("【あなたの命式との重なり】", daily);
        // A month outside 1 to 12 throws instead of producing text.
        Assert.Throws<ArgumentOutOfRangeException>(() => generator.GenerateMonthly(Reading, 2026, 13, TextReadings.Engine.ComputeGochara(Reading, TextReadings.AsOf)));
    }

    [Fact]
    public void CompatibilityText_ShowsTotalAndEveryKuta()
    {
        var result = TextReadings.Engine.ComputeAshtakuta(Reading, TextReadings.Reading(1988, 2, 3, 9));
        var text = new CompatibilityReadingTextGenerator().Generate(result);

        // The total is printed with at most one decimal place, out of a maximum of 36 points.
        Assert.Contains($"{result.TotalPoints:0.#} / 36点", text);
        // Every KutaType gets its own ■ heading, so adding a kuta requires a matching section in
        // the text.
        Assert.All(Enum.GetValues<KutaType>(), k => Assert.Contains($"■ {JyotishGlossary.JapaneseName(k)}クータ", text));
        Assert.EndsWith("対話の参考としてお使いください。", text);
    }
}
