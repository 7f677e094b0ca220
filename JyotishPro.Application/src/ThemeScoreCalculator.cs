/*
 * Scores each life theme year by year by tying the theme to fixed houses, then checking, at one
 * instant per year (1 July UTC), the running dasha lords, the engine's transit snapshot and its
 * Sade Sati status against those houses. Compute works out each theme's house signs and lords
 * once, then calls BuildScore for every year. BuildScore checks the adjust case first; otherwise
 * it counts up to two matching signals to give a level from 0 to 2. ComputeCompatibilityOverlap
 * runs Compute for the relationship theme on two readings and merges each year's pair in
 * BuildOverlapScore. BuildProfile reads only the birth chart and ignores the year.
 */
using JyotishPro.Core.Charting;
using JyotishPro.Core.Dasha;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Domain.Master;
using JyotishPro.Core.Services;

namespace JyotishPro.Application.Operations;

/// <summary>
/// 特化テーマ（総合運・金運・健康・恋愛・結婚・仕事・転職・住まい・移動）を、
/// 年ごと（☆0～☆2／調子ぎみ）に算定するピュアな計算器。
/// ゴーチャラ（<see cref="JyotishPro.Core.Domain.GocharaSnapshot"/>）・サデサティ
/// （<see cref="JyotishPro.Core.Domain.SadeSatiStatus"/>）は<see cref="IJyotishEngine"/>から
/// 受け取るだけで、ここでは再実装しない。ダシャーは本人の命式
/// （<see cref="JyotishPro.Core.Domain.JyotishReading.VimshottariTimeline"/>）を直接引く。
/// </summary>
public static class ThemeScoreCalculator
{
    /// <summary>☆0（平常運）。</summary>
    public const int LevelNormal = 0;

    /// <summary>☆1。</summary>
    public const int LevelRising = 1;

    /// <summary>☆2。</summary>
    public const int LevelStrong = 2;

    /// <summary>「調子ぎみ」（サデサティ／ゴーチャラ「注意」の重なり — 強さではなく調子の段）。</summary>
    public const int LevelAdjust = 3;

    /// <summary>断定を避けるための共通の免責。</summary>
    public const string DisclaimerText = "流れの目安であり、出来事を断定するものではありません。";

    /// <summary>健康・体調テーマ専用の免責（病名・体の部位・時期を出さない）。</summary>
    public const string HealthDisclaimerText = "体調を整えたい年・生活で気をつけたい傾向の目安です。病名・体の部位・発症時期を示すものではありません。";

    /// <summary>恋愛・結婚テーマ専用の免責（婚期・出産の時期を断定しない）。</summary>
    public const string RelationshipDisclaimerText = "関係が動きやすい年の目安です。婚期・出産の時期を断定するものではありません。";

    /// <summary>住まい・移動テーマ専用の免責（インド占星術では方位を出さない旨を明示する）。</summary>
    public const string MovingDisclaimerText = "住まい・移動の動きが出やすい時期の目安です。インド占星術では方位までは判定しません（方位が出せるのは九星気学です）。";

    /// <summary>
    /// 横一覧表でテーマ名の右に添える印。
    /// 動きのないテーマにも一覧表の「行」は残す — 行そのものを落とさず、印で区別する。
    /// </summary>
    public const string NoMovementRowMark = "※";

    /// <summary><see cref="NoMovementRowMark"/> の脚注。</summary>
    public const string NoMovementRowFootnote = "※ 印のテーマは、この期間に大きな動きが見られません。";

    /// <summary>すべてのテーマ行が平常運（☆0）ならtrue。空ならfalse。</summary>
    public static bool IsAllNormal(IReadOnlyList<ThemeYearScore> scores)
    {
        // Empty input returns false, because All on its own would return true for an empty list.
        return scores.Count > 0 && scores.All(s => s.Level == LevelNormal);
    }

    /// <summary>動きのないテーマごとの一文。</summary>
    public static string NoMovementNoticeText(string themeLabel)
    {
        return "この期間、" + themeLabel + "に大きな動きは見られません。";
    }

    /// <summary>年ごとの算定に使う基準日（その年の7月1日 00:00 UTC）。</summary>
    public static DateTimeOffset AsOfFor(int year) => new(new DateTime(year, 7, 1, 0, 0, 0, DateTimeKind.Utc));

    /// <summary>テーマの表示名。</summary>
    public static string DisplayName(ThemeKind theme) => DisplayNames[theme];

