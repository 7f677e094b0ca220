/*
 * Evaluates one birth chart against every row of the yoga condition master. ComputeAll indexes the
 * positions, dignities, aspects, dignity rows and sign lords once into a shared Ctx, then walks
 * the rows in ascending No and routes each number through Evaluate to a rule method. Each rule
 * only reads from that Ctx and returns whether the combination holds plus a Japanese note.
 * ComputeAll packs that result with the row's name, category and condition text into a Yoga. Row
 * numbers without a rule give false with a fixed note instead of an error.
 */
using JyotishPro.Core.Astronomy;
using JyotishPro.Core.Charting;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Domain.Master;

namespace JyotishPro.Core.Yogas;

/// <summary>Master_ヨーガ条件の各行を判定エンジンにマップして評価する。</summary>
public static partial class YogaEvaluator
{
    /// <summary>
    /// Returns one Yoga per condition row, in ascending No, regardless of the order the rows arrive
    /// in.
    /// </summary>
    public static IReadOnlyList<Yoga> ComputeAll(
        BirthChart chart,
        IReadOnlyList<GrahaPosition> positions,
        IReadOnlyList<Dignity> dignities,
        IReadOnlyList<GrahaDrishti> drishtis,
        IReadOnlyList<DignityMasterRow> dignityRows,
        IReadOnlyList<AshtakutaGrahaMaitriRashiLordRow> rashiLordRows,
        IReadOnlyList<YogaConditionRow> conditionRows)
    {
        // Building Ctx turns each list into a dictionary, so a duplicate planet, rashi or master
        // row throws here before any row is evaluated.
        var ctx = new Ctx(chart, positions, dignities, drishtis, dignityRows, rashiLordRows);
        return conditionRows.OrderBy(r => r.No).Select(row =>
        {
            var (satisfied, note) = Evaluate(row.No, ctx);
            // The numeric No becomes the Yoga id through the invariant culture, so the text does
            // not depend on the current culture.
            return new Yoga(row.No.ToString(System.Globalization.CultureInfo.InvariantCulture), row.YogaName, row.Category, satisfied, row.ConditionExpression, note);
        }).ToList();
    }

    /// <summary>
    /// Maps master row numbers to rule methods; 2–6 reuse one rule per planet and 13–15 reuse one
    /// rule per dusthana house.
    /// </summary>
    private static (bool Satisfied, string Note) Evaluate(int no, Ctx c) => no switch
    {
        1 => Gajakesari(c),
        2 => Mahapurusha(c, Graha.Mars),
        3 => Mahapurusha(c, Graha.Mercury),
        4 => Mahapurusha(c, Graha.Jupiter),
        5 => Mahapurusha(c, Graha.Venus),
        6 => Mahapurusha(c, Graha.Saturn),
        7 => Budhaditya(c),
        8 => ChandraMangala(c),
        9 => RajaYoga(c),
        10 => DhanaYoga(c),
        11 => Kemadruma(c),
        12 => KemadrumaBhanga(c),
        13 => VipreetaRaja(c, 6),
        14 => VipreetaRaja(c, 8),
        15 => VipreetaRaja(c, 12),
        16 => Neechabhanga(c),
        17 => Sunapha(c),
        18 => Anapha(c),
        19 => Durudhara(c),
        20 => AdhiYoga(c),
        21 => Saraswati(c),
        22 => Parivartana(c),
        23 => Vasumati(c),
        24 => Amala(c),
        _ => (false, "v1未実装のヨーガ番号です。")
    };

    /// <summary>
    /// Read-only lookup built once per chart and shared by every rule; all house numbers it returns
    /// are 1–12.
    /// </summary>
    private sealed class Ctx
    {
        private readonly BirthChart _chart;
        private readonly IReadOnlyDictionary<Graha, GrahaPosition> _positions;
        private readonly IReadOnlyDictionary<Graha, Dignity> _dignities;
        private readonly IReadOnlyDictionary<Graha, GrahaDrishti> _drishtis;
        private readonly IReadOnlyDictionary<Graha, DignityMasterRow> _dignityRows;
        private readonly IReadOnlyDictionary<Rashi, Graha> _rashiLord;

