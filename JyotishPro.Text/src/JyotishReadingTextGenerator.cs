/*
 * Turns one already calculated JyotishReading into a single Japanese reading text. Generate calls
 * a fixed sequence of static section writers, and they all append to one shared StringBuilder.
 * Standard sections always run; each premium deep-dive runs only when
 * PremiumReadingLibrary.Enabled is true and sits directly after the standard section it expands.
 * Sections read only from the reading, the normalized theme label, static text libraries and the
 * injected master provider, which is handed to the sections that look up trait, pada, dasha and
 * keyword text.
 */
using System.Text;
using JyotishPro.Application.Operations;
using JyotishPro.Application.Readings;
using JyotishPro.Core.Charting;
using JyotishPro.Core.Dasha;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Services;
using JyotishPro.Text.Library;

namespace JyotishPro.Text;

/// <summary>
/// ジョーティッシュの鑑定テキスト生成実装。
/// 唯一の鑑定テキストの出所として、計算済みの
/// <see cref="JyotishReading"/>のみをもとに日本語の読み物を組み立てる。
/// すべて公開日本語資料に基づく一般的な解釈であり、運勢を断定しない方針とする。
/// </summary>
public sealed class JyotishReadingTextGenerator : IJyotishReadingTextGenerator
{
    /// <summary>
    /// 出力時のグラハ順：太陽・月・火星・水星・木星・金星・土星・ラーフ・ケートゥ。
    /// </summary>
    private static readonly Graha[] GrahaOrder =
    {
        Graha.Sun, Graha.Moon, Graha.Mars, Graha.Mercury, Graha.Jupiter,
        Graha.Venus, Graha.Saturn, Graha.Rahu, Graha.Ketu,
    };

    /// <summary>
    /// Passed unchanged to the nakshatra, dasha and advice sections; being readonly and set once,
    /// every call to Generate uses the same provider.
    /// </summary>
    private readonly IJyotishMasterProvider _master;

    public JyotishReadingTextGenerator(IJyotishMasterProvider master)
    {
        // A null provider is rejected at construction so that no later Generate call can fail
        // partway through building a text.
        _master = master ?? throw new ArgumentNullException(nameof(master));
    }

    /// <inheritdoc/>
    public string Generate(JyotishReading reading, string theme)
    {
        // The reading must be non-null; theme is not checked here and goes straight to
        // NormalizeThemeLabel, whose result is reused for both the overview heading and the theme
        // section.
        ArgumentNullException.ThrowIfNull(reading);
        var themeLabel = ReadingMaster.NormalizeThemeLabel(theme);
        var sb = new StringBuilder();

        AppendOverview(sb, reading, themeLabel);
        // ラグナ深読みは恒常課金コンテンツ（PremiumReadingLibrary.Enabled）。OFFの間は標準読み物のみ。
        if (PremiumReadingLibrary.Enabled)
        {
            AppendLagnaDeepDive(sb, reading);
        }

        AppendChartOverview(sb, reading);
        if (PremiumReadingLibrary.Enabled)
        {
            AppendGrahaRashiDeepDive(sb, reading);
        }

        if (PremiumReadingLibrary.Enabled)
        {
            AppendGrahaBhavaDeepDive(sb, reading);
        }

        AppendNakshatra(sb, reading, _master);
        if (PremiumReadingLibrary.Enabled)
        {
            AppendNakshatraDeepDive(sb, reading);
        }

        AppendCurrentDasha(sb, reading, _master);
        AppendYogas(sb, reading);
        if (PremiumReadingLibrary.Enabled)
        {
            AppendYogaDeepDive(sb, reading);
        }

        AppendSadeSatiAndGochara(sb, reading);
        if (PremiumReadingLibrary.Enabled)
        {
            AppendSadeSatiGocharaDeepDive(sb, reading);
        }

        AppendThemeDeepDive(sb, reading, themeLabel);
        AppendAdvice(sb, reading, _master);
        AppendClosing(sb);

        // Each section ends with AppendLine, and so does the disclaimer's last line, so TrimEnd
        // removes the trailing line break from the returned text.
        return sb.ToString().TrimEnd();
    }

