/*
 * Tests of the 006 application jobs on real readings: change timeline and follow-up events, theme
 * x year scores and the compatibility overlap, ruleset comparison rows, lifetime and overlay
 * report lines, the prep-sheet content of an appointment, SNS card contents and the lecturer kit.
 */
using FortuneKit.Application.Customers;
using FortuneKit.Application.Practice;
using FortuneKit.Domain;
using JyotishPro.Application.Learning;
using JyotishPro.Application.Operations;
using JyotishPro.Core.Domain;
using JyotishPro.Rulesets;

namespace JyotishPro.Tests;

public class OperationsTests
{
    /// <summary>
    /// The reading is computed once for a Tokyo birth on 1985-06-15 at noon, as of
    /// TextReadings.AsOf, and is shared by every test here.
    /// </summary>
    private static readonly JyotishReading Reading = TextReadings.Reading();
    /// <summary>
    /// These are the slow-moving grahas. The tests expect only these four in the change timeline's
    /// ゴーチャラ events, in GOCHARA reason codes and in the month card's transit list.
    /// </summary>
    private static readonly Graha[] Slow = [Graha.Jupiter, Graha.Saturn, Graha.Rahu, Graha.Ketu];

    [Fact]
    public void ChangeTimeline_DatedSortedAndTracksOnlySlowTransits()
    {
        var to = TextReadings.AsOf.AddYears(3);
        var events = JyotishChangeTimelineBuilder.Build(TextReadings.Engine, Reading, TextReadings.AsOf, to);

        // AddTicks(1) makes the lower bound exclusive. Events must fall strictly after the from
        // instant, and may fall on the to instant.
        Assert.All(events, e => Assert.InRange(e.Date, TextReadings.AsOf.AddTicks(1), to));
        Assert.Equal(events.OrderBy(e => e.Date).Select(e => e.Date), events.Select(e => e.Date));
        var gochara = events.Where(e => e.Category == "ゴーチャラ").ToList();
        Assert.NotEmpty(gochara);
        // Each ゴーチャラ title starts with a slow graha's Japanese name followed by の.
        Assert.All(gochara, e => Assert.Contains(Slow, g => e.Title.StartsWith(JyotishGlossary.JapaneseName(g) + "の")));
        // A range whose from date is after its to date yields no events rather than an error.
        Assert.Empty(JyotishChangeTimelineBuilder.Build(TextReadings.Engine, Reading, to, TextReadings.AsOf));
    }

    [Fact]
    public void FollowUpEvents_DashaSadeSatiAndBirthdayWithinMonths()
    {
        var today = new DateOnly(2026, 4, 1);
        var events = JyotishFollowUpDetector.Detect(TextReadings.Engine, TextReadings.Settings, "C1", "花子", TextReadings.Birth(), new DateOnly(1985, 6, 15), today, 3);

        // Birth was 1985-06-15 and today is 2026-04-01, with a 3-month window running to
        // 2026-07-01. The 41st birthday, 2026-06-15, falls inside that window.
        Assert.Contains(events, e => e.Kind == JyotishFollowUpKinds.Birthday && e.Title == "41歳の誕生日" && e.Date == new DateOnly(2026, 6, 15));
        Assert.All(events, e => Assert.Contains(e.Kind, JyotishFollowUpKinds.All));
        Assert.All(events, e => Assert.InRange(e.Date, today, today.AddMonths(3)));
        // Without birth data, no follow-up events are produced at all, not even the birthday,
        // which needs only the birth date.
        Assert.Empty(JyotishFollowUpDetector.Detect(TextReadings.Engine, TextReadings.Settings, "C1", "花子", null, new DateOnly(1985, 6, 15), today, 3));
    }

    [Fact]
    public void ThemeYearScores_AndCompatibilityOverlap()
    {
        var scores = ThemeScoreCalculator.Compute(TextReadings.Engine, TextReadings.Master, Reading, [2027, 2026]);

        // The years are passed as 2027, 2026, but the results come back grouped by theme in
        // AllThemes order, with the years ascending within each theme.
        Assert.Equal(ThemeScoreCalculator.AllThemes.SelectMany(t => new[] { (t, 2026), (t, 2027) }), scores.Select(s => (s.Theme, s.Year)));
        Assert.All(scores, s => { Assert.InRange(s.Level, 0, 3); Assert.NotEmpty(s.ReasonText); });
        // ReasonCode is a semicolon-separated list. Every GOCHARA:<graha> code in it must name one
        // of the slow grahas.
        Assert.All(scores.SelectMany(s => s.ReasonCode.Split(';')).Where(c => c.StartsWith("GOCHARA:")),
            c => Assert.Contains(c.Split(':')[1], Slow.Select(g => g.ToString())));

        // The overlap scores only the Relationship theme, one score per requested year, and the
        // first partner's label A appears in each ReasonCode.
        var overlap = ThemeScoreCalculator.ComputeCompatibilityOverlap(TextReadings.Engine, TextReadings.Master, Reading, "A", TextReadings.Reading(1988, 2, 3, 9), "B", [2026, 2027]);
        Assert.Equal([2026, 2027], overlap.Select(s => s.Year));
        Assert.All(overlap, s => { Assert.Equal(ThemeKind.Relationship, s.Theme); Assert.Contains("A", s.ReasonCode); });
        // One partner adjusting while the other is normal makes an adjust year for the pair.
        var oneSided = ThemeScoreCalculator.ComputeCompatibilityOverlap(TextReadings.Engine, TextReadings.Master, Reading, "A", TextReadings.Reading(1988, 2, 3, 9), "B", Enumerable.Range(2000, 40).ToList())
            .Where(s => s.ReasonText.Contains("負荷が寄りやすい")).ToList();
        // Scanning 2000 to 2039 is expected to find at least one year where the load falls on one
        // partner.
        Assert.NotEmpty(oneSided);
        Assert.All(oneSided, s => Assert.Equal(ThemeScoreCalculator.LevelAdjust, s.Level));
    }