        public Ctx(BirthChart chart, IReadOnlyList<GrahaPosition> positions, IReadOnlyList<Dignity> dignities,
            IReadOnlyList<GrahaDrishti> drishtis, IReadOnlyList<DignityMasterRow> dignityRows,
            IReadOnlyList<AshtakutaGrahaMaitriRashiLordRow> rashiLordRows)
        {
            _chart = chart;
            // The lookups below throw KeyNotFoundException for a planet absent from these inputs,
            // so rules that scan every Graha value need complete positions and dignities.
            _positions = positions.ToDictionary(p => p.Graha);
            _dignities = dignities.ToDictionary(d => d.Graha);
            _drishtis = drishtis.ToDictionary(d => d.FromGraha);
            // Master rows are keyed by the parsed planet and rashi text, so two rows that parse to
            // the same value throw on the duplicate key.
            _dignityRows = dignityRows.ToDictionary(r => MasterTextParsing.ParseGraha(r.Planet));
            _rashiLord = rashiLordRows.ToDictionary(r => MasterTextParsing.ParseRashi(r.Rashi), r => MasterTextParsing.ParseGraha(r.Lord));
        }

        public GrahaPosition Position(Graha g) => _positions[g];
        public Dignity Dignity(Graha g) => _dignities[g];
        public DignityMasterRow DignityRow(Graha g) => _dignityRows[g];
        public Rashi MoonRashi => _positions[Graha.Moon].Rashi;
        /// <summary>
        /// House counted from the chart through ChartGeometry, in contrast to HouseFromMoon, which
        /// counts from the Moon's sign.
        /// </summary>
        public int HouseOfGraha(Graha g) => ChartGeometry.HouseOfRashi(_positions[g].Rashi, _chart);
        public int HouseFromMoon(Graha g) => ChartGeometry.HouseFrom(MoonRashi, _positions[g].Rashi);
        public bool IsInHouses(Graha g, params int[] houses) => houses.Contains(HouseOfGraha(g));
        /// <summary>
        /// Resolves the rashi on the given house, then that rashi's lord from the master table.
        /// </summary>
        public Graha LordOfHouse(int house) => _rashiLord[ChartGeometry.RashiOfHouse(house, _chart)];
        public Graha RashiLordOf(Rashi r) => _rashiLord[r];
        /// <summary>
        /// Only exalted, moolatrikona and own-sign dignities count as strong; friendly signs do
        /// not.
        /// </summary>
        public bool IsStrong(Graha g) => Dignity(g).Status is DignityStatus.Exalted or DignityStatus.Moolatrikona or DignityStatus.OwnSign;

        public bool Aspects(Graha from, Graha to)
        {
            if (!_drishtis.TryGetValue(from, out var d)) return false;
            // Offsets count inclusively from the aspecting planet's house: FromHouse 10 with
            // offset 7 gives ((9 + 6) % 12) + 1 = 4, and offset 1 is its own house. A planet with
            // no drishti entry aspects nothing.
            return d.AspectedHouses.Select(off => ((d.FromHouse - 1 + off - 1) % 12) + 1).Contains(HouseOfGraha(to));
        }
        /// <summary>
        /// True when either planet aspects the other; a one-way aspect is enough.
        /// </summary>
        public bool MutualAspect(Graha a, Graha b) => Aspects(a, b) || Aspects(b, a);
        /// <summary>
        /// True only when each planet sits in a sign ruled by the other.
        /// </summary>
        public bool IsExchange(Graha a, Graha b) => _rashiLord[_positions[a].Rashi] == b && _rashiLord[_positions[b].Rashi] == a;
        /// <summary>
        /// Houses 1, 4, 7 and 10 counted either from the chart or from the Moon's sign.
        /// </summary>
        public bool KendraFromLagnaOrMoon(Graha g) => IsInHouses(g, 1, 4, 7, 10) || HouseFromMoon(g) is 1 or 4 or 7 or 10;
    }

    /// <summary>
    /// Serves rows 2–6: the planet must be both in a kendra and strong per IsStrong; the note
    /// reports its house and dignity either way.
    /// </summary>
    private static (bool, string) Mahapurusha(Ctx c, Graha graha)
    {
        var house = c.HouseOfGraha(graha);
        bool kendra = house is 1 or 4 or 7 or 10;
        bool strong = c.IsStrong(graha);
        var satisfied = kendra && strong;
        return (satisfied, $"{JyotishGlossary.JapaneseName(graha)}は第{house}室（{(kendra ? "ケンドラ" : "非ケンドラ")}）・品位={JyotishGlossary.JapaneseName(c.Dignity(graha).Status)}。");
    }