    /// <summary>
    /// グラハ×ラーシ（命式：D1チャートの惑星×星座）深読みを出力する（恒常課金・PremiumReadingLibrary.Enabled時のみ呼ばれる）。
    /// </summary>
    private static void AppendGrahaRashiDeepDive(StringBuilder sb, JyotishReading reading)
    {
        sb.AppendLine("【グラハ×ラーシ深読み】");
        sb.AppendLine("命式の9グラハそれぞれについて、在住するラーシとの組み合わせをさらに深く読み解きます。");
        // Positions are sorted by their index in GrahaOrder. A graha absent from that array gets
        // index -1 and sorts first, and OrderBy keeps input order for equal keys; for example,
        // input Ketu, Surya prints Surya (index 0) before Ketu (index 8).
        foreach (var pos in reading.Positions.OrderBy(p => Array.IndexOf(GrahaOrder, p.Graha)))
        {
            // Pairs without a library entry are skipped silently, so the heading and intro lines
            // are written even when no entry at all is found.
            var entry = GrahaRashiLibrary.Find(pos.Graha, pos.Rashi);
            if (entry is null)
            {
                continue;
            }

            sb.AppendLine($"■ {entry.Title}");
            sb.AppendLine(entry.Body);
        }
        sb.AppendLine();
    }

    /// <summary>
    /// ナクシャトラ深読み（出生の月のナクシャトラの文面）を出力する（恒常課金）。
    /// 既存<see cref="AppendNakshatra"/>（パダ器質・総合トレイト）とは情報量を分離した別セクション。
    /// </summary>
    private static void AppendNakshatraDeepDive(StringBuilder sb, JyotishReading reading)
    {
        // First throws InvalidOperationException if Positions has no Chandra entry, so every
        // reading must include the Moon; AppendNakshatra depends on the same rule.
        var natalNakshatra = reading.Positions.First(p => p.Graha == Graha.Moon).Nakshatra;
        var entry = NakshatraLibrary.Find(natalNakshatra.Number);
        // With no library text for this nakshatra number, the whole section, heading included, is
        // left out.
        if (entry is null)
        {
            return;
        }

        sb.AppendLine("【ナクシャトラ深読み】");
        sb.AppendLine(entry.Body);
        sb.AppendLine();
    }

    /// <summary>
    /// ヨーガ深読み（命式に成立したヨーガ各項目の文面）を出力する（恒常課金）。
    /// </summary>
    private static void AppendYogaDeepDive(StringBuilder sb, JyotishReading reading)
    {
        // Only formed yogas count; with none, nothing at all is written here, whereas AppendYogas
        // explains the empty case in words.
        var formed = reading.Yogas.Where(y => y.IsFormed).ToList();
        if (formed.Count == 0)
        {
            return;
        }

        sb.AppendLine("【ヨーガ深読み】");
        foreach (var yoga in formed)
        {
            var entry = YogaLibrary.Find(yoga.Id);
            if (entry is null)
            {
                continue;
            }

            sb.AppendLine($"■ {entry.Title}");
            sb.AppendLine(entry.Body);
        }
        sb.AppendLine();
    }

    /// <summary>
    /// ラグナ深読み（ラグナ12星座ごとの相談文面）を出力する（恒常課金）。
    /// </summary>
    private static void AppendLagnaDeepDive(StringBuilder sb, JyotishReading reading)
    {
        // The lookup is keyed only by the ascendant rashi; a missing entry omits the section
        // entirely.
        var entry = LagnaLibrary.Find(reading.Chart.AscendantRashi);
        if (entry is null)
        {
            return;
        }

        sb.AppendLine("【ラグナ深読み】");
        sb.AppendLine(entry.Body);
        sb.AppendLine();
    }

