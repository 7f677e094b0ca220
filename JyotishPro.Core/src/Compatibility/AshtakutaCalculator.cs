/*
 * Scores compatibility from each partner's Moon. Compute finds both Moon positions and runs eight
 * scorers. Each scorer looks up rows in the supplied master tables and returns a KutaScore holding
 * its points, its maximum and a Japanese explanation. Compute then sums the points against 36 and,
 * if asked, runs the Mars check on each reading. Lookups use First, so a missing planet position,
 * table row or matrix cell throws InvalidOperationException instead of scoring zero. Several
 * lookups compare table text after StripParen cuts it at the first '(', so matrix keys must use
 * the cut form.
 */
using JyotishPro.Core.Charting;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Domain.Master;

namespace JyotishPro.Core.Compatibility;

public static class AshtakutaCalculator
{
    /// <summary>
    /// 新郎(groom)と新婦(bride)の月の位置からアシュタクータ（8項目・36点満点）の相性を計算する。
    /// </summary>
    public static AshtakutaResult Compute(
        JyotishReading groom, JyotishReading bride, AshtakutaMasterTables tables, bool applyManglikDosha)
    {
        // Only the Moon's sign, degree, nakshatra number and pada feed the eight factors. The
        // groom is always passed first, which matters for the groom-then-bride lookups in Varna,
        // Vashya and Gana.
        var groomMoon = groom.Positions.First(p => p.Graha == Graha.Moon);
        var brideMoon = bride.Positions.First(p => p.Graha == Graha.Moon);

        var kutas = new List<KutaScore>
        {
            Varna(groomMoon.Rashi, brideMoon.Rashi, tables.Varna),
            Vashya(groomMoon.Rashi, groomMoon.DegreeInRashi, brideMoon.Rashi, brideMoon.DegreeInRashi, tables.Vashya, tables.VashyaMatrix),
            Tara(groomMoon.Nakshatra.Number, brideMoon.Nakshatra.Number, tables.Tara),
            Yoni(groomMoon.Nakshatra.Number, brideMoon.Nakshatra.Number, tables.Yoni, tables.YoniMatrix),
            GrahaMaitri(groomMoon.Rashi, brideMoon.Rashi, tables.GrahaMaitriRashiLord, tables.GrahaMaitriFriendship, tables.GrahaMaitriScoring),
            Gana(groomMoon.Nakshatra.Number, brideMoon.Nakshatra.Number, tables.Gana, tables.GanaMatrix),
            Bhakoot(groomMoon.Rashi, brideMoon.Rashi, tables.GrahaMaitriRashiLord),
            Nadi(groomMoon.Nakshatra.Number, brideMoon.Nakshatra.Number, groomMoon.Nakshatra.Pada, brideMoon.Nakshatra.Pada, tables.Nadi),
        };

        // The eight maximums are 1+2+3+4+5+6+7+8 = 36, which matches the constant passed below.
        // Tara can give 1.5, so the total can be fractional.
        var total = kutas.Sum(k => k.Points);
        // With the check switched off, both results report no match and no cancelling conditions
        // rather than null.
        var groomDosha = applyManglikDosha ? ComputeManglik(groom) : new ManglikDoshaResult(false, false, Array.Empty<string>());
        var brideDosha = applyManglikDosha ? ComputeManglik(bride) : new ManglikDoshaResult(false, false, Array.Empty<string>());

        return new AshtakutaResult(kutas, total, 36, groomDosha, brideDosha);
    }

    private static KutaScore Varna(Rashi groom, Rashi bride, IReadOnlyList<AshtakutaVarnaRow> table)
    {
        var g = table.First(r => MasterTextParsing.ParseRashi(r.Rashi) == groom);
        var b = table.First(r => MasterTextParsing.ParseRashi(r.Rashi) == bride);
        // Equal ranks pass, so rank 2 against rank 2 scores the point; only a lower groom rank
        // scores 0.
        var pass = g.VarnaRank >= b.VarnaRank;
        return new KutaScore(KutaType.Varna, pass ? 1 : 0, 1,
            $"新郎={StripParen(g.Varna)}(階位{g.VarnaRank})・新婦={StripParen(b.Varna)}(階位{b.VarnaRank})");
    }

    private static KutaScore Vashya(Rashi groomRashi, double groomDeg, Rashi brideRashi, double brideDeg,
        IReadOnlyList<AshtakutaVashyaRow> table, IReadOnlyList<AshtakutaVashyaMatrixRow> matrix)
    {
        var gGroup = VashyaGroupOf(groomRashi, groomDeg, table);
        var bGroup = VashyaGroupOf(brideRashi, brideDeg, table);
        // The matrix is keyed by groom group, then bride group, using the cut group names.
        var cell = matrix.First(r => r.GroomGroup == gGroup && r.BrideGroup == bGroup);
        return new KutaScore(KutaType.Vashya, cell.Points, 2, $"新郎={gGroup}・新婦={bGroup}");
    }