    private static (bool, string) Budhaditya(Ctx c)
    {
        // The yoga depends only on sharing a house; the 14-degree test below only picks the note
        // wording. Sun at 100° and Mercury at 108° give 8°, the strong form.
        bool sameRashi = c.HouseOfGraha(Graha.Sun) == c.HouseOfGraha(Graha.Mercury);
        double diff = AngleMath.AngularDistance(c.Position(Graha.Sun).SiderealLongitude, c.Position(Graha.Mercury).SiderealLongitude);
        bool strong = sameRashi && diff <= 14.0;
        return (sameRashi, sameRashi ? (strong ? $"太陽・水星が合（離角{diff:0.#}度・強い形）。" : $"太陽・水星が合（離角{diff:0.#}度・弱い形）。") : "太陽・水星は合を形成していない。");
    }

    private static (bool, string) ChandraMangala(Ctx c)
    {
        bool same = c.Position(Graha.Moon).Rashi == c.Position(Graha.Mars).Rashi;
        // Mars in the 7th sign from the Moon; this cannot coincide with the same-sign case, so the
        // note shows only one of the two.
        bool seventh = ChartGeometry.HouseFrom(c.Position(Graha.Moon).Rashi, c.Position(Graha.Mars).Rashi) == 7;
        return (same || seventh, same ? "月・火星が合（強）。" : seventh ? "月・火星が第7室相互関係（準）。" : "月・火星に合/対向関係なし。");
    }

    private static (bool, string) RajaYoga(Ctx c)
    {
        // Distinct removes a planet listed twice in a group when it rules two of its houses; the
        // lord of house 1 appears in both groups.
        var kendraLords = new[] { 1, 4, 7, 10 }.Select(c.LordOfHouse).Distinct().ToList();
        var trikonaLords = new[] { 1, 5, 9 }.Select(c.LordOfHouse).Distinct().ToList();
        var reasons = new List<string>();
        foreach (var k in kendraLords)
        {
            foreach (var t in trikonaLords)
            {
                // A planet that rules both a kendra and a trikona is not paired with itself.
                if (k == t) continue;
                // Conjunction, aspect and exchange are tried in that order, and each pair records
                // only the first that holds.
                if (c.HouseOfGraha(k) == c.HouseOfGraha(t)) reasons.Add(JyotishGlossary.JapaneseName(k) + "(ケンドラ支配)と" + JyotishGlossary.JapaneseName(t) + "(トリコーナ支配)が合");
                else if (c.MutualAspect(k, t)) reasons.Add(JyotishGlossary.JapaneseName(k) + "(ケンドラ支配)と" + JyotishGlossary.JapaneseName(t) + "(トリコーナ支配)が相互アスペクト");
                else if (c.IsExchange(k, t)) reasons.Add(JyotishGlossary.JapaneseName(k) + "(ケンドラ支配)と" + JyotishGlossary.JapaneseName(t) + "(トリコーナ支配)が支配室交換(パリヴァルタナ)");
            }
        }
        var satisfied = reasons.Count > 0;
        // Distinct drops identical reason strings before they are joined.
        return (satisfied, satisfied ? string.Join("／", reasons.Distinct()) : "ケンドラ支配星・トリコーナ支配星間の合/アスペクト/交換なし。");
    }

    private static (bool, string) DhanaYoga(Ctx c)
    {
        var lord2 = c.LordOfHouse(2);
        var lord11 = c.LordOfHouse(11);
        // The basic form also holds when one planet rules both the 2nd and 11th.
        bool basic = lord2 == lord11 || c.HouseOfGraha(lord2) == c.HouseOfGraha(lord11) || c.MutualAspect(lord2, lord11) || c.IsExchange(lord2, lord11);
        var lord5 = c.LordOfHouse(5);
        var lord9 = c.LordOfHouse(9);
        // The extended form holds if the lord of the 5th or 9th occupies the 2nd or 11th; either
        // form makes the row true.
        bool ext = c.IsInHouses(lord5, 2, 11) || c.IsInHouses(lord9, 2, 11);
        string note = basic
            ? (ext ? "基本形（2室・11室支配星の結合）＋拡張形（5/9室支配星の2/11室在住）の両方に該当。" : "基本形（2室・11室支配星の合/アスペクト/交換）に該当。")
            : (ext ? "拡張形（5室または9室支配星が2室または11室に在住）に該当。" : "基本形・拡張形とも非該当。");
        return (basic || ext, note);
    }

    /// <summary>
    /// The Sun and Moon are in neither group, so they never block or supply a benefic in the house
    /// checks below.
    /// </summary>
    private static readonly Graha[] NaturalBenefics = { Graha.Mercury, Graha.Jupiter, Graha.Venus };
    private static readonly Graha[] NaturalMalefics = { Graha.Mars, Graha.Saturn, Graha.Rahu, Graha.Ketu };