    /// <summary>
    /// グラハ×バーヴァ（命式：D1チャートの惑星×ハウス）深読みを出力する（恒常課金）。
    /// 各惑星が在住するラーシから<see cref="ChartGeometry.HouseOfRashi"/>でハウス番号を求める。
    /// </summary>
    private static void AppendGrahaBhavaDeepDive(StringBuilder sb, JyotishReading reading)
    {
        sb.AppendLine("【グラハ×バーヴァ深読み】");
        sb.AppendLine("命式の9グラハそれぞれについて、在住するハウス（バーヴァ）との組み合わせをさらに深く読み解きます。");
        var chart = reading.Chart;
        foreach (var pos in reading.Positions.OrderBy(p => Array.IndexOf(GrahaOrder, p.Graha)))
        {
            // The house comes from HouseOfRashi on the graha's rashi and the chart, the same call
            // used by the chart overview and theme sections, so house numbers agree across the
            // text.
            var house = ChartGeometry.HouseOfRashi(pos.Rashi, chart);
            var entry = GrahaBhavaLibrary.Find(pos.Graha, house);
            if (entry is null)
            {
                continue;
            }

            sb.AppendLine($"■ {entry.Title}");
            sb.AppendLine(entry.Body);
        }
        sb.AppendLine();
    }

    /// <summary>
    /// サデサティ＋ゴーチャラの重ね読み深読みを出力する（恒常課金）。
    /// サデサティ位相概観（<see cref="SadeSatiGocharaLibrary.FindPhase"/>の"overview"）を出力し、
    /// そのあと現在のトランジット各グラハについて<see cref="SadeSatiGocharaLibrary.FindGochara"/>の固有文面を出力する。
    /// </summary>
    private static void AppendSadeSatiGocharaDeepDive(StringBuilder sb, JyotishReading reading)
    {
        sb.AppendLine("【サデサティ・ゴーチャラ深読み】");
        // The phase text is fetched with the fixed key "overview"; if it is missing, the heading
        // is still written and only the per-transit entries follow.
        var phase = SadeSatiGocharaLibrary.FindPhase(reading.SadeSati.Phase, "overview");
        if (phase is not null)
        {
            sb.AppendLine($"■ {phase.Title}");
            sb.AppendLine(phase.Body);
        }

        // Transits use the same GrahaOrder sort, and the lookup depends only on the graha, not on
        // its house, so a given graha always yields the same text here.
        foreach (var transit in reading.CurrentGochara.Transits.OrderBy(t => Array.IndexOf(GrahaOrder, t.Graha)))
        {
            var entry = SadeSatiGocharaLibrary.FindGochara(transit.Graha);
            if (entry is null)
            {
                continue;
            }

            sb.AppendLine($"■ {entry.Title}");
            sb.AppendLine(entry.Body);
        }
        sb.AppendLine();
    }

    // 総論：ラグナ・採用流派・ハウス方式等の計算条件。
    private static void AppendOverview(StringBuilder sb, JyotishReading reading, string themeLabel)
    {
        var chart = reading.Chart;
        var settings = chart.Settings;

        sb.AppendLine($"【総論（{themeLabel}）】");
        sb.AppendLine("パラーシャラ系インド占星術（ジョーティッシュ）の命式に基づき、あなたの持ち味と現在の流れを読み解きます。");
        // The degree uses the "0.0" format in the current culture, so 12.34 prints as "12.3" and
        // 12.36 as "12.4".
        sb.AppendLine(
            $"ラグナ（第1室・上昇点）は{JyotishGlossary.JapaneseName(chart.AscendantRashi)}、" +
            $"度数は{chart.AscendantDegreeInRashi:0.0}度です。" +
            "ラグナはあなたの第一印象・心身の器・人生への構えを示す最も基本となる指標です。");
        // RulesetId is printed as stored, while ayanamsa, house system and chart style go through
        // JapaneseName.
        sb.AppendLine(
            $"採用流派（ruleset）：{settings.RulesetId}／アヤナームシャ：{JyotishGlossary.JapaneseName(settings.Ayanamsa)}／" +
            $"ハウス方式：{JyotishGlossary.JapaneseName(settings.PrimaryHouseSystem)}／チャート様式：{JyotishGlossary.JapaneseName(settings.ChartStyle)}。" +
            "採用した流派・計算条件は結果画面・PDFでご確認いただけます。");
        sb.AppendLine();
    }

