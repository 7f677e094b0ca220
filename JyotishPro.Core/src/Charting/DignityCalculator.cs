/*
 * Assigns each planet a dignity by testing its sign against master-table rows in a fixed order:
 * exaltation, then debilitation, then the moolatrikona range, then own sign, and last the compound
 * friendship with the lord of the sign it occupies. ComputeAll passes every call the whole
 * position list, because that last step needs the sign the lord itself occupies. Degree texts in
 * the tables are parsed here from a degrees-and-minutes form and from a degree-range form. Rahu
 * and Ketu skip every test.
 */
using System.Text.RegularExpressions;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Domain.Master;

namespace JyotishPro.Core.Charting;

public static class DignityCalculator
{
    public static IReadOnlyList<Dignity> ComputeAll(
        IReadOnlyList<GrahaPosition> positions,
        IReadOnlyList<DignityMasterRow> dignityRows,
        IReadOnlyList<FriendshipRow> friendshipRows,
        IReadOnlyList<AshtakutaGrahaMaitriRashiLordRow> rashiLordRows) =>
        positions.Select(p => ComputeOne(p, positions, dignityRows, friendshipRows, rashiLordRows)).ToList();

    private static Dignity ComputeOne(
        GrahaPosition p,
        IReadOnlyList<GrahaPosition> all,
        IReadOnlyList<DignityMasterRow> dignityRows,
        IReadOnlyList<FriendshipRow> friendshipRows,
        IReadOnlyList<AshtakutaGrahaMaitriRashiLordRow> rashiLordRows)
    {
        bool combust = p.IsCombust;

        // Rahu and Ketu always come back Neutral, and combustion is forced to false even if the
        // position is flagged combust.
        if (p.Graha is Graha.Rahu or Graha.Ketu)
        {
            return new Dignity(p.Graha, DignityStatus.Neutral, null, p.IsRetrograde, false,
                "ラーフ/ケートゥは既定で品位判定を適用しない（中立固定。検証チェックリスト§1-1 #9・古典間で定説なし）。");
        }

        // First throws if the table has no row for this planet, so the dignity table must cover
        // all seven planets.
        var row = dignityRows.First(r => MasterTextParsing.ParseGraha(r.Planet) == p.Graha);

        var (exaltationRashi, exaltationDegree) = ParseSignDegree(row.ExaltationSign, row.ExaltationDegree);
        // Exaltation is tested before every later case, so a sign that is both the exaltation sign
        // and the moolatrikona sign reports Exalted.
        if (p.Rashi == exaltationRashi)
        {
            // The exact point uses a tolerance of 0.01 degree: with an exaltation text of 10度00分,
            // a planet at 10.005 is the peak and one at 10.02 is only inside the sign.
            bool isMax = Math.Abs(p.DegreeInRashi - exaltationDegree) < 0.01;
            return new Dignity(p.Graha, DignityStatus.Exalted, exaltationDegree, p.IsRetrograde, combust,
                isMax ? $"高揚の最強点（{exaltationDegree:0.##}度）。" : $"高揚のラーシ内（最強点は{exaltationDegree:0.##}度）。");
        }

        var (debilitationRashi, debilitationDegree) = ParseSignDegree(row.DebilitationSign, row.DebilitationDegree);
        if (p.Rashi == debilitationRashi)
        {
            return new Dignity(p.Graha, DignityStatus.Debilitated, debilitationDegree, p.IsRetrograde, combust,
                $"減衰のラーシ内（最弱点は{debilitationDegree:0.##}度）。ニーチャバンガ（相殺）の該当有無はヨーガ判定側を参照。");
        }

        var mtRashi = MasterTextParsing.ParseRashi(row.MoolatrikonaSign);
        // Moolatrikona needs both the sign and the degree range; outside the range the planet
        // falls through to the own-sign test.
        if (p.Rashi == mtRashi && InRange(p.DegreeInRashi, row.MoolatrikonaRange))
        {
            return new Dignity(p.Graha, DignityStatus.Moolatrikona, null, p.IsRetrograde, combust,
                $"ムーラトリコーナ域（{row.MoolatrikonaRange}）。");
        }

        var ownSigns = MasterTextParsing.ParseRashiList(row.OwnSigns);
        if (ownSigns.Contains(p.Rashi))
            return new Dignity(p.Graha, DignityStatus.OwnSign, null, p.IsRetrograde, combust, "定座（自星座）。");

        // The lord of the occupied sign comes from the rashi-lord table, so a planet in a sign it
        // rules is OwnSign even when its OwnSigns text leaves that sign out.
        var rashiLord = rashiLordRows.First(r => MasterTextParsing.ParseRashi(r.Rashi) == p.Rashi);
        var lord = MasterTextParsing.ParseGraha(rashiLord.Lord);
        if (lord == p.Graha)
            return new Dignity(p.Graha, DignityStatus.OwnSign, null, p.IsRetrograde, combust, "定座（自星座）。");

        var natural = NaturalRelation(p.Graha, lord, friendshipRows);
        // First throws if the lord has no entry in the list, which is why the full position list
        // is passed in.
        var lordPosition = all.First(x => x.Graha == lord);
        bool temporalFriend = IsTemporalFriend(p.Rashi, lordPosition.Rashi);
        var status = CombineFriendship(natural, temporalFriend);
        return new Dignity(p.Graha, status, null, p.IsRetrograde, combust,
            $"在住ラーシの支配星={JyotishGlossary.JapaneseName(lord)}。自然友好={RelationLabel(natural)}・一時友好={(temporalFriend ? "友" : "敵")} "
            + "（パンチャダー・マイトリ＝自然友好＋一時友好の合成、BPHS標準の古典則）。");
    }