    private static string VashyaGroupOf(Rashi rashi, double degInRashi, IReadOnlyList<AshtakutaVashyaRow> table)
    {
        // A sign split into two groups has two rows, told apart by the text of DegreeRange.
        var candidates = table.Where(r => MasterTextParsing.ParseRashi(r.Rashi) == rashi).ToList();
        if (candidates.Count == 1) return StripParen(candidates[0].VashyaGroup); // グループが一つだけの星座
        // グループが二つある星座は、星座内の度数で前半（15°未満）か後半（15°以上）の行を選ぶ。
        var firstHalf = degInRashi < 15;
        var half = firstHalf ? "前半" : "後半";
        // The label is matched by substring. A sign with no rows at all reaches this First and
        // throws.
        return StripParen(candidates.First(r => r.DegreeRange.Contains(half)).VashyaGroup);
    }

    private static KutaScore Tara(int groomNakshatra, int brideNakshatra, IReadOnlyList<AshtakutaTaraRow> table)
    {
        // The count is taken in both directions because the two directions usually give different
        // taras.
        var groomToBride = TaraNumberOf(groomNakshatra, brideNakshatra);
        var brideToGroom = TaraNumberOf(brideNakshatra, groomNakshatra);
        var gb = table.First(r => r.TaraNo == groomToBride).Classification.Trim();
        var bg = table.First(r => r.TaraNo == brideToGroom).Classification.Trim();
        var gbGood = gb == "吉"; var bgGood = bg == "吉";
        var gbBad = gb == "凶"; var bgBad = bg == "凶";
        // Both good gives 3 and both bad gives 0. Every other mix gives 1.5, including a
        // classification that is neither label.
        var points = gbGood && bgGood ? 3d : gbBad && bgBad ? 0d : 1.5;
        return new KutaScore(KutaType.Tara, points, 3, $"新郎→新婦=ターラ{groomToBride}({gb})・新婦→新郎=ターラ{brideToGroom}({bg})");
    }

    private static int TaraNumberOf(int fromNakshatra, int toNakshatra)
    {
        // Counts inclusively and wraps at 27. From 5 to 14 gives 9+1 = 10, which is tara 1. From
        // 14 to 5 gives (-9%27+27)%27+1 = 19, also tara 1.
        var d = ((toNakshatra - fromNakshatra) % 27 + 27) % 27 + 1;
        var mod = d % 9;
        // Counts of 9, 18 and 27 map to tara 9 instead of 0.
        return mod == 0 ? 9 : mod;
    }

    private static KutaScore Yoni(int groomNakshatra, int brideNakshatra,
        IReadOnlyList<AshtakutaYoniRow> table, IReadOnlyList<AshtakutaYoniMatrixRow> matrix)
    {
        var groomAnimal = table.First(r => r.NakshatraNo == groomNakshatra).YoniAnimal;
        var brideAnimal = table.First(r => r.NakshatraNo == brideNakshatra).YoniAnimal;
        // A shared animal scores the full 4 without consulting the matrix.
        if (groomAnimal == brideAnimal)
            return new KutaScore(KutaType.Yoni, 4, 4, $"同一動物({StripParen(groomAnimal)})");
        // Matrix pairs are unordered, so either orientation of a row matches.
        var match = matrix.FirstOrDefault(r =>
            (r.AnimalA == groomAnimal && r.AnimalB == brideAnimal)
            || (r.AnimalA == brideAnimal && r.AnimalB == groomAnimal));
        if (match is not null)
            return new KutaScore(KutaType.Yoni, match.Points, 4,
                $"{StripParen(groomAnimal)}⇔{StripParen(brideAnimal)}（{match.Basis}）");
        // Pairs not listed fall back to the row whose AnimalA is this catch-all label. That row
        // must exist, or First throws.
        var fallback = matrix.First(r => r.AnimalA == "その他未列挙の組み合わせ");
        return new KutaScore(KutaType.Yoni, fallback.Points, 4,
            $"{StripParen(groomAnimal)}⇔{StripParen(brideAnimal)}（この組み合わせの友好・敵対の定めは伝統的にも定説が少ないため、既定の中立{fallback.Points}点を採用）");
    }