    /// <summary>テーマに対応する宮（1-12）。</summary>
    public static IReadOnlyList<int> HousesFor(ThemeKind theme) => ThemeHouses[theme];

    /// <param name="engine">ゴーチャラ・サデサティの算出に使う（計算はここで再実装しない）。</param>
    /// <param name="master">室主・室名の解決に使う。</param>
    /// <param name="reading">算定に使う命式。</param>
    /// <param name="years">算定する年（昇順に揃える）。</param>
    /// <param name="themes">算定するテーマ。nullなら<see cref="AllThemes"/>の全テーマ。</param>
    public static IReadOnlyList<ThemeYearScore> Compute(
        IJyotishEngine engine,
        IJyotishMasterProvider master,
        JyotishReading reading,
        IReadOnlyList<int> years,
        IReadOnlyList<ThemeKind>? themes = null)
    {
        // All four are required; only themes may be null, and it falls back to every theme below.
        ArgumentNullException.ThrowIfNull(engine);
        ArgumentNullException.ThrowIfNull(master);
        ArgumentNullException.ThrowIfNull(reading);
        ArgumentNullException.ThrowIfNull(years);

        themes ??= AllThemes;
        var chart = reading.Chart;
        // Sorting here orders the results by theme first, then by ascending year, whatever order
        // the caller used; duplicate years are kept and scored twice.
        var sortedYears = years.OrderBy(y => y).ToList();
        var results = new List<ThemeYearScore>(themes.Count * sortedYears.Count);

        foreach (var theme in themes)
        {
            // ThemeHouses has an entry for every member of AllThemes; a ThemeKind missing from it
            // would throw KeyNotFoundException here.
            var houses = ThemeHouses[theme];
            // この命式でその宮の座に乗る星座。
            var houseRashis = houses.Select(h => ChartGeometry.RashiOfHouse(h, chart)).ToHashSet();
            // その宮の星座の支配星（室主）。
            var houseLords = houses
                .Select(h => HouseLord(h, chart, master))
                .Where(g => g is not null)
                .Select(g => g!.Value)
                .ToHashSet();

            foreach (var target in sortedYears)
            {
                // The dasha, transit and Sade Sati inputs are all sampled at this single instant,
                // so a period that starts or ends elsewhere in the year does not affect that
                // year's score.
                var asOf = AsOfFor(target);
                var active = VimshottariCalculator.FindActive(reading.VimshottariTimeline, asOf);
                var gochara = engine.ComputeGochara(reading, asOf);
                var sadeSati = engine.ComputeSadeSati(reading, asOf);
                results.Add(BuildScore(theme, target, houses, houseRashis, houseLords, reading, chart, master, active, gochara, sadeSati));
            }
        }

        return results;
    }

    /// <summary>宮<paramref name="house"/>（1-12）の星座の支配星（室主）。マスターにその星座の行がなければ<c>null</c>。</summary>
    private static Graha? HouseLord(int house, BirthChart chart, IJyotishMasterProvider master)
    {
        // Master rows number signs from 1 while the cast Rashi value is shifted by one, so the
        // first Rashi member matches RashiNo 1; when no row matches, null is returned and the lord
        // is left out of houseLords.
        var rashi = ChartGeometry.RashiOfHouse(house, chart);
        var rashiRow = master.RashiMasters.FirstOrDefault(r => r.RashiNo == (int)rashi + 1);
        return rashiRow is null ? null : MasterTextParsing.ParseGraha(rashiRow.RulingPlanet);
    }

    /// <summary>その星がテーマの宮の室主か、その宮の星座に在住しているかだけを見る。具体的な関わり方は<see cref="DescribeConnection"/>で別に出す。</summary>
    private static bool GrahaConnectsToTheme(Graha graha, JyotishReading reading, HashSet<Rashi> houseRashis, HashSet<Graha> houseLords)
    {
        // A lord connection succeeds without looking at placement; otherwise the planet must sit
        // in one of the theme's house signs, and a planet absent from Positions never connects.
        if (houseLords.Contains(graha))
        {
            return true;
        }

        var position = reading.Positions.FirstOrDefault(p => p.Graha == graha);
        return position is not null && houseRashis.Contains(position.Rashi);
    }