    // ラグナとチャート概観：ラグナ主星・9グラハをラーシ/第N室/品位つきで。
    private static void AppendChartOverview(StringBuilder sb, JyotishReading reading)
    {
        var chart = reading.Chart;
        // ToDictionary throws ArgumentException if two dignities share a graha, so Dignities must
        // hold at most one per graha; a graha without one shows "不明" below.
        var dignityByGraha = reading.Dignities.ToDictionary(d => d.Graha);

        sb.AppendLine("【ラグナとチャート概観】");

        // If the reading has no position for the lord of the ascendant rashi, only the lord
        // sentence is skipped and the rest of the section is still written.
        var lagnaLord = ReadingMaster.ClassicalRashiLord(chart.AscendantRashi);
        var lordPos = reading.Positions.FirstOrDefault(p => p.Graha == lagnaLord);
        if (lordPos is not null)
        {
            var lordHouse = ChartGeometry.HouseOfRashi(lordPos.Rashi, chart);
            sb.AppendLine(
                $"ラグナ主星（ラグネーシャ）は{JyotishGlossary.JapaneseName(lagnaLord)}で、" +
                $"{JyotishGlossary.JapaneseName(lordPos.Rashi)}（第{lordHouse}室）に在住しています。" +
                "ラグナ主星の状態は、人生全体をどう主体的に運んでいくかの" +
                "手がかりになるとされます。");
        }

        sb.AppendLine();
        sb.AppendLine("命式（D1・ラーシチャート）における9グラハの配置は次の通りです。");
        foreach (var pos in reading.Positions.OrderBy(p => Array.IndexOf(GrahaOrder, p.Graha)))
        {
            var house = ChartGeometry.HouseOfRashi(pos.Rashi, chart);
            var dignityText = dignityByGraha.TryGetValue(pos.Graha, out var dignity)
                ? JyotishGlossary.JapaneseName(dignity.Status)
                : "不明";
            var flags = new List<string>();
            if (pos.IsRetrograde)
            {
                flags.Add("逆行");
            }

            if (pos.IsCombust)
            {
                flags.Add("コンバスト");
            }

            // With both retrograde and combust set, this yields "・逆行・コンバスト" appended after the
            // dignity; with neither, it is an empty string.
            var flagText = flags.Count > 0 ? "・" + string.Join("・", flags) : "";

            sb.AppendLine(
                $"・{JyotishGlossary.JapaneseName(pos.Graha)}（{JyotishGlossary.ShortCode(pos.Graha)}）：" +
                $"{JyotishGlossary.JapaneseName(pos.Rashi)}（第{house}室）{pos.DegreeInRashi:0.0}度／" +
                $"品位＝{dignityText}{flagText}");
        }

        sb.AppendLine();
        sb.AppendLine("品位が示す星の強さを含め、各グラハの配置が示す意味は次の通りです。");
        // A second pass in the same order writes one house-based paragraph per graha, adding the
        // dignity line only for grahas that have a dignity entry.
        foreach (var pos in reading.Positions.OrderBy(p => Array.IndexOf(GrahaOrder, p.Graha)))
        {
            var house = ChartGeometry.HouseOfRashi(pos.Rashi, chart);
            sb.AppendLine(PlanetHouseReadingMaster.Get(pos.Graha, house));
            if (dignityByGraha.TryGetValue(pos.Graha, out var dignity))
            {
                sb.AppendLine($"品位＝{JyotishGlossary.JapaneseName(dignity.Status)}：{ReadingMaster.DignityColor(dignity.Status)}。");
            }
        }

        sb.AppendLine();

        // ナヴァームシャ（D9）要約：結婚運・魂の成熟度を論じる際の重要な補助チャート。
        // 計算済みリストがある場合のみ出力（キーが無ければスキップ）。
        if (reading.VargaPositions.TryGetValue(VargaChart.D9, out var d9Positions))
        {
            sb.AppendLine("ナヴァームシャ（D9）が示すもの：D9はD1（ラーシ）の配置をさらに精緻に読み解く分割図で、結婚運や魂の成熟度を深く見る際にとくに重視されます。9グラハのD9配置は次の通りです。");
            foreach (var pos in d9Positions.OrderBy(p => Array.IndexOf(GrahaOrder, p.Graha)))
            {
                // D9 lines come only from the graha and its D9 rashi; no house or dignity is
                // worked out for the divisional chart.
                sb.AppendLine($"・{PlanetRashiReadingMaster.Get(pos.Graha, pos.Rashi)}");
            }

            sb.AppendLine();
        }
    }