    [Fact]
    public void RuleSetComparison_OneRowPerProfileAgainstTheFirst()
    {
        var catalog = new DefaultRulesetCatalog();
        // Each ruleset in the catalog is compared on the same birth as of AsOf. The first profile
        // serves as the baseline.
        var rows = RuleSetComparisonBuilder.Compare(TextReadings.Engine, catalog, TextReadings.Birth(), TextReadings.AsOf);

        Assert.Equal(catalog.GetAll().Select(p => p.RulesetId), rows.Select(r => r.RulesetId));
        Assert.Equal("比較基準", rows[0].DifferenceMemo);
        // Every other row either lists its differences after 差分: or states that it does not differ
        // from the baseline.
        Assert.All(rows.Skip(1), r => Assert.Matches("^(差分: |基準との差分なし)", r.DifferenceMemo));
        Assert.All(rows, r => Assert.EndsWith("期", r.CurrentMahaDashaLabel));
    }

    [Fact]
    public void LifetimeAndOverlayLines()
    {
        var lines = LifetimeReportLineBuilder.BuildAll(Reading, TextReadings.Master, TextReadings.Engine, "花子", "標準");
        Assert.Equal([LifetimeReportLineBuilder.OverviewGroup, LifetimeReportLineBuilder.DashaSummaryGroup, LifetimeReportLineBuilder.DashaPeriodsGroup, LifetimeReportLineBuilder.SadeSatiGroup],
            lines.Select(l => l.Group).Distinct());
        // There are nine Dasha summary lines, one for each of the nine Vimshottari lords.
        Assert.Equal(9, lines.Count(l => l.Group == LifetimeReportLineBuilder.DashaSummaryGroup));

        // The overlay windows start at the first Maha Dasha and span 60 years. These match the 60
        // years given for the Sade Sati episodes.
        var start = Reading.VimshottariTimeline.MahaDashaPeriods[0].StartUtc;
        var episodes = LifetimeReportLineBuilder.ComputeSadeSatiEpisodes(TextReadings.Engine, Reading, 60);
        var segments = DashaGocharaOverlayBuilder.ComputeSaturnSegments(TextReadings.Engine, Reading, start, start.AddYears(60));
        var overlay = DashaGocharaOverlayBuilder.BuildOverlaySummaryLines(episodes, segments, start);
        Assert.NotEmpty(episodes);
        // The overlay has one line per Sade Sati episode plus two more. The last of these counts
        // the Saturn segments marked 順調.
        Assert.Equal(episodes.Count + 2, overlay.Count);
        Assert.Contains($"「順調」の傾向が{segments.Count(s => s.Tendency == "順調")}区間", overlay[^1].Value);
        Assert.Equal(24, DashaGocharaOverlayBuilder.BuildDomainReadingLines(Reading, TextReadings.Master).Count);
    }

