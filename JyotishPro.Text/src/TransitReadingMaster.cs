/*
 * Serves fixed Japanese reading texts for Saturn's Sade Sati phases, for each planet's transit,
 * for each house counted from the natal Moon sign, and for the five almanac elements. The three
 * Describe methods each look up one private read-only dictionary. When the key is absent they fall
 * back to a default text, so callers always receive a non-null string. The overview and
 * explanation properties are plain constants. Nothing is changed after type initialization, so
 * every call reads the same shared instances.
 */
using JyotishPro.Core.Domain;

namespace JyotishPro.Text;

/// <summary>
/// サデサティ・ゴーチャラ・パンチャンガの読み物マスター。
/// サデサティの各段階、惑星ごとのゴーチャラ吉凶、各ハウスの通過意味、
/// パンチャンガの基礎を、静的テキストとして提供する。
/// </summary>
public static class TransitReadingMaster
{
    /// <summary>
    /// Any phase without its own entry, such as an integer cast to SadeSatiPhase outside the four
    /// defined keys, gets the None text. The fallback indexer depends on None remaining a key in
    /// SadeSatiPhaseTexts; if that key were removed, the fallback would throw KeyNotFoundException
    /// instead of returning text.
    /// </summary>
    public static string DescribePhase(SadeSatiPhase phase)
    {
        return SadeSatiPhaseTexts.TryGetValue(phase, out var text)
            ? text
            : SadeSatiPhaseTexts[SadeSatiPhase.None];
    }

    /// <summary>
    /// Only Graha values outside the nine keys reach the interpolated fallback. For those values,
    /// the wording depends on whatever JyotishGlossary.JapaneseName returns for the planet.
    /// </summary>
    public static string DescribeGocharaPlanet(Graha graha)
    {
        return GocharaPlanetTexts.TryGetValue(graha, out var text)
            ? text
            : $"{JyotishGlossary.JapaneseName(graha)}のゴーチャラ（トランジット）は、月から見た通過ハウスによって吉凶傾向が変わるとされます。";
    }

    /// <summary>
    /// There is no range check. Houses 1 to 12 return the fixed texts, and any other number is
    /// echoed into the generic sentence as written. For example, 13 yields a sentence about house
    /// 13, and 0 or a negative number appears literally. Callers therefore need to reduce the count
    /// to 1–12 before calling.
    /// </summary>
    public static string DescribeGocharaHouse(int houseFromMoon)
    {
        return GocharaHouseTexts.TryGetValue(houseFromMoon, out var text)
            ? text
            : $"月から見て第{houseFromMoon}室の通過は、その室が象徴する物事に影響が及びやすい時期を表します。";
    }

    public static string SadeSatiOverview { get; } =
        "サデサティは、土星が出生の月ラーシの前後1ラーシを通過する期間を指す、" +
        "ジョーティッシュでよく知られた試練期の指標です。理論上は7.5年ですが、" +
        "土星の逆行により実際の在住期間はこれよりやや長くなるのが通例です。" +
        "人生の立て直しや責任の受け止め方が問われる時期として、古くから重要視されてきました。";

    private static IReadOnlyDictionary<SadeSatiPhase, string> SadeSatiPhaseTexts { get; } =
        new Dictionary<SadeSatiPhase, string>
        {
            [SadeSatiPhase.None] =
                "現在は土星が月ラーシの前後1ラーシから離れており、サデサティには該当しない時期です。",
            [SadeSatiPhase.Rising] =
                "上昇期は、土星が月ラーシの直前のラーシを通過する段階です。" +
                "これから訪れる変化の気配を感じ取り、生活や考え方を少しずつ整えていく準備の時期とされます。",
            [SadeSatiPhase.Peak] =
                "ピーク期は、土星が月ラーシそのものを通過する、サデサティの中でもっとも影響が強いとされる段階です。" +
                "土台となる部分に手を入れるような、重みのある試練期として語られます。",
            [SadeSatiPhase.Setting] =
                "下降期は、土星が月ラーシの直後のラーシを通過する段階です。" +
                "それまでの経験を踏まえて立て直しを進め、次の段階へ移行していく時期とされます。",
        };

    public static string GocharaOverview { get; } =
        "ゴーチャラは、日々動き続ける惑星が出生の月ラーシから見て第何室を通過しているかによって、" +
        "その時期の吉凶傾向を読むトランジット技法です。とくに木星・土星・ラーフ／ケートゥの動きは" +
        "長期の運勢を左右するとされ、年運・月運の判断材料として重視されます。";