    // ナクシャトラ（ジャンマ・ナクシャトラ）セクション。
    private static void AppendNakshatra(StringBuilder sb, JyotishReading reading, IJyotishMasterProvider master)
    {
        // Number and pada from this nakshatra also key the master lookups for the trait and pada
        // note below.
        var moonNakshatra = reading.Positions.First(p => p.Graha == Graha.Moon).Nakshatra;

        sb.AppendLine("【ナクシャトラ（出生の月の宿）】");
        sb.AppendLine(
            $"出生時の月が位置する宿（ジャンマ・ナクシャトラ）は第{moonNakshatra.Number}宿「{moonNakshatra.JapaneseKana}（{moonNakshatra.SanskritName}）」、" +
            $"第{moonNakshatra.Pada}パダ、支配星は{JyotishGlossary.JapaneseName(moonNakshatra.RulingPlanet)}です。");
        sb.AppendLine(ReadingMaster.NakshatraTrait(master, moonNakshatra.Number));
        sb.AppendLine(ReadingMaster.PadaNote(master, moonNakshatra.Number, moonNakshatra.Pada));
        sb.AppendLine(
            "月のナクシャトラは、ヴィムショッタリ・ダシャーの起点であると同時に、" +
            "感情の反応の仕方や無意識の傾向を示す重要な指標とされます。");
        sb.AppendLine();
    }

    // 今のダシャーセクション：評価基準日（AsOfUtc）時点のマハー/アンタラ。
    private static void AppendCurrentDasha(StringBuilder sb, JyotishReading reading, IJyotishMasterProvider master)
    {
        sb.AppendLine("【今のダシャー（ヴィムショッタリ）】");
        var asOf = reading.CurrentGochara.AsOfUtc;
        // The gochara AsOfUtc serves as the evaluation date, so the dasha and the transit section
        // describe the same moment; the chart's DashaDepth is passed through unchanged.
        var narrative = ReadingMaster.CurrentDashaNarrative(
            master, reading.VimshottariTimeline, asOf, reading.Chart.Settings.DashaDepth);
        sb.AppendLine($"評価基準日（{ReadingMaster.FormatDate(asOf)}）時点の状況です。");
        // A null narrative means no period was found for the date, and the fixed out-of-range
        // sentence is printed instead.
        sb.AppendLine(narrative
                      ?? "評価基準日はヴィムショッタリ・ダシャーの表示範囲（出生〜120歳）の外にあるため、現行ダシャーは表示できません。");
        sb.AppendLine(
            "ダシャーは「いつ、どの惑星のテーマが前面に出やすいか」を示す人生の時間軸です。詳しい人生年表は専用の画面・PDFでご確認いただけます。");
        sb.AppendLine();
    }