    private static (bool, string) Kemadruma(Ctx c)
    {
        // Only these five planets count; the Sun, Rahu and Ketu are left out, as the note states.
        // The row is true when none of them is 2nd or 12th from the Moon.
        var planets = new[] { Graha.Mars, Graha.Mercury, Graha.Jupiter, Graha.Venus, Graha.Saturn };
        var occupying = planets.Where(g => c.HouseFromMoon(g) is 2 or 12).ToList();
        bool satisfied = occupying.Count == 0;
        return (satisfied, satisfied ? "月の第2室・第12室（太陽・ラーフ・ケートゥを除く）に在住する惑星なし。" : "月の第2室/第12室に" + string.Join("・", occupying.Select(JyotishGlossary.JapaneseName)) + "が在住（ケーマドルマ非成立）。");
    }

    private static (bool, string) KemadrumaBhanga(Ctx c)
    {
        var reasons = new List<string>();
        // Unlike Kemadruma, this check also counts Rahu and Ketu.
        var kendraFromMoon = new[] { Graha.Mars, Graha.Mercury, Graha.Jupiter, Graha.Venus, Graha.Saturn, Graha.Rahu, Graha.Ketu }.Where(g => c.HouseFromMoon(g) is 1 or 4 or 7 or 10).ToList();
        if (kendraFromMoon.Count > 0) reasons.Add("(a)月から見たケンドラに" + string.Join("・", kendraFromMoon.Select(JyotishGlossary.JapaneseName)) + "が在住");
        if (c.HouseOfGraha(Graha.Moon) is 1 or 4 or 7 or 10 && c.Aspects(Graha.Jupiter, Graha.Moon)) reasons.Add("(b)月がラグナから見たケンドラに在住し木星のアスペクトを受ける");
        // Tests every Graha value, so positions must hold an entry for each one.
        if (Enum.GetValues<Graha>().Any(g => c.HouseOfGraha(g) is 1 or 4 or 7 or 10)) reasons.Add("(c)ラグナから見たケンドラに惑星が在住");
        // Within 12 degrees of opposition: a Sun–Moon distance of 170° gives |170 − 180| = 10,
        // which passes.
        bool isNearFullMoon = Math.Abs(AngleMath.AngularDistance(c.Position(Graha.Sun).SiderealLongitude, c.Position(Graha.Moon).SiderealLongitude) - 180.0) <= 12.0;
        bool benefic = NaturalBenefics.Any(b => c.Position(Graha.Moon).Rashi == c.Position(b).Rashi);
        if (isNearFullMoon && benefic) reasons.Add("(d)満月かつ吉星と合");
        // Any one of (a)–(d) makes the row true; all matching reasons are joined into the note.
        var satisfied = reasons.Count > 0;
        return (satisfied, satisfied ? string.Join("／", reasons) + "（ケーマドルマは相殺され成立しにくい。単独確定は稀）。" : "相殺条件(a)-(d)いずれも非該当。");
    }

    private static (bool, string) VipreetaRaja(Ctx c, int dusthanaHouse)
    {
        var lord = c.LordOfHouse(dusthanaHouse);
        bool inDusthana = c.IsInHouses(lord, 6, 8, 12);
        // Only conjunction or aspect with lords of 1, 5, 9 or 10 (other than the dusthana lord
        // itself) spoils the yoga; exchange is not checked here.
        var linkedToGood = new[] { 1, 5, 9, 10 }.Select(c.LordOfHouse).Distinct().Where(g => g != lord).Any(g => c.HouseOfGraha(lord) == c.HouseOfGraha(g) || c.MutualAspect(lord, g));
        // Example: the 6th lord in house 8 with no such link satisfies row 13.
        bool satisfied = inDusthana && !linkedToGood;
        return (satisfied, $"第{dusthanaHouse}室支配星={JyotishGlossary.JapaneseName(lord)}は第{c.HouseOfGraha(lord)}室に在住" +
            $"（{(inDusthana ? "ドゥスターナ内" : "ドゥスターナ外")}）。1/5/9/10室支配星との結合={(linkedToGood ? "あり" : "なし")}。");
    }