    [Fact]
    public void PrepSheetContent_ForMatchedUnmatchedAndPlacelessCustomers()
    {
        var appointment = new AppointmentDto("A1", "花子", new DateTimeOffset(2026, 3, 10, 10, 0, 0, TimeSpan.FromHours(9)), 5000, "恋愛", "予約", "初回");
        var city = BirthPlaceGazetteer.CitiesIn("東京都").First();
        // The birth place label is the prefecture plus a space plus a city from the gazetteer, so
        // the builder can locate the birth.
        var customer = new PrepSheetContentBuilder.CustomerLookup("C1", "花子", new DateOnly(1985, 6, 15), new TimeOnly(12, 0), Gender.Female, "東京都 " + city);
        var session = new ReadingSessionDto(new DateTimeOffset(2025, 12, 1, 3, 0, 0, TimeSpan.Zero), "仕事", "STANDARD_LAHIRI", "{}", "本文");
        // The memo is 300 characters long so that the label shortening can be observed below.
        var note = new CockpitNoteEntry(DateTimeOffset.UtcNow, "仕事", 60, new string('あ', 300));

        var row = PrepSheetContentBuilder.Build(TextReadings.Engine, TextReadings.Settings, appointment, customer, new DateOnly(2026, 3, 10), session, note);
        Assert.StartsWith("ラグナ　", row.LagnaOneLine);
        Assert.StartsWith("月　", row.MoonOneLine);
        Assert.StartsWith("マハーダシャー（大運）", row.CurrentDashaSummary);
        Assert.NotNull(row.SadeSatiLabel);
        Assert.EndsWith(" 仕事", row.LastSessionLabel);
        // The 300-character memo comes out as a 221-character label.
        Assert.Equal(221, row.LastMemoLabel!.Length);
        Assert.InRange(row.RecentChangeEvents.Count, 0, 3);
        // A matched customer with a birth place produces no warning Note.
        Assert.Null(row.Note);

        // With no customer and the trailing flag set to true, no chart lines are built. The Note
        // instead explains that several customers share the same name.
        var ambiguous = PrepSheetContentBuilder.Build(TextReadings.Engine, TextReadings.Settings, appointment, null, new DateOnly(2026, 3, 10), null, null, true);
        Assert.Null(ambiguous.LagnaOneLine);
        Assert.Contains("同姓同名", ambiguous.Note);
        // An empty birth place label also skips the chart, this time with a note that the birth
        // place is not set.
        var placeless = PrepSheetContentBuilder.Build(TextReadings.Engine, TextReadings.Settings, appointment, customer with { BirthPlaceLabel = "" }, new DateOnly(2026, 3, 10), null, null);
        Assert.Contains("出生地が未設定", placeless.Note);
    }

    [Fact]
    public void SnsCardContents()
    {
        var day = new DateOnly(2026, 3, 1);
        var nine = SnsContentBuilder.BuildNineGrahas(Reading, "花子");
        var month = SnsContentBuilder.BuildMonthGochara(TextReadings.Engine.ComputeGochara(Reading, TextReadings.AsOf), day, "花子");
        // The seven days start on 2026-03-01, a Sunday, and the panchanga for each is taken at
        // noon UTC. That is why the labels below run from 日曜 to 土曜.
        var week = SnsContentBuilder.BuildWeekPanchanga([.. Enumerable.Range(0, 7).Select(i =>
            (day.AddDays(i), TextReadings.Engine.ComputePanchanga(new DateTimeOffset(day.AddDays(i).ToDateTime(new TimeOnly(12, 0)), TimeSpan.Zero))))]);

        Assert.Equal(Enum.GetValues<Graha>().Select(g => JyotishGlossary.JapaneseName(g)), nine.Grahas.Select(r => r.Name));
        // Built from the gochara as of AsOf, the month card lists exactly the four slow grahas, in
        // the same order as Slow.
        Assert.Equal(Slow.Select(g => JyotishGlossary.JapaneseName(g)), month.Transits.Select(r => r.Name));
        Assert.Equal(day, week.WeekStart);
        Assert.Equal(["日曜", "月曜", "火曜", "水曜", "木曜", "金曜", "土曜"], week.Days.Select(d => d.VaraLabel));
        // With week set to true, the name reads week-panchanga even though the kind passed is
        // TodayPanchanga. The date is written as yyyyMMdd.
        Assert.Equal("sns_week-panchanga_20260301_portrait_kinari.png",
            SnsCardFileNaming.BuildFileName(SnsCardTemplateKind.TodayPanchanga, day, SnsCardSizeKind.Portrait, SnsCardColorThemeKind.Kinari, week: true));
    }

    [Theory]
    [InlineData(LecturerKitLevel.Basic, 6, 3, 3)]
    [InlineData(LecturerKitLevel.Intermediate, 9, 8, 5)]
    public void LecturerKit_StepsAndQuizFromTheReading(LecturerKitLevel level, int steps, int masked, int questions)
    {
        var kitSteps = LecturerKitContentBuilder.BuildSteps(Reading, level);
        var quiz = LecturerKitContentBuilder.BuildQuiz(Reading, TextReadings.Master, level);

        Assert.Equal(steps, kitSteps.Count);
        // Basic gives 6 steps with 3 masked, while Intermediate gives 9 with 8 masked. Only the
        // first step is always open, and its answer begins with the ascendant's sign name.
        Assert.Equal(masked, kitSteps.Count(s => s.IsMasked));
        Assert.False(kitSteps[0].IsMasked);
        Assert.StartsWith(JyotishGlossary.JapaneseName(Reading.Chart.AscendantRashi), kitSteps[0].Answer);
        Assert.Equal(questions, quiz.Count);
        // Every question has four different choices. The first question asks for the ascendant's
        // sign.
        Assert.All(quiz, q => Assert.Equal(4, q.Choices.Distinct().Count()));
        Assert.Equal(JyotishGlossary.JapaneseName(Reading.Chart.AscendantRashi), quiz[0].Choices[quiz[0].AnswerIndex]);
    }
}