    // ヨーガセクション。
    private static void AppendYogas(StringBuilder sb, JyotishReading reading)
    {
        sb.AppendLine("【ヨーガ（主要な組み合わせ）】");
        var allFormed = reading.Yogas.Where(y => y.IsFormed).ToList();

        if (allFormed.Count == 0)
        {
            sb.AppendLine(
                $"確認した主要ヨーガ{reading.Yogas.Count}種のうち、明確に成立と判定されたものはありませんでした。" +
                "ヨーガは複数の条件が同時に揃って初めて成立と判定される、比較的まれな組み合わせです。" +
                "成立が無いこと自体は特別な弱さを意味するものではなく、命式全体の総合力は他の指標（品位・ダシャー・ドリシュティ等）とあわせてご覧ください。");
        }
        else
        {
            // Yogas.Count is the total checked and allFormed.Count the formed subset; for example,
            // 14 checked with 2 formed prints "14種のうち、2種".
            sb.AppendLine($"確認した主要ヨーガ{reading.Yogas.Count}種のうち、{allFormed.Count}種が成立と判定されました。");

            // Evaluated over all yogas, this is true only when a yoga with Id "11" is formed; it
            // gates the note added under Id "12".
            var isKemadrumaFormed = reading.Yogas.Any(y => y.Id == "11" && y.IsFormed);

            foreach (var yoga in allFormed)
            {
                sb.AppendLine($"■ {yoga.Name}（{yoga.Category}）");
                sb.AppendLine(YogaReadingMaster.Get(yoga.Id));
                // Notes are printed only when they are not blank or whitespace.
                if (!string.IsNullOrWhiteSpace(yoga.Notes))
                {
                    sb.AppendLine($"成立根拠：{yoga.Notes}");
                }

                // ID 12 が成立していても ID 11（本来のケーマドルマ・ヨーガ）が非成立のときは、参考情報である旨を添える。
                if (yoga.Id == "12" && !isKemadrumaFormed)
                {
                    sb.AppendLine("（参考）本来のケーマドルマ・ヨーガ自体は今回は非成立のため、上記の相殺条件は参考情報です。");
                }
            }
        }

        sb.AppendLine();
    }

    // サデサティ＋ゴーチャラ（現在のトランジット）セクション。
    private static void AppendSadeSatiAndGochara(StringBuilder sb, JyotishReading reading)
    {
        sb.AppendLine("【サデサティ・ゴーチャラ（トランジット）】");
        sb.AppendLine(TransitReadingMaster.SadeSatiOverview);

        var sadeSati = reading.SadeSati;
        sb.AppendLine($"サデサティ：{TransitReadingMaster.DescribePhase(sadeSati.Phase)}");
        // The overall period is printed only when the phase is active and both bounds are present;
        // otherwise only the phase description appears.
        if (sadeSati.IsActive && sadeSati.OverallStartUtc.HasValue && sadeSati.OverallEndUtc.HasValue)
        {
            sb.AppendLine(
                $"今回のサデサティ全体の期間は、およそ{ReadingMaster.FormatDate(sadeSati.OverallStartUtc.Value)}から{ReadingMaster.FormatDate(sadeSati.OverallEndUtc.Value)}までと見積もられます" +
                "（土星の順行・逆行により実際の期間は前後することがあります）。");
        }

        sb.AppendLine();
        sb.AppendLine(TransitReadingMaster.GocharaOverview);
        sb.AppendLine("ゴーチャラ（評価基準日：" + ReadingMaster.FormatDate(reading.CurrentGochara.AsOfUtc) +
                      "時点）は次の通りです。木星・土星・ラーフ・ケートゥは動きが遅く、年単位のテーマに影響しやすい惑星です。");
        foreach (var transit in reading.CurrentGochara.Transits.OrderBy(t => Array.IndexOf(GrahaOrder, t.Graha)))
        {
            // Each transit gives two lines: a tendency phrase, then an indented line that joins
            // the planet description with the description of its house counted from the Moon.
            sb.AppendLine($"・{ReadingMaster.GocharaTendencyPhrase(transit)}");
            sb.AppendLine($"　{TransitReadingMaster.DescribeGocharaPlanet(transit.Graha)} {TransitReadingMaster.DescribeGocharaHouse(transit.HouseFromMoon)}");
        }

        sb.AppendLine();
    }