    private static KutaScore GrahaMaitri(Rashi groomRashi, Rashi brideRashi,
        IReadOnlyList<AshtakutaGrahaMaitriRashiLordRow> rashiLordTable,
        IReadOnlyList<AshtakutaGrahaMaitriFriendshipRow> friendshipTable,
        IReadOnlyList<AshtakutaGrahaMaitriScoringRow> scoringTable)
    {
        var groomLord = RashiLordOf(groomRashi, rashiLordTable);
        var brideLord = RashiLordOf(brideRashi, rashiLordTable);
        // A shared lord scores the full 5 without consulting the friendship tables.
        if (groomLord == brideLord)
            return new KutaScore(KutaType.GrahaMaitri, 5, 5, $"両者の月ラーシ支配星が同一惑星（{JyotishGlossary.JapaneseName(groomLord)}）");
        // Natural relations are one-directional and can differ, so the scoring row is matched on
        // the ordered pair.
        var aToB = NaturalRelationLabel(groomLord, brideLord, friendshipTable);
        var bToA = NaturalRelationLabel(brideLord, groomLord, friendshipTable);
        var cell = scoringTable.First(r => r.RelationAToB == aToB && r.RelationBToA == bToA);
        return new KutaScore(KutaType.GrahaMaitri, cell.Points, 5,
            $"{JyotishGlossary.JapaneseName(groomLord)}→{JyotishGlossary.JapaneseName(brideLord)}={aToB}"
            + $"・{JyotishGlossary.JapaneseName(brideLord)}→{JyotishGlossary.JapaneseName(groomLord)}={bToA}");
    }

    private static Graha RashiLordOf(Rashi rashi, IReadOnlyList<AshtakutaGrahaMaitriRashiLordRow> table)
        => MasterTextParsing.ParseGraha(table.First(r => MasterTextParsing.ParseRashi(r.Rashi) == rashi).Lord);

    private static string NaturalRelationLabel(Graha from, Graha to, IReadOnlyList<AshtakutaGrahaMaitriFriendshipRow> table)
    {
        var row = table.First(r => MasterTextParsing.ParseGraha(r.Graha) == from);
        // Friend is checked before Enemy, so a graha listed in both counts as a friend. A graha
        // listed in neither is neutral.
        if (MasterTextParsing.ParseGrahaList(row.Friend).Contains(to)) return "友好";
        if (MasterTextParsing.ParseGrahaList(row.Enemy).Contains(to)) return "敵対";
        return "中立";
    }

    private static KutaScore Gana(int groomNakshatra, int brideNakshatra,
        IReadOnlyList<AshtakutaGanaRow> table, IReadOnlyList<AshtakutaGanaMatrixRow> matrix)
    {
        var groomGana = StripParen(table.First(r => r.NakshatraNo == groomNakshatra).Gana);
        var brideGana = StripParen(table.First(r => r.NakshatraNo == brideNakshatra).Gana);
        // Keyed groom then bride, so swapping the partners can change the score.
        var cell = matrix.First(r => r.GroomGana == groomGana && r.BrideGana == brideGana);
        return new KutaScore(KutaType.Gana, cell.Points, 6, $"新郎={groomGana}・新婦={brideGana}");
    }

    private static KutaScore Bhakoot(Rashi groomRashi, Rashi brideRashi,
        IReadOnlyList<AshtakutaGrahaMaitriRashiLordRow> rashiLordTable)
    {
        // Counts from the groom's sign to the bride's. A target 4 signs ahead gives 5 and the
        // reverse gives 9. For different signs the two counts always sum to 14; the same sign
        // gives 1 and 1.
        var groomToBride = ChartGeometry.HouseFrom(groomRashi, brideRashi);
        var brideToGroom = ChartGeometry.HouseFrom(brideRashi, groomRashi);
        // Only the 2-12, 5-9 and 6-8 pairs count as disorder. Every other distance, including 1-1
        // and 7-7, scores the full 7.
        bool Disorder(int a, int b) => new HashSet<(int, int)> { (2, 12), (12, 2), (5, 9), (9, 5), (6, 8), (8, 6) }.Contains((a, b));
        if (!Disorder(groomToBride, brideToGroom))
            return new KutaScore(KutaType.Bhakoot, 7, 7, $"距離{groomToBride}-{brideToGroom}室関係（ドーシャ対象外）");
        var groomLord = RashiLordOf(groomRashi, rashiLordTable);
        var brideLord = RashiLordOf(brideRashi, rashiLordTable);
        // A disordered pair is cancelled back to the full 7 when both Moon signs share a lord.
        return groomLord == brideLord
            ? new KutaScore(KutaType.Bhakoot, 7, 7, $"{groomToBride}-{brideToGroom}室関係だが両者の支配星が同一（{JyotishGlossary.JapaneseName(groomLord)}）のため相殺")
            : new KutaScore(KutaType.Bhakoot, 0, 7, $"{groomToBride}-{brideToGroom}室関係でバコート・ドーシャ該当（支配星不一致）");
    }