    private static (bool, string) Neechabhanga(Ctx c)
    {
        // Scans every Graha value, so dignities must hold an entry for each one; with no
        // debilitated planet the row is false.
        var debilitated = Enum.GetValues<Graha>().Where(g => c.Dignity(g).Status == DignityStatus.Debilitated).ToList();
        if (debilitated.Count == 0) return (false, "減衰している惑星がないため対象外。");
        var reasons = new List<string>();
        foreach (var planet in debilitated)
        {
            var row = c.DignityRow(planet);
            // Dispositor is the lord of the sign the debilitated planet occupies; the exaltation
            // lord rules its exaltation sign from the master row.
            var dispositor = c.RashiLordOf(c.Position(planet).Rashi);
            var exaltationSign = MasterTextParsing.ParseRashi(row.ExaltationSign);
            var exaltationLord = c.RashiLordOf(exaltationSign);
            bool dispositorKendra = c.KendraFromLagnaOrMoon(dispositor);
            bool exaltationKendra = c.KendraFromLagnaOrMoon(exaltationLord);
            // Counts as an exchange when the dispositor stands in one of the debilitated planet's
            // own signs.
            bool exchange = MasterTextParsing.ParseRashiList(row.OwnSigns).Contains(c.Position(dispositor).Rashi);
            bool aspect = c.Aspects(dispositor, planet) || c.Aspects(exaltationLord, planet);
            // Planets meeting none of (a)–(d) are dropped; they appear in the note only when no
            // planet qualifies.
            if (!(dispositorKendra || exaltationKendra || exchange || aspect)) continue;
            var localReasons = new List<string>();
            if (dispositorKendra) localReasons.Add("(a)ディスポジターがケンドラ");
            if (exaltationKendra) localReasons.Add("(b)高揚支配星がケンドラ");
            if (exchange) localReasons.Add("(c)ディスポジターと交換");
            if (aspect) localReasons.Add("(d)ディスポジター/高揚支配星のアスペクト");
            reasons.Add(JyotishGlossary.JapaneseName(planet) + ": " + string.Join("・", localReasons));
        }
        var satisfied = reasons.Count > 0;
        return (satisfied, satisfied ? string.Join("／", reasons) : "減衰惑星（" + string.Join("・", debilitated.Select(JyotishGlossary.JapaneseName)) + "）はいずれも相殺条件に非該当。");
    }

    private static (bool, string) Sunapha(Ctx c) => MoonHouseOccupied(c, 2, "スナパ");
    private static (bool, string) Anapha(Ctx c) => MoonHouseOccupied(c, 12, "アナパ");

    /// <summary>
    /// Shared by Sunapha (2nd) and Anapha (12th): true when any of the five planets, excluding the
    /// Sun, Rahu and Ketu, occupies that house from the Moon.
    /// </summary>
    private static (bool, string) MoonHouseOccupied(Ctx c, int houseFromMoon, string label)
    {
        var occupying = new[] { Graha.Mars, Graha.Mercury, Graha.Jupiter, Graha.Venus, Graha.Saturn }.Where(g => c.HouseFromMoon(g) == houseFromMoon).ToList();
        var satisfied = occupying.Count > 0;
        return (satisfied, occupying.Count > 0 ? $"月の第{houseFromMoon}室に{string.Join("・", occupying.Select(JyotishGlossary.JapaneseName))}が在住（{label}）。" : $"月の第{houseFromMoon}室に該当惑星なし。");
    }

    private static (bool, string) Durudhara(Ctx c)
    {
        // Reuses the two rules' results and discards their notes; Durudhara is true only when both
        // hold.
        var (sunapha, _) = Sunapha(c);
        var (anapha, _) = Anapha(c);
        var both = sunapha && anapha;
        return (both, both ? "スナパ・アナパの複合（月の第2室・第12室の両方に惑星が在住）。" : "スナパ・アナパの複合条件を満たさない。");
    }

    private static (bool, string) AdhiYoga(Ctx c)
    {
        var reasons = new List<string>();
        // Each of the 6th, 7th and 8th from the Moon is judged on its own; one house with a
        // benefic and no malefic is enough.
        foreach (var house in new[] { 6, 7, 8 })
        {
            var benefics = NaturalBenefics.Where(b => c.HouseFromMoon(b) == house).ToList();
            if (benefics.Count == 0) continue;
            bool withMalefic = NaturalMalefics.Any(m => c.HouseFromMoon(m) == house);
            if (!withMalefic) reasons.Add($"第{house}室:{string.Join("・", benefics.Select(JyotishGlossary.JapaneseName))}");
        }
        return (reasons.Count > 0, reasons.Count > 0 ? "月から見て" + string.Join("／", reasons) + "に凶星同座なしで吉星在住。" : "月から見た第6/7/8室のいずれにも凶星なしの吉星在住が確認できない。");
    }