    /// <summary>
    /// Builds one theme-year result. The adjust level 3 takes precedence; otherwise the level is
    /// the number of connected signals among the mahadasha lord, the antardasha lord and favourable
    /// transits, capped at 2.
    /// </summary>
    private static ThemeYearScore BuildScore(
        ThemeKind theme,
        int year,
        IReadOnlyList<int> houses,
        HashSet<Rashi> houseRashis,
        HashSet<Graha> houseLords,
        JyotishReading reading,
        BirthChart chart,
        IJyotishMasterProvider master,
        (DashaPeriod Mahadasha, DashaPeriod Antardasha, DashaPeriod Pratyantardasha)? active,
        GocharaSnapshot gochara,
        SadeSatiStatus sadeSati)
    {
        // ④ サデサティ・ゴーチャラ「注意」の重なりがあれば「調子ぎみ」で返す。
        var houseTransits = gochara.Transits.Where(t => JyotishChangeTimelineBuilder.MajorTransitGrahas.Contains(t.Graha)).Where(t => houseRashis.Contains(t.TransitingRashi)).ToList();
        // Only transits of grahas in MajorTransitGrahas that land in one of the theme's signs
        // count, and Tendency is matched exactly, so a transit with any other tendency is neither
        // a warning nor favourable.
        var warnings = houseTransits.Where(t => t.Tendency == "注意").ToList();
        var favorable = houseTransits.Where(t => t.Tendency == "順調").ToList();
        // One warning transit, or an active Sade Sati, forces level 3 and skips the dasha checks
        // entirely; Sade Sati does not depend on the theme, so every theme gets level 3 in such a
        // year.
        if (warnings.Count > 0 || sadeSati.IsActive)
        {
            var reasonParts = new List<string>();
            var reasonTextParts = new List<string>();
            foreach (var w in warnings)
            {
                // Codes are joined with semicolons, e.g.
                // GOCHARA:<graha>:<tendency>;SADESATI:<phase>, and the text list holds the
                // readable sentences in the same order.
                reasonParts.Add($"GOCHARA:{w.Graha}:{w.Tendency}");
                reasonTextParts.Add($"ゴーチャラで{JyotishGlossary.JapaneseName(w.Graha)}が{HouseLabel(houses, w.TransitingRashi, chart, master)}へ入り、整えたい重なりです");
            }

            if (sadeSati.IsActive)
            {
                reasonParts.Add($"SADESATI:{sadeSati.Phase}");
                reasonTextParts.Add($"サデサティ（{JyotishGlossary.JapaneseName(sadeSati.Phase)}）の期間に重なります");
            }

            var adjustReasonText = string.Join("、", reasonTextParts) + "。整えたい時期です。";
            return new ThemeYearScore(theme, year, LevelAdjust, string.Join(";", reasonParts), adjustReasonText);
        }

        // ①② 現在のマハーダシャー／アンタルダシャーのロードがこの宮に関わるか。
        var fired = new List<(
            string Label,
            string Key,
            bool Connects,
            string Text)>();

        // The property pattern both checks that active has a value and binds the period; when
        // FindActive returns null, neither dasha contributes.
        if (active is { Mahadasha: { } maha })
        {
            var connects = GrahaConnectsToTheme(maha.Lord, reading, houseRashis, houseLords);
            // Text is built only for connecting lords, since entries that do not connect are
            // filtered out before the texts are joined.
            fired.Add(("マハーダシャー", "MD", connects, connects ? $"マハーダシャー{JyotishGlossary.JapaneseName(maha.Lord)}期が{DescribeConnection(maha.Lord, reading, houses, chart, master, houseLords)}" : ""));
        }

        if (active is { Antardasha: { } antar })
        {
            var connects = GrahaConnectsToTheme(antar.Lord, reading, houseRashis, houseLords);
            fired.Add(("アンタルダシャー", "AD", connects, connects ? $"アンタルダシャー{JyotishGlossary.JapaneseName(antar.Lord)}期が{DescribeConnection(antar.Lord, reading, houses, chart, master, houseLords)}" : ""));
        }

        // ③ ゴーチャラ
        var gocharaConnects = favorable.Count > 0;
        var gocharaText = gocharaConnects
            ? string.Join("、", favorable.Select(h => $"ゴーチャラで{JyotishGlossary.JapaneseName(h.Graha)}が{HouseLabel(houses, h.TransitingRashi, chart, master)}へ入り、既存の傾向判定は「順調」です"))
            : "";
        // The transit entry is always added, even with no favourable transit, and is then filtered
        // by Connects like the dasha entries.
        fired.Add(("ゴーチャラ", "GOCHARA", gocharaConnects, gocharaText));

        var firedActual = fired.Where(l => l.Connects).ToList();
        // Example: the mahadasha lord rules a theme house, the antardasha lord is unrelated, and
        // one favourable transit exists, so two entries fire and the level is 2; all three firing
        // still gives 2.
        var level = Math.Min(firedActual.Count, LevelStrong);
        // NONE marks a level 0 year; the keys keep the order MD, AD, GOCHARA, e.g. MD;GOCHARA.
        var reasonCode = firedActual.Count == 0 ? "NONE" : string.Join(";", firedActual.Select(l => l.Key));
        var reasonText = firedActual.Count == 0
            ? "この年は目立ったダシャー・ゴーチャラの重なりが見られず、平常運です。"
            : string.Join("、", firedActual.Select(l => l.Text)) + "。";
        return new ThemeYearScore(theme, year, level, reasonCode, reasonText);
    }