    private static KutaScore Nadi(int groomNakshatra, int brideNakshatra, int groomPada, int bridePada,
        IReadOnlyList<AshtakutaNadiRow> table)
    {
        var groomNadi = table.First(r => r.NakshatraNo == groomNakshatra).Nadi;
        var brideNadi = table.First(r => r.NakshatraNo == brideNakshatra).Nadi;
        // Different nadis score the full 8.
        if (groomNadi != brideNadi)
            return new KutaScore(KutaType.Nadi, 8, 8, $"新郎={StripParen(groomNadi)}・新婦={StripParen(brideNadi)}（相違）");
        // The same nadi is cancelled only when both partners are in the same nakshatra with
        // different padas. The same nadi in different nakshatras, or the same nakshatra and pada,
        // scores 0.
        if (groomNakshatra == brideNakshatra && groomPada != bridePada)
            return new KutaScore(KutaType.Nadi, 8, 8, $"同一ナーディ（{StripParen(groomNadi)}）だが同一ナクシャトラ内でパダが相違（例外1に該当し相殺）");
        return new KutaScore(KutaType.Nadi, 0, 8, $"同一ナーディ（{StripParen(groomNadi)}）＝ナーディ・ドーシャに該当");
    }

    /// <summary>
    /// マンガラ・ドーシャ判定（ラグナ基準・月基準の該当と相殺条件）。
    /// </summary>
    private static ManglikDoshaResult ComputeManglik(JyotishReading reading)
    {
        var mars = reading.Positions.First(p => p.Graha == Graha.Mars);
        var jupiter = reading.Positions.First(p => p.Graha == Graha.Jupiter);
        var saturn = reading.Positions.First(p => p.Graha == Graha.Saturn);
        var rahu = reading.Positions.First(p => p.Graha == Graha.Rahu);
        var moon = reading.Positions.First(p => p.Graha == Graha.Moon);

        // Counts from the ascendant through the chart's house list, then from the Moon's sign,
        // where the Moon's own sign is house 1.
        var marsHouseFromAsc = ChartGeometry.HouseOfRashi(mars.Rashi, reading.Chart);
        var marsHouseFromMoon = ChartGeometry.HouseFrom(moon.Rashi, mars.Rashi);
        // Both counts use the same six houses and are flagged separately. The cancelling
        // conditions below are reported alongside and do not clear these flags.
        var manglikHouses = new HashSet<int> { 1, 2, 4, 7, 8, 12 };
        bool ascMatch = manglikHouses.Contains(marsHouseFromAsc);
        bool moonMatch = manglikHouses.Contains(marsHouseFromMoon);

        var cancellationReasons = new List<string>();
        var marsDignity = reading.Dignities.First(d => d.Graha == Graha.Mars).Status;
        // Each condition is tested independently, so several can be listed together.
        if (marsDignity is DignityStatus.OwnSign or DignityStatus.Moolatrikona)
            cancellationReasons.Add("相殺条件1: 火星が定座（自星座）にある");
        if (marsDignity == DignityStatus.Exalted)
            cancellationReasons.Add("相殺条件2: 火星が高揚（山羊座）にある");
        var jupiterDrishti = reading.Drishtis.First(d => d.FromGraha == Graha.Jupiter);
        bool jupiterConj = mars.Rashi == jupiter.Rashi;
        // Each aspect offset is counted from Jupiter's house with wraparound. From house 10 with
        // offset 7, (10-1+7-1)%12+1 = 4. The result is compared with Mars's house from the
        // ascendant.
        var jupiterAspectsMars = jupiterDrishti.AspectedHouses
            .Select(off => ((jupiterDrishti.FromHouse - 1 + off - 1) % 12) + 1).Contains(marsHouseFromAsc);
        if (jupiterConj || jupiterAspectsMars)
            cancellationReasons.Add("相殺条件3: 火星が木星と合、または木星のアスペクトを受ける");
        var saturnHouse = ChartGeometry.HouseOfRashi(saturn.Rashi, reading.Chart);
        // This set leaves out house 2, unlike the Mars house set above.
        if (new HashSet<int> { 1, 4, 7, 8, 12 }.Contains(saturnHouse))
            cancellationReasons.Add("相殺条件4: 土星がラグナ/第4/7/8/12室のいずれかにある");
        // Conjunction means only the same sign; degrees are not compared.
        if (mars.Rashi == rahu.Rashi)
            cancellationReasons.Add("相殺条件5: 火星がラーフと合（アンガーラカ・ヨーガ）");

        return new ManglikDoshaResult(ascMatch, moonMatch, cancellationReasons);
    }

    private static string StripParen(string text)
    {
        var idx = text.IndexOf('(');
        // Text without '(' is returned whole. Any space before the parenthesis is kept.
        return idx < 0 ? text : text[..idx];
    }
}