    // テーマ別深掘りセクション。
    private static void AppendThemeDeepDive(StringBuilder sb, JyotishReading reading, string themeLabel)
    {
        sb.AppendLine($"【テーマ別深掘り（{themeLabel}）】");
        sb.AppendLine(ReadingMaster.ThemeFraming(themeLabel));

        var chart = reading.Chart;

        foreach (var house in ReadingMaster.ThemeHouses(themeLabel))
        {
            // Planets are matched to a theme house by computing each one's house, so a house with
            // no occupants falls back to the sentence about its lord and aspects.
            var planetsInHouse = reading.Positions
                .Where(p => ChartGeometry.HouseOfRashi(p.Rashi, chart) == house)
                .Select(p => JyotishGlossary.JapaneseName(p.Graha))
                .ToList();
            // RashiOfHouse goes the other way, from house number to sign, to give the sign shown
            // for the house.
            var houseRashi = ChartGeometry.RashiOfHouse(house, chart);
            sb.AppendLine(
                $"・第{house}室（{JyotishGlossary.JapaneseName(houseRashi)}）：" +
                (planetsInHouse.Count > 0
                    ? string.Join("・", planetsInHouse) + "が在住しています。"
                    : "在住する惑星はありません（支配星の状態・アスペクトから読みます）。"));
        }

        foreach (var karaka in ReadingMaster.ThemeKarakas(themeLabel))
        {
            var pos = reading.Positions.FirstOrDefault(p => p.Graha == karaka);
            // A karaka without a position in the reading is skipped rather than reported.
            if (pos is null)
            {
                continue;
            }

            var house = ChartGeometry.HouseOfRashi(pos.Rashi, chart);
            sb.AppendLine(
                $"・{JyotishGlossary.JapaneseName(karaka)}（このテーマの重要なカーラカ）：" +
                $"{JyotishGlossary.JapaneseName(pos.Rashi)}（第{house}室）に在住しています。");
        }

        sb.AppendLine();
    }

    // 開運のヒントセクション。
    private static void AppendAdvice(StringBuilder sb, JyotishReading reading, IJyotishMasterProvider master)
    {
        sb.AppendLine("【開運のヒント】");

        var chart = reading.Chart;
        var asOf = reading.CurrentGochara.AsOfUtc;
        // The active period is looked up separately from AppendCurrentDasha for the same date; if
        // none is found, maha is null and the dasha sentence is omitted.
        var active = VimshottariCalculator.FindActive(reading.VimshottariTimeline, asOf);
        var maha = active?.Maha;

        sb.AppendLine(
            $"あなたのラグナは{JyotishGlossary.JapaneseName(chart.AscendantRashi)}です。" +
            $"{ReadingMaster.RashiKeyword(master, chart.AscendantRashi)} " +
            "この性質を無理に別のものへ変えようとするより、地の性質を活かせる場面を選ぶことが力になりやすいとされます。");

        if (maha is not null)
        {
            sb.AppendLine(
                $"現在は{JyotishGlossary.JapaneseName(maha.Lord)}のマハーダシャー期にあたるため、" +
                $"{ReadingMaster.DashaLordTheme(master, maha.Lord)}この時期のテーマを意識して過ごすと、流れに乗りやすくなります。");
        }

        // Only the first formed yoga, in the order of reading.Yogas, is used for the advice.
        var formedYoga = reading.Yogas.FirstOrDefault(y => y.IsFormed);
        if (formedYoga is not null)
        {
            sb.AppendLine(
                $"命式には「{formedYoga.Name}」が成立と判定されています。{YogaReadingMaster.Get(formedYoga.Id)} " +
                "この持ち味を意識的に活かす機会を作ることをおすすめします。");
        }

        sb.AppendLine();
    }

    // 定型免責文。
    private static void AppendClosing(StringBuilder sb)
    {
        sb.AppendLine("【鑑定にあたって】");
        // The disclaimer text comes from the default branding profile; as the last section, it
        // adds no trailing blank line.
        sb.AppendLine(JyotishBranding.DefaultProfile.Disclaimer);
        sb.AppendLine("採用したアヤナームシャ・ノード方式・ハウス方式等の計算条件は、鑑定情報欄とPDFでご確認いただけます。");
    }
}