    /// <summary>❶ どの星がどのようにこの宮に関わるか。順番は「この宮を支配する星だから」を先にする。</summary>
    private static string DescribeConnection(
        Graha graha,
        JyotishReading reading,
        IReadOnlyList<int> houses,
        BirthChart chart,
        IJyotishMasterProvider master,
        HashSet<Graha> houseLords)
    {
        var roles = new List<string>();
        // The lord role is listed before residence; every theme house this graha rules is
        // labelled, so for Wealth with houses 2 and 11 under one planet both labels are joined.
        if (houseLords.Contains(graha))
        {
            var ruledHouseLabels = houses
                .Where(h => HouseLord(h, chart, master) == graha)
                .Select(h => HouseLabel(h, master))
                .ToList();
            if (ruledHouseLabels.Count > 0)
            {
                roles.Add(string.Join("・", ruledHouseLabels) + "の室主");
            }
        }

        var position = reading.Positions.FirstOrDefault(p => p.Graha == graha);
        if (position is not null)
        {
            // FirstOrDefault on ints yields 0 when no house matches, and since houses run from 1
            // to 12, 0 means the graha sits outside the theme's signs.
            var houseNo = houses.FirstOrDefault(h => ChartGeometry.RashiOfHouse(h, chart) == position.Rashi);
            if (houseNo is not 0)
            {
                roles.Add($"{HouseLabel(houseNo, master)}に在住");
            }
        }

        // The fallback that names all theme houses covers a graha for which neither role was
        // found.
        return roles.Count > 0 ? string.Join("・", roles) : string.Join("・", houses.Select(h => HouseLabel(h, master))) + "に関わっています";
    }

    private static string HouseLabel(int house, IJyotishMasterProvider master)
    {
        // Without a master row the label is only the house number, so missing master data changes
        // the text rather than failing.
        var row = master.HouseMasters.FirstOrDefault(h => h.HouseNo == house);
        return row is null ? $"第{house}室" : $"{row.JapaneseName}（第{house}室）";
    }

    /// <summary>ゴーチャラで<paramref name="transitingRashi"/>に当たる宮のラベルを作る（該当がなければ先頭の宮）。</summary>
    private static string HouseLabel(IReadOnlyList<int> houses, Rashi transitingRashi, BirthChart chart, IJyotishMasterProvider master)
    {
        // Falls back to the first theme house when no house sign equals the transit sign; callers
        // pass only transits already filtered to the theme's signs. houses must not be empty, or
        // houses[0] throws.
        var house = houses.FirstOrDefault(h => ChartGeometry.RashiOfHouse(h, chart) == transitingRashi, houses[0]);
        return HouseLabel(house, master);
    }