    /// <summary>
    /// Holds one entry for each of the nine grahas. If a planet is removed here,
    /// DescribeGocharaPlanet quietly falls back to the glossary-based sentence rather than failing.
    /// </summary>
    private static IReadOnlyDictionary<Graha, string> GocharaPlanetTexts { get; } =
        new Dictionary<Graha, string>
        {
            [Graha.Sun] =
                "太陽のゴーチャラは月から見て3・6・10・11室の通過が順調とされます。" +
                "存在感や評価が高まりやすい時期を示す一方、それ以外の室では自己主張を控えめにする工夫が助けになります。",
            [Graha.Moon] =
                "月のゴーチャラは月から見て1・3・6・7・10・11室の通過が順調とされます。" +
                "心の状態が安定しやすい時期を示しやすく、対人関係や日々の調子の目安として使われます。",
            [Graha.Mars] =
                "火星のゴーチャラは月から見て3・6・10・11室の通過が順調とされます。" +
                "行動力や実行力が発揮されやすい時期を示す一方、それ以外の室では性急な判断を控える工夫が助けになります。",
            [Graha.Mercury] =
                "水星のゴーチャラは月から見て2・4・6・8・10・11室の通過が順調とされます。" +
                "情報のやり取りや実務が捗りやすい時期を示す指標として使われます。",
            [Graha.Jupiter] =
                "木星のゴーチャラは月から見て2・5・7・9・11室の通過が順調とされます。" +
                "恩恵や学びの広がりを感じやすい時期を示す、年運判断でもっとも重視される惑星の一つです。",
            [Graha.Venus] =
                "金星のゴーチャラは月から見て9ハウスが順調とされ、全惑星中もっとも吉ハウスの多い惑星です。" +
                "人間関係や心地よさを感じやすい時期を示す指標として使われます。",
            [Graha.Saturn] =
                "土星のゴーチャラは月から見て3・6・11室の通過が順調とされます。" +
                "サデサティとも関わる惑星で、忍耐強く積み上げる時期か、重さを感じやすい時期かを見る、年運判断の要となる指標です。",
            [Graha.Rahu] =
                "ラーフのゴーチャラは、既定では土星と同じ3・6・11室の通過が順調とされます。" +
                "願望や挑戦への意欲が高まりやすい時期を示す指標です（流派により吉ハウスの範囲に差があります）。",
            [Graha.Ketu] =
                "ケートゥのゴーチャラは、既定では土星と同じ3・6・11室の通過が順調とされます。" +
                "内省や手放しが進みやすい時期を示す指標です（流派により吉ハウスの範囲に差があります）。",
        };

    /// <summary>
    /// Keys are house numbers 1 through 12 counted from the Moon sign, which is exactly the range
    /// that DescribeGocharaHouse answers with specific text.
    /// </summary>
    private static IReadOnlyDictionary<int, string> GocharaHouseTexts { get; } =
        new Dictionary<int, string>
        {
            [1] = "月から見て第1室の通過は、自分自身の心身や気力に直接影響が及びやすい時期を表します。",
            [2] = "月から見て第2室の通過は、家計や身近な人との関わり、日々の満足度に影響が及びやすい時期を表します。",
            [3] = "月から見て第3室の通過は、行動力やコミュニケーション、身近な仲間との関わりに動きが出やすい時期を表します。",
            [4] = "月から見て第4室の通過は、住まいや家庭、心の落ち着きに影響が及びやすい時期を表します。",
            [5] = "月から見て第5室の通過は、創造性や恋愛、学びへの意欲に動きが出やすい時期を表します。",
            [6] = "月から見て第6室の通過は、日々の仕事や健康管理、細かな調整ごとに影響が及びやすい時期を表します。",
            [7] = "月から見て第7室の通過は、対人関係やパートナーシップ、対外的なやり取りに動きが出やすい時期を表します。",
            [8] = "月から見て第8室の通過は、大きな変化や見えない部分の整理に影響が及びやすい、慎重に過ごしたい時期を表します。",
            [9] = "月から見て第9室の通過は、信念や学び、遠方との関わりに動きが出やすい時期を表します。",
            [10] = "月から見て第10室の通過は、仕事上の立場や周囲からの評価に影響が及びやすい時期を表します。",
            [11] = "月から見て第11室の通過は、収入や達成、仲間とのつながりに動きが出やすい、追い風を感じやすい時期を表します。",
            [12] = "月から見て第12室の通過は、支出や一人の時間、内面の整理に影響が及びやすい時期を表します。",
        };

    /// <summary>
    /// This and the four element explanations below are independent constants that no method looks
    /// up. Adding or renaming an almanac element therefore means editing the properties here
    /// directly.
    /// </summary>
    public static string PanchangaOverview { get; } =
        "パンチャンガは「5つの部分」を意味する、その日ごとの暦の要素をまとめた" +
        "古典的な仕組みです。ティティ・ナクシャトラ・ヨーガ・カラナ・ヴァーラの5要素から、" +
        "その日の性質や過ごし方の目安を読み取る、日運の基本ツールとして使われます。";

    public static string TithiExplanation { get; } =
        "ティティは太陽と月の黄経差を12度ごとに区切った、月の満ち欠けの段階（1-30）を表す要素です。" +
        "白分（満ちていく期間）と黒分（欠けていく期間）に分かれ、新月・満月の節目もこの中で示されます。";

    public static string PanchangaNakshatraExplanation { get; } =
        "ナクシャトラ（暦の要素）は、その日の月が位置する27宿のうちのどれかを表す要素です。" +
        "個人の出生ナクシャトラと同じ枠組みで、その日ごとの月の性質の目安として読まれます。";

    public static string PanchangaYogaExplanation { get; } =
        "ヨーガ（暦の要素）は、太陽と月の黄経の和を13度20分ごとに区切った、27種類のいずれかを表す要素です。" +
        "惑星の結びつきを示す「ヨーガ」（吉星結合等）とは別の概念で、日ごとに移り変わります。";

    public static string KaranaExplanation { get; } =
        "カラナは、ティティを前半・後半に分けた半日単位の要素で、可動7種と固定4種の合わせて11種類があります。" +
        "ヴィシュティ（ビドラ）は慎重に過ごしたいカラナとして古くから知られています。";

    public static string VaraExplanation { get; } =
        "ヴァーラは、日の出を基準とした暦日の曜日を表す要素です。" +
        "ラヴィ（日）・ソーマ（月）・マンガラ（火）・ブダ（水）・グル（木）・シュクラ（金）・シャニ（土）と、" +
        "7惑星に対応づけられています。";
}
