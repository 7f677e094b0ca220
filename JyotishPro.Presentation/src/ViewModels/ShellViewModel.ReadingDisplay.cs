/*
 * Turns the current reading into display state for the shell screens: chart tables, diagrams and
 * summary lines; planetary period rows and timelines; forecast texts; the school comparison table;
 * and birthplace lookups for customers. RefreshChartPresentation always ends by calling
 * RefreshDashaPresentation, so one chart refresh also rebuilds the period view for the same
 * reading. Each forecast command reads LastReading and stops with a prompt when it is null. Every
 * refresh clears its bound collections before adding rows, so rows from an earlier reading never
 * mix with new ones. Saving a user-defined school updates the store and the catalog, and then
 * selects it and rebuilds the comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using FortuneKit.Presentation.ViewModels;
using JyotishPro.Application.Operations;
using JyotishPro.Core.Charting;
using JyotishPro.Core.Dasha;
using JyotishPro.Core.Domain;
using JyotishPro.Presentation.Models;
using JyotishPro.Presentation.Navigation;
using JyotishPro.Rulesets;
using JyotishPro.Text.Library;
namespace JyotishPro.Presentation.ViewModels;

public partial class ShellViewModel : FortuneShellViewModelBase
{
    /// <summary>
    /// Rebuilds every chart table and diagram from LastReading. Both the empty path and the full
    /// path end in RefreshDashaPresentation, so the period view always matches the chart view.
    /// </summary>
    private void RefreshChartPresentation()
    {
        // All six collections are cleared before the null check, so an empty reading also leaves
        // the tables empty.
        PlanetPositions.Clear();
        DignityRows.Clear();
        DrishtiRows.Clear();
        VargaMatrixRows.Clear();
        YogaRows.Clear();
        VargaCharts.Clear();

        var reading = LastReading;
        if (reading is null)
        {
            // Without a reading, the diagram and summaries are blanked and the header shows a
            // prompt. The period view is still refreshed so that it clears too.
            ChartSvg = string.Empty;
            ChartHeaderLine = "命式を計算すると、ここに結果盤が表示されます。";
            LagnaSummaryText = string.Empty;
            MoonSummaryText = string.Empty;
            RefreshDashaPresentation();
            return;
        }

        var chart = reading.Chart;
        var style = CurrentRuleset.ChartStyle;
        var ascNakshatra = NakshatraLookup.Resolve(chart.AscendantSiderealLongitude, _master.NakshatraPadas);

        // Rows are sorted by the numeric Graha value, which gives a fixed planet order whatever
        // order the reading lists them in.
        foreach (var p in reading.Positions.OrderBy(p => (int)p.Graha))
        {
            PlanetPositions.Add(new PlanetPositionRow(
                JyotishGlossary.ShortCode(p.Graha),
                JyotishGlossary.JapaneseName(p.Graha),
                JyotishGlossary.JapaneseName(p.Rashi),
                DegText(p.DegreeInRashi),
                p.Nakshatra.Number,
                p.Nakshatra.JapaneseKana,
                p.Nakshatra.Pada,
                JyotishGlossary.JapaneseName(p.Nakshatra.RulingPlanet),
                p.IsRetrograde,
                p.IsCombust,
                false));
        }

        foreach (var d in reading.Dignities.OrderBy(d => (int)d.Graha))
        {
            // Each dignity row takes its in-sign degree from the matching position. First throws
            // if a dignity names a Graha that has no position entry.
            var pos = reading.Positions.First(p => p.Graha == d.Graha);
            DignityRows.Add(new DignityRow(
                JyotishGlossary.ShortCode(d.Graha),
                JyotishGlossary.JapaneseName(d.Graha),
                JyotishGlossary.JapaneseName(d.Status),
                DegText(pos.DegreeInRashi),
                d.IsRetrograde,
                d.IsCombust,
                d.Notes));
        }

        foreach (var dr in reading.Drishtis.OrderBy(d => (int)d.FromGraha))
        {
            DrishtiRows.Add(new DrishtiRow(
                JyotishGlossary.ShortCode(dr.FromGraha),
                JyotishGlossary.JapaneseName(dr.FromGraha),
                dr.FromHouse,
                string.Join(" ", dr.AspectedHouses)));
        }

        // Builds one matrix row for every Graha enum value, not only the ones in Positions. Each
        // of the seven divisional charts must hold an entry for every value, or First in the Sign
        // helper throws.
        foreach (var g in Enum.GetValues<Graha>())
        {
            VargaMatrixRows.Add(new VargaMatrixRow(
                JyotishGlossary.ShortCode(g),
                JyotishGlossary.JapaneseName(g),
                Sign(VargaChart.D1),
                Sign(VargaChart.D2),
                Sign(VargaChart.D3),
                Sign(VargaChart.D7),
                Sign(VargaChart.D9),
                Sign(VargaChart.D10),
                Sign(VargaChart.D12)));

            // The local function captures the loop's g and reading, so each call looks up this
            // row's planet in the given divisional chart.
            string Sign(VargaChart chart) =>
                JyotishGlossary.JapaneseName(reading.VargaPositions[chart].First(v => v.Graha == g).Rashi);
        }

        // Sorting descending on the boolean puts formed yogas first, and each group is then sorted
        // by name.
        foreach (var yoga in reading.Yogas.OrderByDescending(y => y.IsFormed).ThenBy(y => y.Name))
        {
            YogaRows.Add(new YogaRow(yoga.Name, yoga.Category, yoga.IsFormed, yoga.ConditionSummary, yoga.Notes));
        }

        // Only these five divisional charts get their own diagram card, while the matrix above
        // covers seven.
        foreach (var chartKind in new[] { VargaChart.D2, VargaChart.D3, VargaChart.D7, VargaChart.D10, VargaChart.D12 })
        {
            VargaCharts.Add(new VargaChartCard(
                JyotishGlossary.Label(chartKind),
                ChartSvgBuilder.SingleVargaSvg(reading, chartKind, style)));
        }

        ChartSvg = ChartSvgBuilder.ChartPairSvg(reading, style);

        var moon = reading.Positions.First(p => p.Graha == Graha.Moon);
        // The header combines the customer name (or a fallback label), the selected school's
        // display name and the ascendant sign with its nakshatra kana.
        ChartHeaderLine = $"{DisplayNameOrGuest()} 様　／　流派: {CurrentRuleset.DisplayName}　／　" +
            $"ラグナ: {JyotishGlossary.JapaneseName(chart.AscendantRashi)}（{ascNakshatra.JapaneseKana}）";

        LagnaSummaryText =
            $"ラグナ {RashiNumberText(chart.AscendantRashi)} {JyotishGlossary.JapaneseName(chart.AscendantRashi)} {DegText(chart.AscendantDegreeInRashi)}　" +
            $"宿 第{ascNakshatra.Number}宿 {ascNakshatra.JapaneseKana} 第{ascNakshatra.Pada}パダ";
        MoonSummaryText =
            $"月 {RashiNumberText(moon.Rashi)} {JyotishGlossary.JapaneseName(moon.Rashi)} {DegText(moon.DegreeInRashi)}　" +
            $"宿 第{moon.Nakshatra.Number}宿 {moon.Nakshatra.JapaneseKana} 第{moon.Nakshatra.Pada}パダ";

        RefreshDashaPresentation();
    }

    /// <summary>
    /// Returns the intake name with its whitespace trimmed. A null, empty or whitespace-only name
    /// gives the fixed fallback label.
    /// </summary>
    private string DisplayNameOrGuest()
    {
        if (!string.IsNullOrWhiteSpace(IntakeDisplayName))
        {
            return IntakeDisplayName.Trim();
        }

        return "ご相談者";
    }

    /// <summary>
    /// Formats the degree to one decimal place, so 12.34 gives "12.3°".
    /// </summary>
    private static string DegText(double degreeInRashi) => $"{degreeInRashi:0.0}°";

    /// <summary>
    /// Shows the sign's enum value plus one, so the value 0 is shown as 1.
    /// </summary>
    private static string RashiNumberText(Rashi rashi) => $"第{((int)rashi) + 1}室相当";

    /// <summary>
    /// The generated command lets the view rebuild the period rows after the as-of date text
    /// changes, without recomputing the chart.
    /// </summary>
    [RelayCommand]
    private void RefreshDasha() => RefreshDashaPresentation();

    /// <summary>
    /// Flattens the period timeline into rows, draws the timeline diagrams and builds the summary
    /// of the active periods for the parsed as-of date.
    /// </summary>
    private void RefreshDashaPresentation()
    {
        DashaRows.Clear();

        var reading = LastReading;
        if (reading is null)
        {
            DashaTimelineSvg = string.Empty;
            DashaGocharaOverlaySvg = string.Empty;
            CurrentDashaSummaryText = "命式を計算すると、現在のマハーダシャー/アンタルダシャーが表示されます。";
            return;
        }

        var asOf = ParseAsOfUtc(DashaAsOfDateText);
        var timeline = reading.VimshottariTimeline;

        // Each major-period row at level 0 is followed straight away by its sub-period rows at
        // level 1, giving one flat list in display order.
        foreach (var md in timeline.MahaDashaPeriods)
        {
            // Periods are half-open: a date equal to a period's EndUtc counts as the start of the
            // next period, not the end of this one.
            var isActiveMd = asOf >= md.StartUtc && asOf < md.EndUtc;
            DashaRows.Add(new DashaRow(
                "マハーダシャー",
                0,
                JyotishGlossary.ShortCode(md.Lord),
                JyotishGlossary.JapaneseName(md.Lord),
                Dt(md.StartUtc),
                Dt(md.EndUtc),
                YearsText(md.StartUtc, md.EndUtc),
                isActiveMd));

            foreach (var ad in md.Children)
            {
                var isActiveAd = asOf >= ad.StartUtc && asOf < ad.EndUtc;
                DashaRows.Add(new DashaRow(
                    "アンタルダシャー",
                    1,
                    JyotishGlossary.ShortCode(ad.Lord),
                    JyotishGlossary.JapaneseName(ad.Lord),
                    Dt(ad.StartUtc),
                    Dt(ad.EndUtc),
                    YearsText(ad.StartUtc, ad.EndUtc),
                    isActiveAd));
            }
        }

        DashaTimelineSvg = DashaTimelineSvgBuilder.LifeTimelineSvg(timeline, asOf);
        // The overlay diagram is built only when PremiumReadingLibrary.Enabled is true; otherwise
        // the property is an empty string.
        DashaGocharaOverlaySvg = PremiumReadingLibrary.Enabled
            ? BuildDashaGocharaOverlaySvg(reading, timeline, asOf)
            : string.Empty;

        var active = VimshottariCalculator.FindActive(timeline, asOf);
        // When FindActive returns a result, Maha is the active major period and Antar the
        // sub-period, which may be null and is then left out. No result means the date lies
        // outside the timeline.
        CurrentDashaSummaryText = active is { } found
            ? $"{Dt(asOf)}時点　マハーダシャー: {JyotishGlossary.JapaneseName(found.Maha.Lord)}（{Dt(found.Maha.StartUtc)} - {Dt(found.Maha.EndUtc)}）　" +
              (found.Antar is not null ? $"アンタルダシャー: {JyotishGlossary.JapaneseName(found.Antar.Lord)}（{Dt(found.Antar.StartUtc)} - {Dt(found.Antar.EndUtc)}）" : "")
            : $"{Dt(asOf)}時点はタイムラインの範囲外です。";
    }

    /// <summary>
    /// Draws the life timeline with two overlays. It returns an empty string for a timeline with no
    /// major periods, because the span below needs a first and a last element.
    /// </summary>
    private string BuildDashaGocharaOverlaySvg(
        JyotishReading reading,
        DashaTimeline timeline,
        DateTimeOffset asOf)
    {
        if (timeline.MahaDashaPeriods.Count == 0)
        {
            return string.Empty;
        }

        // The span for the Saturn segments runs from the first major period's start to the last
        // one's end, so they line up with the drawn timeline.
        var start = timeline.MahaDashaPeriods[0].StartUtc;
        var end = timeline.MahaDashaPeriods[^1].EndUtc;

        var sadeSatiEpisodes = LifetimeReportLineBuilder.ComputeSadeSatiEpisodes(_engine, reading, LifetimeReportLineBuilder.SadeSatiLookaheadYears);
        var saturnSegments = DashaGocharaOverlayBuilder.ComputeSaturnSegments(_engine, reading, start, end);

        return DashaTimelineSvgBuilder.LifeTimelineWithOverlaySvg(
            timeline,
            sadeSatiEpisodes,
            saturnSegments,
            asOf);
    }

    /// <summary>
    /// Unparseable text falls back to the current instant. Parsed text keeps only its date part,
    /// which is marked as 00:00 UTC, so any time of day that was typed is dropped.
    /// </summary>
    private static DateTimeOffset ParseAsOfUtc(string text)
    {
        if (!DateTime.TryParse(text, out var parsed))
        {
            return DateTimeOffset.UtcNow;
        }

        return new DateTimeOffset(DateTime.SpecifyKind(parsed.Date, DateTimeKind.Utc));
    }

    /// <summary>
    /// Converts to local time before formatting, so the date shown can differ from the UTC date of
    /// the value.
    /// </summary>
    private static string Dt(DateTimeOffset t) => t.ToLocalTime().ToString("yyyy/MM/dd");

    /// <summary>
    /// Uses 365.25 days per year, so a period of 6574.5 days shows as "18.0年".
    /// </summary>
    private static string YearsText(DateTimeOffset start, DateTimeOffset end) =>
        $"{(end - start).TotalDays / 365.25:0.0}年";

    /// <summary>
    /// The whole year is judged at one instant, 1 July 00:00 UTC of FortuneYear, for both the
    /// transit and the Sade Sati computations.
    /// </summary>
    [RelayCommand]
    private void ComputeAnnualFortune()
    {
        var reading = LastReading;
        if (reading is null)
        {
            AnnualFortuneText = "先に鑑定入力で命式を計算してください。";
            return;
        }

        // A FortuneYear outside the range DateTime accepts makes the constructor throw. That
        // exception, and any from the engine, is caught and shown in the forecast text, and
        // StatusMessage is then left unchanged.
        try
        {
            var asOf = new DateTimeOffset(new DateTime(FortuneYear, 7, 1, 0, 0, 0, DateTimeKind.Utc));
            var gochara = _engine.ComputeGochara(reading, asOf);
            var sadeSati = _engine.ComputeSadeSati(reading, asOf);

            AnnualFortuneText = _fortuneTextGenerator.GenerateAnnual(reading, FortuneYear, gochara, sadeSati);
            GocharaSvg = FortuneChartSvgBuilder.GocharaHouseBarSvg(gochara);

            // A missing phase start or end is shown as "-", so an open-ended phase still gives a
            // summary line.
            SadeSatiSummaryText = sadeSati.IsActive
                ? $"サデサティ該当中（{JyotishGlossary.JapaneseName(sadeSati.Phase)}、{(sadeSati.PhaseStartUtc is { } s ? Dt(s) : "-")} - {(sadeSati.PhaseEndUtc is { } e ? Dt(e) : "-")}）"
                : "サデサティには該当していません。";

            StatusMessage = $"{FortuneYear}年の年運を計算しました。";
        }
        catch (Exception ex)
        {
            AnnualFortuneText = "年運の計算でエラーが発生しました: " + ex.Message;
        }
    }

    /// <summary>
    /// The month is judged at the 15th at 00:00 UTC. A FortuneMonth outside 1 to 12 throws in the
    /// DateTime constructor and ends up in the error text.
    /// </summary>
    [RelayCommand]
    private void ComputeMonthlyFortune()
    {
        var reading = LastReading;
        if (reading is null)
        {
            MonthlyFortuneText = "先に鑑定入力で命式を計算してください。";
            return;
        }

        try
        {
            var asOf = new DateTimeOffset(new DateTime(FortuneYear, FortuneMonth, 15, 0, 0, 0, DateTimeKind.Utc));
            var gochara = _engine.ComputeGochara(reading, asOf);

            MonthlyFortuneText = _fortuneTextGenerator.GenerateMonthly(reading, FortuneYear, FortuneMonth, gochara);
            GocharaSvg = FortuneChartSvgBuilder.GocharaHouseBarSvg(gochara);

            StatusMessage = $"{FortuneYear}年{FortuneMonth}月の月運を計算しました。";
        }
        catch (Exception ex)
        {
            MonthlyFortuneText = "月運の計算でエラーが発生しました: " + ex.Message;
        }
    }

    /// <summary>
    /// Uses the current UTC instant and ignores FortuneYear and FortuneMonth. The panchanga depends
    /// only on that instant, while the reading is used only to word the text.
    /// </summary>
    [RelayCommand]
    private void ComputeDailyFortune()
    {
        var reading = LastReading;
        if (reading is null)
        {
            DailyFortuneText = "先に鑑定入力で命式を計算してください。";
            return;
        }

        try
        {
            var asOf = DateTimeOffset.UtcNow;
            var panchanga = _engine.ComputePanchanga(asOf);

            DailyFortuneText = _fortuneTextGenerator.GenerateDaily(reading, panchanga);
            PanchangaSummaryText = PanchangaText(panchanga);

            StatusMessage = "今日のパンチャンガを計算しました。";
        }
        catch (Exception ex)
        {
            DailyFortuneText = "日運の計算でエラーが発生しました: " + ex.Message;
        }
    }

    private static string PanchangaText(Panchanga p) =>
        $"ティティ: 第{p.TithiIndex}番 {p.TithiName}　ナクシャトラ: 第{p.Nakshatra.Number}宿 {p.Nakshatra.JapaneseKana}　" +
        $"ヨーガ: 第{p.PanchangaYogaIndex}番 {p.PanchangaYogaName}　カラナ: 第{p.KaranaIndex}番 {p.KaranaName}　ヴァーラ: {VaraJa(p.Vara)}";

    /// <summary>
    /// Maps each DayOfWeek to a short label. A value outside the defined enum members gives an
    /// empty string.
    /// </summary>
    private static string VaraJa(DayOfWeek d) => d switch
    {
        DayOfWeek.Sunday => "日曜",
        DayOfWeek.Monday => "月曜",
        DayOfWeek.Tuesday => "火曜",
        DayOfWeek.Wednesday => "水曜",
        DayOfWeek.Thursday => "木曜",
        DayOfWeek.Friday => "金曜",
        DayOfWeek.Saturday => "土曜",
        _ => ""
    };

    /// <summary>
    /// Builds one row per rule axis. The columns are four fixed catalog ids in a fixed order,
    /// followed by the currently selected school.
    /// </summary>
    private void RefreshRulesetComparison()
    {
        // ToDictionary throws if two catalog profiles share a RulesetId.
        var all = _rulesetCatalog.GetAll().ToDictionary(p => p.RulesetId);

        // Each helper shows "-" when its id is missing from the catalog, so a missing profile
        // blanks one column instead of failing the table.
        string Ayanamsa(string id) => all.TryGetValue(id, out var p) ? JyotishGlossary.JapaneseName(p.Ayanamsa) : "-";
        string Node(string id) => all.TryGetValue(id, out var p) ? JyotishGlossary.JapaneseName(p.Node) : "-";
        string House(string id) => all.TryGetValue(id, out var p) ? JyotishGlossary.JapaneseName(p.PrimaryHouseSystem) : "-";
        string ChartStyleOf(string id) => all.TryGetValue(id, out var p) ? JyotishGlossary.JapaneseName(p.ChartStyle) : "-";
        string DashaOf(string id) => all.TryGetValue(id, out var p) ? DashaDepthLabel(p.DashaDepth) : "-";
        string ManglikOf(string id) => all.TryGetValue(id, out var p) ? (p.ApplyManglikDosha ? "採用" : "不採用") : "-";

        RulesetComparisonRows.Clear();
        RulesetComparisonRows.Add(new RulesetAxisRow("アヤナームシャ",
            Ayanamsa("STANDARD_LAHIRI"), Ayanamsa("RAMAN"), Ayanamsa("KP_AYANAMSA"), Ayanamsa("SOUTH_STYLE"),
            JyotishGlossary.JapaneseName(CurrentRuleset.Ayanamsa)));
        RulesetComparisonRows.Add(new RulesetAxisRow("ノード方式",
            Node("STANDARD_LAHIRI"), Node("RAMAN"), Node("KP_AYANAMSA"), Node("SOUTH_STYLE"),
            JyotishGlossary.JapaneseName(CurrentRuleset.Node)));
        RulesetComparisonRows.Add(new RulesetAxisRow("ハウス方式",
            House("STANDARD_LAHIRI"), House("RAMAN"), House("KP_AYANAMSA"), House("SOUTH_STYLE"),
            JyotishGlossary.JapaneseName(CurrentRuleset.PrimaryHouseSystem)));
        RulesetComparisonRows.Add(new RulesetAxisRow("チャート様式",
            ChartStyleOf("STANDARD_LAHIRI"), ChartStyleOf("RAMAN"), ChartStyleOf("KP_AYANAMSA"), ChartStyleOf("SOUTH_STYLE"),
            JyotishGlossary.JapaneseName(CurrentRuleset.ChartStyle)));
        RulesetComparisonRows.Add(new RulesetAxisRow("ダシャー表示深度",
            DashaOf("STANDARD_LAHIRI"), DashaOf("RAMAN"), DashaOf("KP_AYANAMSA"), DashaOf("SOUTH_STYLE"),
            DashaDepthLabel(CurrentRuleset.DashaDepth)));
        RulesetComparisonRows.Add(new RulesetAxisRow("マンガル・ドーシャ採否",
            ManglikOf("STANDARD_LAHIRI"), ManglikOf("RAMAN"), ManglikOf("KP_AYANAMSA"), ManglikOf("SOUTH_STYLE"),
            CurrentRuleset.ApplyManglikDosha ? "採用" : "不採用"));

        // Raises the change notice for RulesetOptions so that bound views read the list again, for
        // example after a save.
        OnPropertyChanged(nameof(RulesetOptions));
    }

    /// <summary>
    /// Finds the enum value by comparing display labels. An unknown label falls back to Lahiri.
    /// </summary>
    private static AyanamsaType ParseAyanamsa(string label) =>
        Enum.GetValues<AyanamsaType>().FirstOrDefault(a => JyotishGlossary.JapaneseName(a) == label, AyanamsaType.Lahiri);

    /// <summary>
    /// Uses the same label matching as above. An unknown label falls back to NorthIndian.
    /// </summary>
    private static ChartStyle ParseChartStyleLabel(string label) =>
        Enum.GetValues<ChartStyle>().FirstOrDefault(s => JyotishGlossary.JapaneseName(s) == label, ChartStyle.NorthIndian);

    /// <summary>
    /// Only the exact label "MD/AD/PD" selects the deeper setting; any other label, including null,
    /// gives MdAd.
    /// </summary>
    private static DashaDisplayDepth ParseDashaDepth(string label) => label switch
    {
        "MD/AD/PD" => DashaDisplayDepth.MahaAntarPratyantar,
        _ => DashaDisplayDepth.Maha
    };

    /// <summary>
    /// The node type and house system are fixed. Only the ayanamsa, chart style, period depth, the
    /// supplementary-chart flag and the Manglik choice come from user input.
    /// </summary>
    [RelayCommand]
    private void SaveUserDefinedRuleset()
    {
        var profile = new JyotishRulesetProfile(
            RulesetId: "USER_DEFINED",
            Version: "jyotish_ruleset_v1",
            DisplayName: "ユーザー定義",
            Ayanamsa: ParseAyanamsa(UserDefinedAyanamsaLabel),
            Node: NodeType.MeanNode,
            PrimaryHouseSystem: HouseSystem.WholeSign,
            ShowBhavaChalitSupplement: UserDefinedShowBhavaChalitSupplement,
            ChartStyle: ParseChartStyleLabel(UserDefinedChartStyleLabel),
            DashaDepth: ParseDashaDepth(UserDefinedDashaDepthLabel),
            ApplyManglikDosha: UserDefinedApplyManglikDosha,
            Description: "アヤナームシャ・チャート様式・ダシャー表示深度・マンガル・ドーシャ採否を自分で組み合わせた流派です。");

        // The order matters: the profile is stored, the catalog is reloaded, and only then is the
        // id selected, so the comparison rebuilt next reads the new profile from the catalog.
        _userRulesetStore.Save(profile);
        _rulesetCatalog.Refresh();
        SelectedRulesetId = "USER_DEFINED";
        RefreshRulesetComparison();
        StatusMessage = "ユーザー定義の流派を保存しました。";
    }

    public IReadOnlyList<MasterRow> MasterRows { get; }

    /// <summary>
    /// A valid result lists the row counts. An invalid one lists every issue joined with " / ".
    /// </summary>
    private void RefreshMasterIntegrity()
    {
        var integrity = _engine.VerifyMaster();
        MasterIntegritySummary = integrity.IsValid
            ? $"master整合性: 正常（ナクシャトラ108パダ／品位{integrity.DignityRowCount}件／友好敵対{integrity.FriendshipRowCount}件／ヨーガ{integrity.YogaConditionCount}種）"
            : "master整合性: 異常あり - " + string.Join(" / ", integrity.Issues);
    }

    /// <summary>
    /// The theme map is updated only when SetProperty reports a real change, so setting the same
    /// value again does nothing.
    /// </summary>
    public CompatibilityView? LastCompatibility
    {
        get => _lastCompatibility;
        private set
        {
            if (SetProperty(ref _lastCompatibility, value))
            {
                ThemeLifeMap.SetCompatibility(value);
            }
        }
    }

    /// <summary>
    /// Resolves a place label. A label with two space-separated parts first tries an exact two-part
    /// city lookup, and otherwise the whole label goes to the general resolver.
    /// </summary>
    private static GeoPlace? ResolvePlaceFromLabel(string? label)
    {
        if (string.IsNullOrWhiteSpace(label))
        {
            return null;
        }

        // Splits at the first space only, so a second part that contains spaces stays in one
        // piece.
        var parts = label.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 2)
        {
            var exact = BirthPlaceGazetteer.ResolveCity(parts[0], parts[1]);
            if (exact is not null)
            {
                return exact;
            }
        }

        // The fallback receives the original label, not the trimmed one.
        return BirthPlaceGazetteer.Resolve(label);
    }

    /// <summary>
    /// Resolves a name made by joining a prefecture and a city with no separator, as
    /// ResolveBirthDataForCustomer does. If that fails, it uses the label resolution above.
    /// </summary>
    public static GeoPlace? ResolvePlaceFromSnapshot(string? placeName)
    {
        if (string.IsNullOrWhiteSpace(placeName))
        {
            return null;
        }

        var trimmed = placeName.Trim();
        // Longer prefecture names are tried first, so a prefecture whose name begins another one's
        // cannot claim the longer match. A prefix that matches but gives no known city moves on to
        // the next candidate.
        foreach (var pref in BirthPlaceGazetteer.Prefectures.OrderByDescending(p => p.Length))
        {
            if (!trimmed.StartsWith(pref, StringComparison.Ordinal))
            {
                continue;
            }

            var city = trimmed[pref.Length..];
            var exact = BirthPlaceGazetteer.All.FirstOrDefault(p => p.Prefecture == pref && p.Name == city);
            if (exact is not null)
            {
                return exact;
            }
        }

        return ResolvePlaceFromLabel(trimmed);
    }

    /// <summary>
    /// Returns null when the birthplace label cannot be resolved, so callers must handle a customer
    /// without usable birth data.
    /// </summary>
    private BirthData? ResolveBirthDataForCustomer(CustomerListItem customer)
    {
        var place = ResolvePlaceFromLabel(customer.BirthPlaceLabel);
        if (place is null)
        {
            return null;
        }

        // A customer with no recorded birth time is computed at 12:00, and seconds are always 0.
        var time = customer.BirthTime ?? new TimeOnly(12, 0);
        return new BirthData(
            customer.BirthDate.Year,
            customer.BirthDate.Month,
            customer.BirthDate.Day,
            time.Hour,
            time.Minute,
            0,
            place.TimeZoneId,
            0,
            place.Latitude,
            place.Longitude,
            place.Prefecture + place.Name);
    }

    /// <summary>
    /// Switches to the compatibility screen only when the computation reports success, so a failed
    /// computation leaves the current screen in place.
    /// </summary>
    [RelayCommand]
    private void ExecuteCompatibility()
    {
        if (ComputeOneToOneCompatibility())
        {
            SelectedScreen = AppScreen.Compatibility;
        }
    }
}