    /// <summary>このテーマの宮・在住惑星・室主のプロフィール（誕生チャートの固定の事実）。</summary>
    public static ThemeProfile BuildProfile(JyotishReading reading, IJyotishMasterProvider master, ThemeKind theme)
    {
        ArgumentNullException.ThrowIfNull(reading);
        ArgumentNullException.ThrowIfNull(master);

        var chart = reading.Chart;
        var houses = HousesFor(theme);
        var houseLabels = new List<string>();
        var occupantsText = new List<string>();
        var lordParts = new List<string>();
        foreach (var house in houses)
        {
            var rashi = ChartGeometry.RashiOfHouse(house, chart);
            houseLabels.Add($"{HouseLabel(house, master)}（{JyotishGlossary.JapaneseName(rashi)}）");
            // Occupants are found by mapping each planet's sign back to a house, the inverse of
            // RashiOfHouse used in the scoring path.
            var occupants = reading.Positions
                .Where(p => ChartGeometry.HouseOfRashi(p.Rashi, chart) == house)
                .Select(p => JyotishGlossary.JapaneseName(p.Graha))
                .ToList();
            occupantsText.Add(occupants.Count > 0 ? string.Join("・", occupants) : "在住惑星なし");
            var lord = HouseLord(house, chart, master);
            // A house with no lord found adds nothing to lordParts, which becomes the no-lord text
            // only when every theme house lacks one.
            if (lord is { } l)
            {
                var lordPosition = reading.Positions.FirstOrDefault(p => p.Graha == l);
                if (lordPosition is not null)
                {
                    var lordHouse = ChartGeometry.HouseOfRashi(lordPosition.Rashi, chart);
                    lordParts.Add($"室主{JyotishGlossary.JapaneseName(l)}は{JyotishGlossary.JapaneseName(lordPosition.Rashi)}（第{lordHouse}室）に在住");
                }
                else
                {
                    lordParts.Add($"室主{JyotishGlossary.JapaneseName(l)}");
                }
            }
        }

        var houseLabelText = string.Join("・", houseLabels);
        // Per-house occupant lists are separated by a slash, e.g. Wealth gives the house 2 list, a
        // slash, then the house 11 list.
        var occupantsJoined = string.Join("／", occupantsText);
        var lordJoined = lordParts.Count > 0 ? string.Join("・", lordParts) : "室主の該当なし";
        var summaryText = $"{DisplayName(theme)}に関わる室は{houseLabelText}です。在住惑星は{occupantsJoined}。{lordJoined}です。";
        return new ThemeProfile(houseLabelText, occupantsJoined, lordJoined, summaryText);
    }

    /// <summary>
    /// 恋愛・結婚テーマ（<see cref="ThemeKind.Relationship"/>）の年別スコアを、
    /// 本人のチャートと相手のチャートから組み立てる。
    /// </summary>
    public static IReadOnlyList<ThemeYearScore> ComputeCompatibilityOverlap(
        IJyotishEngine engine,
        IJyotishMasterProvider master,
        JyotishReading readingA,
        string labelA,
        JyotishReading readingB,
        string labelB,
        IReadOnlyList<int> years)
    {
        ArgumentNullException.ThrowIfNull(engine);
        ArgumentNullException.ThrowIfNull(master);
        ArgumentNullException.ThrowIfNull(readingA);
        ArgumentNullException.ThrowIfNull(readingB);
        ArgumentNullException.ThrowIfNull(labelA);
        ArgumentNullException.ThrowIfNull(labelB);
        ArgumentNullException.ThrowIfNull(years);

        // Both readings are scored for the same years; duplicate years in the input make
        // ToDictionary throw, because Compute returns one entry per listed year.
        var scoresA = Compute(engine, master, readingA, years, [ThemeKind.Relationship]).ToDictionary(s => s.Year);
        var scoresB = Compute(engine, master, readingB, years, [ThemeKind.Relationship]).ToDictionary(s => s.Year);
        // A year is kept only when both sides have a score, and the years are kept in ascending
        // order.
        var sortedYears = years.OrderBy(y => y).Where(scoresA.ContainsKey).Where(scoresB.ContainsKey).ToList();
        var results = new List<ThemeYearScore>(sortedYears.Count);
        foreach (var year in sortedYears)
        {
            results.Add(BuildOverlapScore(year, scoresA[year], scoresB[year], labelA, labelB));
        }

        return results;
    }

