/*
 * Turns domain enum values into the Japanese labels, two-letter codes and kuta point limits shown
 * to users, with one extension method per enum type. Each method is a single switch expression
 * over that enum's members, with a fallback arm for any value not listed: an empty string for
 * text, or zero for points. The methods share no state and can be called in any order.
 */
namespace JyotishPro.Core.Domain;

/// <summary>
/// ドメイン型の日本語表示名を返す拡張メソッド群。
/// </summary>
public static class JyotishGlossary
{
    /// <summary>
    /// Names the nine planets; a Graha value outside them, such as an integer cast to the enum,
    /// gets the empty fallback rather than an exception.
    /// </summary>
    public static string JapaneseName(this Graha graha) => graha switch
    {
        Graha.Sun => "太陽",
        Graha.Moon => "月",
        Graha.Mars => "火星",
        Graha.Mercury => "水星",
        Graha.Jupiter => "木星",
        Graha.Venus => "金星",
        Graha.Saturn => "土星",
        Graha.Rahu => "ラーフ",
        Graha.Ketu => "ケートゥ",
        _ => ""
    };

    /// <summary>2文字の英字略称。</summary>
    public static string ShortCode(this Graha graha) => graha switch
    {
        Graha.Sun => "Su",
        Graha.Moon => "Mo",
        Graha.Mars => "Ma",
        Graha.Mercury => "Me",
        Graha.Jupiter => "Ju",
        Graha.Venus => "Ve",
        Graha.Saturn => "Sa",
        Graha.Rahu => "Ra",
        Graha.Ketu => "Ke",
        _ => ""
    };

    /// <summary>
    /// All twelve Rashi members are covered in zodiac order from Mesha to Meena, so only an
    /// out-of-range value reaches the fallback.
    /// </summary>
    public static string JapaneseName(this Rashi rashi) => rashi switch
    {
        Rashi.Mesha => "牡羊座",
        Rashi.Vrishabha => "牡牛座",
        Rashi.Mithuna => "双子座",
        Rashi.Karka => "蟹座",
        Rashi.Simha => "獅子座",
        Rashi.Kanya => "乙女座",
        Rashi.Tula => "天秤座",
        Rashi.Vrishchika => "蠍座",
        Rashi.Dhanu => "射手座",
        Rashi.Makara => "山羊座",
        Rashi.Kumbha => "水瓶座",
        Rashi.Meena => "魚座",
        _ => ""
    };

    /// <summary>
    /// Only the WholeSign and BhavaChalit systems have names.
    /// </summary>
    public static string JapaneseName(this HouseSystem system) => system switch
    {
        HouseSystem.WholeSign => "ホールサイン",
        HouseSystem.BhavaChalit => "バーヴァ・チャリット",
        _ => ""
    };

    /// <summary>
    /// Each node label adds a Japanese gloss in parentheses after the transliterated term.
    /// </summary>
    public static string JapaneseName(this NodeType node) => node switch
    {
        NodeType.MeanNode => "ミーン・ノード（平均交点）",
        NodeType.True => "トゥルー・ノード（真交点）",
        _ => ""
    };

    /// <summary>
    /// Unlike the JapaneseName methods, each label keeps the D-number before the Japanese name, so
    /// D9 becomes "D9(ナヴァームシャ)".
    /// </summary>
    public static string Label(this VargaChart varga) => varga switch
    {
        VargaChart.D1 => "D1(ラーシ)",
        VargaChart.D2 => "D2(ホーラー)",
        VargaChart.D3 => "D3(ドレッカーナ)",
        VargaChart.D7 => "D7(サプタームシャ)",
        VargaChart.D9 => "D9(ナヴァームシャ)",
        VargaChart.D10 => "D10(ダシャームシャ)",
        VargaChart.D12 => "D12(ドヴァダシャームシャ)",
        _ => ""
    };

    public static string JapaneseName(this DashaLevel level) => level switch
    {
        DashaLevel.Maha => "マハーダシャー",
        DashaLevel.Antar => "アンタルダシャー",
        DashaLevel.Pratyantar => "プラティアンタルダシャー",
        _ => ""
    };

    /// <summary>
    /// None has its own label, so a phase that does not apply still shows text; only an unlisted
    /// value gets the empty fallback.
    /// </summary>
    public static string JapaneseName(this SadeSatiPhase phase) => phase switch
    {
        SadeSatiPhase.None => "非該当",
        SadeSatiPhase.Rising => "上昇期",
        SadeSatiPhase.Peak => "ピーク期",
        SadeSatiPhase.Setting => "下降期",
        _ => ""
    };

    /// <summary>
    /// Kutas are listed in the same order as in MaxPoints, where each limit is one more than the
    /// previous: Varna 1 up to Nadi 8, and 1+2+…+8 = 36.
    /// </summary>
    public static string JapaneseName(this KutaType kuta) => kuta switch
    {
        KutaType.Varna => "ヴァルナ",
        KutaType.Vashya => "ヴァシャ",
        KutaType.Tara => "ターラ",
        KutaType.Yoni => "ヨニ",
        KutaType.GrahaMaitri => "グラハ・マイトリ",
        KutaType.Gana => "ガナ",
        KutaType.Bhakoot => "バコート",
        KutaType.Nadi => "ナーディ",
        _ => ""
    };

    /// <summary>8クータの標準上限点数（伝統解釈）。合計36点。</summary>
    public static double MaxPoints(this KutaType kuta) => kuta switch
    {
        KutaType.Varna => 1,
        KutaType.Vashya => 2,
        KutaType.Tara => 3,
        KutaType.Yoni => 4,
        KutaType.GrahaMaitri => 5,
        KutaType.Gana => 6,
        KutaType.Bhakoot => 7,
        KutaType.Nadi => 8,
        _ => 0
    };

    /// <summary>
    /// Statuses run from Exalted to Debilitated, and several labels keep the Sanskrit term in
    /// parentheses.
    /// </summary>
    public static string JapaneseName(this DignityStatus status) => status switch
    {
        DignityStatus.Exalted => "高揚(Uccha)",
        DignityStatus.Moolatrikona => "ムーラトリコーナ",
        DignityStatus.OwnSign => "定座",
        DignityStatus.GreatFriend => "大親友(Ati Mitra)",
        DignityStatus.Friend => "友好(Mitra)",
        DignityStatus.Neutral => "中立(Sama)",
        DignityStatus.Enemy => "敵対(Shatru)",
        DignityStatus.GreatEnemy => "大敵対(Ati Shatru)",
        DignityStatus.Debilitated => "減衰(Nicha)",
        _ => ""
    };

    /// <summary>
    /// The Lahiri and KP labels each carry an extra name in parentheses.
    /// </summary>
    public static string JapaneseName(this AyanamsaType ayanamsa) => ayanamsa switch
    {
        AyanamsaType.Lahiri => "ラーヒリ(Chitrapaksha)",
        AyanamsaType.Raman => "ラーマン",
        AyanamsaType.Kp => "KP(クリシュナムルティ)",
        _ => ""
    };

    /// <summary>
    /// Only the North and South chart styles have labels.
    /// </summary>
    public static string JapaneseName(this ChartStyle style) => style switch
    {
        ChartStyle.NorthIndian => "北インド式",
        ChartStyle.SouthIndian => "南インド式",
        _ => ""
    };
}