    private enum Relation { Friend, Neutral, Enemy }

    private static Relation NaturalRelation(Graha from, Graha to, IReadOnlyList<FriendshipRow> rows)
    {
        var row = rows.First(r => MasterTextParsing.ParseGraha(r.Planet) == from);
        var friends = MasterTextParsing.ParseGrahaList(row.FriendsNaisargika);
        var enemies = MasterTextParsing.ParseGrahaList(row.EnemiesNaisargika);
        if (friends.Contains(to)) return Relation.Friend;
        if (enemies.Contains(to)) return Relation.Enemy;
        return Relation.Neutral;
    }

    private static string RelationLabel(Relation r) => r switch
    {
        Relation.Friend => "友好",
        Relation.Enemy => "敵対",
        _ => "中立",
    };

    private static bool IsTemporalFriend(Rashi self, Rashi other)
    {
        // Counts inclusively from self: self at index 0 and other at index 3 gives (3 - 0 + 12) %
        // 12 + 1 = 4, a friend. Distance 1 (same sign) and distances 5 to 9 count as temporal
        // enemies.
        int distance = ((int)other - (int)self + 12) % 12 + 1;
        return distance is 2 or 3 or 4 or 10 or 11 or 12;
    }

    /// <summary>
    /// The temporal state moves the natural relation one step: friend plus temporal friend gives
    /// GreatFriend, enemy plus temporal enemy gives GreatEnemy, and opposite pulls cancel to
    /// Neutral.
    /// </summary>
    private static DignityStatus CombineFriendship(Relation natural, bool temporalFriend) => (natural, temporalFriend) switch
    {
        (Relation.Friend, true) => DignityStatus.GreatFriend,
        (Relation.Friend, false) => DignityStatus.Neutral,
        (Relation.Neutral, true) => DignityStatus.Friend,
        (Relation.Neutral, false) => DignityStatus.Enemy,
        (Relation.Enemy, true) => DignityStatus.Neutral,
        (Relation.Enemy, false) => DignityStatus.GreatEnemy,
        _ => DignityStatus.Neutral,
    };

    private static (Rashi Rashi, double DegreeInRashi) ParseSignDegree(string signText, string degreeText) =>
        (MasterTextParsing.ParseRashi(signText), ParseDegreeMinute(degreeText));

    /// <summary>
    /// Expects 度 and then 分 in the text; 12度30分 parses to 12 + 30/60 = 12.5. The invariant culture
    /// keeps the decimal point fixed whatever the machine locale.
    /// </summary>
    private static double ParseDegreeMinute(string text)
    {
        int degreeMarkIndex = text.IndexOf('度');
        int minuteMarkIndex = text.IndexOf('分');
        string degreePart = text[..degreeMarkIndex];
        string minutePart = text[(degreeMarkIndex + 1)..minuteMarkIndex];
        return double.Parse(degreePart, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture) +
               double.Parse(minutePart, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture) / 60.0;
    }

    private static readonly Regex DegreeRangeRegex = new("^(\\d+(?:\\.\\d+)?)度\\s*-\\s*(\\d+(?:\\.\\d+)?)度", RegexOptions.Compiled);

    /// <summary>
    /// Both bounds are inclusive, so with 0度-20度 a planet at exactly 20.0 is inside. Range text
    /// that the pattern does not match returns false, and that row's moolatrikona is then never
    /// assigned.
    /// </summary>
    private static bool InRange(double degreeInRashi, string rangeText)
    {
        var match = DegreeRangeRegex.Match(rangeText);
        if (!match.Success) return false;
        double from = double.Parse(match.Groups[1].Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
        double to = double.Parse(match.Groups[2].Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
        return degreeInRashi >= from && degreeInRashi <= to;
    }
}