    private static ThemeYearScore BuildOverlapScore(int year, ThemeYearScore a, ThemeYearScore b, string labelA, string labelB)
    {
        // Adjust is level 3, which is not a strength, so it counts as -1 in the combined score
        // below.
        var aAdjust = a.Level == LevelAdjust;
        var bAdjust = b.Level == LevelAdjust;

        // 双方が「調子ぎみ」。
        if (aAdjust && bAdjust)
        {
            var bothText = $"{labelA}様・{labelB}様の双方が整えたい時期に重なります（{labelA}様: {a.ReasonText} / {labelB}様: {b.ReasonText}）";
            return new ThemeYearScore(
                ThemeKind.Relationship,
                year,
                LevelAdjust,
                "BOTH_ADJUST;A:" + a.ReasonCode + ";B:" + b.ReasonCode,
                bothText);
        }

        // Example: one side adjusting and the other at level 2 gives -1 + 2 = 1, which maps to
        // level 1; both at level 1 give 2, and any sum of 2 or more maps to level 2.
        var score = (aAdjust ? -1 : a.Level) + (bAdjust ? -1 : b.Level);
        var level = score switch
        {
            -1 => LevelAdjust,
            0 => LevelNormal,
            1 => LevelRising,
            _ => LevelStrong,
        };

        // 片方だけが「調子ぎみ」— 整えたい側を先に、もう片方を後に書く。
        if (aAdjust || bAdjust)
        {
            // The tuple swap puts the adjusting partner first in the text whether it is A or B,
            // while ReasonCode keeps the A-then-B order.
            var (adjustLabel, adjustScore, otherLabel, otherScore) = aAdjust ? (labelA, a, labelB, b) : (labelB, b, labelA, a);
            // The sentence depends on whether the other partner has any movement; only the first
            // form quotes both partners' reasons.
            var oneAdjustText = otherScore.Level > LevelNormal
                ? $"{adjustLabel}様に整えたい兆しがある一方、{otherLabel}様は恋愛・結婚運に動きが見られ、整えたい面と動きやすい面が同時に出やすい年です（{adjustLabel}様: {adjustScore.ReasonText} / {otherLabel}様: {otherScore.ReasonText}）"
                : $"{adjustLabel}様の側に負荷が寄りやすい年です（{adjustLabel}様: {adjustScore.ReasonText}）。{otherLabel}様はこの年、恋愛・結婚運に目立った重なりが見られません。";
            return new ThemeYearScore(
                ThemeKind.Relationship,
                year,
                level,
                "ONE_ADJUST;A:" + a.ReasonCode + ";B:" + b.ReasonCode,
                oneAdjustText);
        }

        // 気になる動きのない年（★1以上の側がないとき）は「平常運」。
        var firedNames = new List<string>();
        // Only partners above level 0 are named; when both are at level 0, the combined normal
        // sentence is used.
        if (a.Level > LevelNormal)
        {
            firedNames.Add(labelA);
        }

        if (b.Level > LevelNormal)
        {
            firedNames.Add(labelB);
        }

        var reasonCode = $"A:{a.ReasonCode};B:{b.ReasonCode}";
        var text = firedNames.Count == 0
            ? $"{labelA}様・{labelB}様とも、この年は恋愛・結婚運に目立った重なりが見られず、平常運です。"
            : $"{string.Join("・", firedNames)}様の恋愛・結婚運が動きやすい年です（{labelA}様: {a.ReasonText} {labelB}様: {b.ReasonText}）";
        return new ThemeYearScore(ThemeKind.Relationship, year, level, reasonCode, text);
    }

    /// <summary>
    /// This order sets the order of themes in the output of Compute when themes is null.
    /// </summary>
    public static readonly IReadOnlyList<ThemeKind> AllThemes =
    [
        ThemeKind.Overall,
        ThemeKind.Wealth,
        ThemeKind.Health,
        ThemeKind.Relationship,
        ThemeKind.Career,
        ThemeKind.Moving,
    ];

    private static readonly IReadOnlyDictionary<ThemeKind, string> DisplayNames = new Dictionary<ThemeKind, string>
    {
        [ThemeKind.Overall] = "総合運",
        [ThemeKind.Wealth] = "金運",
        [ThemeKind.Health] = "健康・体調",
        [ThemeKind.Relationship] = "恋愛・結婚",
        [ThemeKind.Career] = "仕事・転職",
        [ThemeKind.Moving] = "住まい・移動",
    };

    /// <summary>
    /// Each theme maps to fixed house numbers from 1 to 12; Wealth is the only theme spanning two
    /// houses, so its sign and lord sets can hold two entries.
    /// </summary>
    private static readonly IReadOnlyDictionary<ThemeKind, int[]> ThemeHouses = new Dictionary<ThemeKind, int[]>
    {
        [ThemeKind.Overall] = [1],
        [ThemeKind.Wealth] = [2, 11],
        [ThemeKind.Health] = [6],
        [ThemeKind.Relationship] = [7],
        [ThemeKind.Career] = [10],
        [ThemeKind.Moving] = [4],
    };

    /// <summary>テーマ専用ページに並べる誕生チャートの固定の事実。</summary>
    public sealed record ThemeProfile(string HouseLabel, string OccupantsText, string LordText, string SummaryText);
}