    private static (bool, string) Saraswati(Ctx c)
    {
        var allowedHouses = new HashSet<int> { 1, 2, 4, 5, 7, 9, 10 };
        // All three benefics must fall in the allowed houses counted from the chart; one outside
        // fails the test.
        bool beneficsInAllowedHouses = NaturalBenefics.All(g => allowedHouses.Contains(c.HouseOfGraha(g)));
        // Jupiter also passes here when in a great-friend or friend sign, wider than IsStrong
        // alone.
        var jupiterStrong = c.IsStrong(Graha.Jupiter) || c.Dignity(Graha.Jupiter).Status is DignityStatus.GreatFriend or DignityStatus.Friend;
        var satisfied = beneficsInAllowedHouses && jupiterStrong;
        // The two booleans are printed as True or False in the note.
        return (satisfied, $"水星・木星・金星の該当室在住={beneficsInAllowedHouses}。木星の強さ（定座/友好/高揚のいずれか）={jupiterStrong}。");
    }

    private static (bool, string) Parivartana(Ctx c)
    {
        var pairs = new List<string>();
        // Each unordered house pair is checked once, since b starts above a.
        for (int a = 1; a <= 12; a++)
        {
            for (int b = a + 1; b <= 12; b++)
            {
                var lordOfA = c.LordOfHouse(a);
                var lordOfB = c.LordOfHouse(b);
                // A planet ruling both houses cannot exchange with itself.
                if (lordOfA == lordOfB) continue;
                if (c.HouseOfGraha(lordOfA) != b || c.HouseOfGraha(lordOfB) != a) continue;
                // The first matching rule decides: any pair with house 3 is カーラ even when the
                // other house is 6, 8 or 12. A pair such as 2 and 11 falls through to その他.
                var category = a is 3 || b is 3 ? "カーラ"
                    : (a is 6 or 8 or 12 || b is 6 or 8 or 12) ? "ダイニヤ"
                    : (new HashSet<int> { 1, 4, 5, 7, 9, 10 }.Contains(a) && new HashSet<int> { 1, 4, 5, 7, 9, 10 }.Contains(b)) ? "マハー" : "その他";
                pairs.Add($"第{a}室⇔第{b}室（{JyotishGlossary.JapaneseName(lordOfA)}⇔{JyotishGlossary.JapaneseName(lordOfB)}・{category}）");
            }
        }
        return (pairs.Count > 0, pairs.Count > 0 ? string.Join("／", pairs) : "支配室交換の組は見つからない。");
    }

    private static (bool, string) Vasumati(Ctx c)
    {
        var houses = new[] { 3, 6, 10, 11 };
        // A house counts when a benefic occupies it and no malefic does; lagna and Moon bases are
        // judged separately, and either one satisfies the row.
        var fromLagna = houses.Where(h => NaturalBenefics.Any(b => c.HouseOfGraha(b) == h) && !NaturalMalefics.Any(m => c.HouseOfGraha(m) == h)).ToList();
        var fromMoon = houses.Where(h => NaturalBenefics.Any(b => c.HouseFromMoon(b) == h) && !NaturalMalefics.Any(m => c.HouseFromMoon(m) == h)).ToList();
        var satisfied = fromLagna.Count > 0 || fromMoon.Count > 0;
        return (satisfied, $"ラグナ基準の該当室={(fromLagna.Count > 0 ? string.Join("・", fromLagna) : "なし")}／" +
            $"月基準の該当室={(fromMoon.Count > 0 ? string.Join("・", fromMoon) : "なし")}。");
    }

    private static (bool, string) Amala(Ctx c)
    {
        // Same benefic-without-malefic test as Vasumati, for the 10th house only, from the lagna
        // or from the Moon.
        bool fromLagna = NaturalBenefics.Any(b => c.HouseOfGraha(b) == 10) && !NaturalMalefics.Any(m => c.HouseOfGraha(m) == 10);
        bool fromMoon = NaturalBenefics.Any(b => c.HouseFromMoon(b) == 10) && !NaturalMalefics.Any(m => c.HouseFromMoon(m) == 10);
        var satisfied = fromLagna || fromMoon;
        return (satisfied, $"ラグナ基準の第10室={(fromLagna ? "吉星のみ在住" : "非該当")}／月基準の第10室={(fromMoon ? "吉星のみ在住" : "非該当")}。");
    }
}
