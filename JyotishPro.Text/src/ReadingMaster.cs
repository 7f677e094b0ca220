/*
 * Turns calculated chart results into Japanese reading sentences. There are three kinds of phrase:
 * master-data descriptions fetched from an IJyotishMasterProvider, fixed switch tables keyed by
 * enum, id string or number, and narrative methods that join these with glossary names. Every
 * master-data lookup ends in a fixed "準備中" sentence, so callers always get text back, never null.
 * The one exception is CurrentDashaNarrative, which returns null when no active period is found.
 * The class holds no state, so the provider is passed into each call and methods can be called in
 * any order.
 */
using JyotishPro.Core.Domain;
using JyotishPro.Core.Domain.Master;
using JyotishPro.Core.Services;
using System;
using System.Linq;

namespace JyotishPro.Text;

internal static class ReadingMaster
{
    /// <summary>
    /// The embedded master tables (the program's shared instance), for the static text libraries
    /// and masters that have no provider passed in.
    /// </summary>
    public static IJyotishMasterProvider Embedded => EmbeddedJyotishMasterProvider.Shared;

    /// <summary>
    /// The enum's underlying value plus one is compared with the one-based GrahaNo, and the first
    /// matching row wins. The fallback sentence is returned both when no row matches and when the
    /// matching row's Description is null.
    /// </summary>
    public static string GrahaKeyword(IJyotishMasterProvider master, Graha graha) =>
        master.GrahaMasters.FirstOrDefault(g => g.GrahaNo == (int)graha + 1)?.Description ?? "この惑星の象意は準備中です。";

    /// <summary>
    /// 惑星の状態（DignityStatus）に基づく象意句を生成する。
    /// </summary>
    public static string DignityColor(DignityStatus status) => status switch
    {
        DignityStatus.Exalted => "最も力強い状態で、その惑星が象徴するテーマを伸び伸びと発揮しやすいとされます",
        DignityStatus.Moolatrikona => "強い状態で、安定してその惑星の持ち味を発揮しやすいとされます",
        DignityStatus.OwnSign => "自分の星座にあって力強い状態で、地に足のついた形でその惑星の持ち味を発揮しやすいとされます",
        DignityStatus.GreatFriend => "友好的な星座にあって穏やかに機能する状態とされます",
        DignityStatus.Friend => "友好的な星座にあっておおむね機能する状態とされます",
        DignityStatus.Neutral => "中立的な星座にあって平常の力を発揮する状態とされます",
        DignityStatus.Enemy => "敵対的な星座にあってやや力を発揮しにくい状態とされます",
        DignityStatus.GreatEnemy => "強く敵対的な星座にあって力を発揮しにくい状態とされます",
        DignityStatus.Debilitated => "減衰しており本来の力を発揮しにくい状態とされます（他の惑星との関係次第で相殺されることもあります）",
        _ => "状態の判定は準備中です",
    };

    /// <summary>
    /// Uses the same plus-one mapping as GrahaKeyword, here against RashiNo, with the same fallback
    /// when the row or its Description is missing.
    /// </summary>
    public static string RashiKeyword(IJyotishMasterProvider master, Rashi rashi) =>
        master.RashiMasters.FirstOrDefault(r => r.RashiNo == (int)rashi + 1)?.Description ?? "このラーシの性質は準備中です。";

    /// <summary>ラーシの古典的な支配惑星。</summary>
    public static Graha ClassicalRashiLord(Rashi rashi) => rashi switch
    {
        Rashi.Mesha or Rashi.Vrishchika => Graha.Mars,
        Rashi.Vrishabha or Rashi.Tula => Graha.Venus,
        Rashi.Mithuna or Rashi.Kanya => Graha.Mercury,
        Rashi.Karka => Graha.Moon,
        Rashi.Simha => Graha.Sun,
        Rashi.Dhanu or Rashi.Meena => Graha.Jupiter,
        Rashi.Makara or Rashi.Kumbha => Graha.Saturn,
        _ => Graha.Sun,
    };

    /// <summary>
    /// The house number is compared unchanged with HouseNo, with no offset, so an out-of-range
    /// value such as 0 or 13 yields the fallback sentence.
    /// </summary>
    public static string HouseTheme(IJyotishMasterProvider master, int house) =>
        master.HouseMasters.FirstOrDefault(h => h.HouseNo == house)?.Description ?? "この室の意味は準備中です。";

    /// <summary>
    /// The house description sits between two generated sentences, so the reading runs placement,
    /// then house meaning, then planet keywords. The space after it separates the description from
    /// the closing sentence.
    /// </summary>
    public static string GrahaInHouseNarrative(IJyotishMasterProvider master, Graha graha, int house) =>
        $"{JyotishGlossary.JapaneseName(graha)}は第{house}室に在住しています。{HouseTheme(master, house)} {JyotishGlossary.JapaneseName(graha)}の象意（{GrahaKeywordShort(graha)}）がこの室のテーマを通して現れやすい配置です。";

    /// <summary>
    /// This fixed short keyword list is used inside the narratives instead of master data, so
    /// editing the master descriptions does not change these parenthesised keywords. Undefined enum
    /// values fall back to the generic "その象意".
    /// </summary>
    public static string GrahaKeywordShort(Graha graha) => graha switch
    {
        Graha.Sun => "自己・活力・権威",
        Graha.Moon => "心・感情・安心感",
        Graha.Mars => "行動力・勇気・競争心",
        Graha.Mercury => "知性・言葉・商才",
        Graha.Jupiter => "知恵・幸運・拡大",
        Graha.Venus => "愛情・美意識・調和",
        Graha.Saturn => "忍耐・責任・積み重ね",
        Graha.Rahu => "強い欲求・野心・非伝統的な道",
        Graha.Ketu => "手放し・内省・精神性",
        _ => "その象意",
    };

    /// <summary>
    /// Has the same three-part shape as GrahaInHouseNarrative, with the sign's master description
    /// in the middle and the sign's Japanese name repeated in the closing sentence.
    /// </summary>
    public static string GrahaInRashiNarrative(IJyotishMasterProvider master, Graha graha, Rashi rashi) =>
        $"{JyotishGlossary.JapaneseName(graha)}は{JyotishGlossary.JapaneseName(rashi)}に位置しています。{RashiKeyword(master, rashi)} {JyotishGlossary.JapaneseName(graha)}の象意（{GrahaKeywordShort(graha)}）が{JyotishGlossary.JapaneseName(rashi)}の気質を帯びて表れやすい配置です。";

    /// <summary>
    /// The number goes straight to the provider, and a null result is replaced by the fallback
    /// sentence.
    /// </summary>
    public static string NakshatraTrait(IJyotishMasterProvider master, int number) =>
        master.FindNakshatraDescription(number) ?? "この宿の性質は準備中です。";

    /// <summary>
    /// Both numbers pass to the provider unchanged, and a null note becomes the fallback sentence.
    /// </summary>
    public static string PadaNote(IJyotishMasterProvider master, int nakshatraNo, int pada) =>
        master.FindNakshatraPadaNote(nakshatraNo, pada) ?? "このパダの読みは準備中です。";

    /// <summary>
    /// Matches the dasha lord with the same plus-one mapping onto GrahaNo that GrahaKeyword uses.
    /// </summary>
    public static string DashaLordTheme(IJyotishMasterProvider master, Graha lord) =>
        master.DashaLordThemes.FirstOrDefault(d => d.GrahaNo == (int)lord + 1)?.Description ?? "この時期のテーマは準備中です。";

    /// <summary>
    /// Ids are matched as exact strings, so " 9" or "09" do not match "9". Any unlisted id,
    /// including null, which the discard pattern also catches, returns the fallback sentence.
    /// </summary>
    public static string YogaMeaning(string id) => id switch
    {
        "1" => "月と木星の吉い配置が結びつき、知性・名声・人望を高めるとされる代表的な吉星結合ヨーガです。",
        "2" => "火星が力を発揮する配置（ルチャカ・ヨーガ）。勇気・統率力・体力に恵まれ、行動力で道を切り開く力を示すとされます。",
        "3" => "水星が力を発揮する配置（バドラ・ヨーガ）。知性・話術・実務能力に優れ、学びと商才で信頼を築く力を示すとされます。",
        "4" => "木星が力を発揮する配置（ハンサ・ヨーガ）。徳性・知恵・気品に恵まれ、精神的な成長と人望を集める力を示すとされます。",
        "5" => "金星が力を発揮する配置（マーラヴィヤ・ヨーガ）。美意識・魅力・豊かさに恵まれ、芸術性と人間関係の心地よさを育む力を示すとされます。",
        "6" => "土星が力を発揮する配置（シャシャ・ヨーガ）。統率力・忍耐・組織力に恵まれ、長期的な努力を通じて地位を築く力を示すとされます。",
        "7" => "太陽と水星が結びつき、知性と自己表現が調和して発揮されやすいヨーガです。",
        "8" => "月と火星が結びつき、行動的なエネルギーと財を築く意欲が高まるとされるヨーガです。",
        "9" => "ケンドラとトリコーナの支配星が結びつき、地位・名誉・成功の可能性を高めるとされる代表的な吉ヨーガ（ラージャ・ヨーガ）です。",
        "10" => "財の室（2室・11室）の支配星が結びつき、経済的な豊かさを築きやすいとされるヨーガ（ダーナ・ヨーガ）です。",
        "11" => "月の両脇に支えとなる惑星が少ない配置（ケーマドルマ・ヨーガ）。孤独感や心細さが出やすいとされる試練系のヨーガですが、相殺条件が非常に多く単独で確定成立することは稀です。",
        "12" => "ケーマドルマの試練を和らげる相殺条件です。該当する場合、実際には孤独感の傾向は大きく緩和されるとされます。",
        "13" => "第6室支配星の配置による逆転の吉ヨーガ（ハルシャ）。困難を乗り越えて成果を得る力を示すとされます。",
        "14" => "第8室支配星の配置による逆転の吉ヨーガ（サララ）。危機を転じて強さに変える力を示すとされ、3種のヴィパリータ・ラージャ・ヨーガの中でも特に強いとされます。",
        "15" => "第12室支配星の配置による逆転の吉ヨーガ（ヴィマラ）。手放しや浄化を通じて安定を得る力を示すとされます。",
        "16" => "減衰した惑星の弱さが相殺される回復系のヨーガ（ニーチャバンガ・ラージャ・ヨーガ）です。単なる無害化にとどまらず、むしろラージャ・ヨーガへ転化しうるとされます。",
        "17" => "月の第2室に惑星が在住する配置（スナパ・ヨーガ）。自立した財力や才覚が育ちやすいとされます。",
        "18" => "月の第12室に惑星が在住する配置（アナパ・ヨーガ）。名声や満ち足りた暮らしを得やすいとされます。",
        "19" => "スナパ・アナパが複合した配置（ドゥルダラー・ヨーガ）。財と名声の両方に恵まれやすいとされます。",
        "20" => "月から見た第6・7・8室に自然吉星が在住する配置（アディ・ヨーガ）。敵対や困難に対する強さを得やすいとされます。",
        "21" => "水星・木星・金星が力を発揮できる配置に揃う、知性・学芸系のヨーガ（サラスヴァティー・ヨーガ）です。学芸・知性・雄弁さに秀でるとされます。",
        "22" => "2室の支配星が互いの室に入れ替わる交換ヨーガ（パリヴァルタナ・ヨーガ）です。両室のテーマが強く結びつくとされ、結びつく室の性質により吉凶の強さが変わります。",
        "23" => "ウパチャヤ室（3・6・10・11室）に自然吉星が在住する配置（ヴァスマティー・ヨーガ）です。努力が着実に富へつながりやすいとされます。",
        "24" => "第10室に自然吉星のみが在住する配置（アマラ・ヨーガ）です。清廉な評判と持続的な名声を得やすいとされます。",
        _ => "このヨーガの意味づけは準備中です。",
    };

    /// <summary>
    /// None has its own sentence, separate from the fallback. Only values outside the four
    /// named phases reach the default.
    /// </summary>
    public static string SadeSatiPhaseNarrative(SadeSatiPhase phase) => phase switch
    {
        SadeSatiPhase.None => "評価基準日時点でサデサティの期間には該当していません。",
        SadeSatiPhase.Rising => "上昇期にあたります。土星が月ラーシの前のラーシを通過しており、変化の気配を感じ始め、少しずつ体制を整えていく時期とされます。",
        SadeSatiPhase.Peak => "ピーク期にあたります。土星が月ラーシそのものを通過しており、最も試練を実感しやすい中心の時期とされます。地に足をつけ、着実に取り組むことが力になる時期です。",
        SadeSatiPhase.Setting => "下降期にあたります。土星が月ラーシの後のラーシを通過しており、これまでの経験を整理し、学びを形にしていく時期とされます。",
        _ => "この局面の読みは準備中です。",
    };

    /// <summary>
    /// Values outside the eight defined kutas return the fallback sentence.
    /// </summary>
    public static string KutaMeaning(KutaType kuta) => kuta switch
    {
        KutaType.Varna => "精神性・自尊心の観点での相性を示すクータです。役割意識や誇りの持ち方が噛み合うかの目安になります。",
        KutaType.Vashya => "互いへの影響力・主導権の観点での相性を示すクータです。どちらがリードし合いやすいかの傾向を表します。",
        KutaType.Tara => "宿曜的な吉凶・健康運の観点での相性を示すクータです。相手の存在が自分の運気にどう作用しやすいかの目安になります。",
        KutaType.Yoni => "本能的・感覚的な相性を示すクータです。日々の生活での噛み合わせや親密さの感覚に関わるとされます。",
        KutaType.GrahaMaitri => "精神的な友好関係・知性の相性を示すクータです。ものの考え方や価値観が響き合うかの目安になります。",
        KutaType.Gana => "気質（神性・人間性・羅刹性）の相性を示すクータです。性格の根本的な傾向が調和しやすいかを表します。",
        KutaType.Bhakoot => "家庭運・繁栄の観点での相性を示すクータです。二人で築く生活基盤が安定しやすいかの目安になります。",
        KutaType.Nadi => "血統・健康・子孫運の観点での相性を示すクータで、8クータの中でも特に重視されます。心身の相性や家系的な調和に関わるとされます。",
        _ => "このクータの意味は準備中です。",
    };

    /// <summary>
    /// Bands are tested from the top down, so the first threshold the total reaches wins. For
    /// example, 31.0 is Excellent, 24.0 is Very Good, 23.5 is Average and 17.9 falls to the last
    /// band. NaN fails every comparison and also lands in the last band.
    /// </summary>
    public static string AshtakutaBand(double total) => total switch
    {
        >= 31.0 => "極めて良好（Excellent）の目安とされる範囲です",
        >= 24.0 => "良好（Very Good）の目安とされる範囲です",
        >= 18.0 => "平均的（Average）の目安とされる範囲です",
        _ => "伝統的には慎重な検討が推奨される範囲です",
    };

    /// <summary>
    /// Null, empty or whitespace-only input becomes "総合"; anything else is trimmed. ThemeFraming
    /// compares exact strings without trimming, so " 金運 " matches there only after passing through
    /// here. "総合" itself reaches ThemeFraming's default framing.
    /// </summary>
    public static string NormalizeThemeLabel(string theme) =>
        string.IsNullOrWhiteSpace(theme) ? "総合" : theme.Trim();

    /// <summary>テーマ名から対応する室番号の配列を返す。ThemeSignificatorCatalog への委譲。</summary>
    public static int[] ThemeHouses(string theme) => ThemeSignificatorCatalog.Houses(theme);

    /// <summary>テーマ名から対応する象意星の配列を返す。ThemeSignificatorCatalog への委譲。</summary>
    public static Graha[] ThemeKarakas(string theme) => ThemeSignificatorCatalog.Karakas(theme);

    /// <summary>
    /// テーマ名から読み解きの枠組みを示す固定文を返す。
    /// </summary>
    public static string ThemeFraming(string theme) => theme switch
    {
        "恋愛・結婚" or "恋愛" or "結婚" =>
            "第5室（恋愛）・第7室（結婚・パートナーシップ）と、金星・木星（婚姻のカーラカ）の状態を中心に読み解きます。",
        "仕事・転職" or "仕事" or "転職" =>
            "第10室（社会的な地位）・第6室（日々の仕事）と、土星・太陽・水星の状態を中心に読み解きます。",
        "対人" or "人間関係" =>
            "第7室（対人関係）・第11室（友人・仲間）・第3室（身近なコミュニケーション）を中心に読み解きます。",
        "金運" =>
            "第2室（蓄財）・第11室（収入）と、木星・金星の状態を中心に読み解きます。特定の投資・金融商品の助言ではありません。",
        "健康" =>
            "第1室（心身）・第6室（日々の健康）・第8室（体質・回復力）を中心に読み解きます。医療的な診断・治療の代わりではありません。",
        _ =>
            "ラグナ（第1室）・第9室（幸運）・第10室（社会的な役割）を軸に、命式全体の骨格を中心に読み解きます。",
    };

    /// <summary>
    /// ガーチャラの単一惑星在住を日本語で表現する（断定回避の言い回し付き）。
    /// </summary>
    public static string GocharaTendencyPhrase(GocharaTransit t) =>
        $"{JyotishGlossary.JapaneseName(t.Graha)}は現在{JyotishGlossary.JapaneseName(t.TransitingRashi)}に滞在し、出生の月から見て第{t.HouseFromMoon}室にあたります（{t.Tendency}の傾向）。";

    /// <summary>曜日から主宰惑星を取得する。ThemeSignificatorCatalog への委譲。</summary>
    public static Graha VaraRulingGraha(DayOfWeek vara) => ThemeSignificatorCatalog.VaraRulingGraha(vara);

    /// <summary>曜日の日本語表示名を返す。</summary>
    public static string VaraJapaneseName(DayOfWeek vara) => vara switch
    {
        DayOfWeek.Sunday => "日曜日（ラヴィ・ヴァーラ）",
        DayOfWeek.Monday => "月曜日（ソーマ・ヴァーラ）",
        DayOfWeek.Tuesday => "火曜日（マンガラ・ヴァーラ）",
        DayOfWeek.Wednesday => "水曜日（ブダ・ヴァーラ）",
        DayOfWeek.Thursday => "木曜日（グル・ヴァーラ）",
        DayOfWeek.Friday => "金曜日（シュクラ・ヴァーラ）",
        DayOfWeek.Saturday => "土曜日（シャニ・ヴァーラ）",
        _ => vara.ToString(),
    };

    /// <summary>
    /// タティー番号から満月・新月・白分・黒分のいずれにあたるかを示す一言を返す。
    /// 15 = 満月、30 = 新月、14以下 = 白分（シュクラ・パクシャ）、それ以外 = 黒分（クリシュナ・パクシャ）。
    /// </summary>
    public static string PakshaLabel(int tithiIndex) => tithiIndex switch
    {
        15 => "満月（プールニマー）にあたる日です。",
        30 => "新月（アマーヴァスヤー）にあたる日です。",
        <= 14 => "シュクラ・パクシャ（白分・月が満ちていく期間）にあたります。物事を積み上げ、広げていくのに適した時期とされます。",
        _ => "クリシュナ・パクシャ（黒分・月が欠けていく期間）にあたります。物事を整理し、手放していくのに適した時期とされます。",
    };

    /// <summary>現在の大運・アンタル運・プラティアンタル運の読み解き文を返す。解決できない場合は null。</summary>
    public static string? CurrentDashaNarrative(
        IJyotishMasterProvider master,
        DashaTimeline timeline,
        DateTimeOffset asOfUtc,
        DashaDisplayDepth depth)
    {
        // The search over the timeline is done by the calculator. A null result means nothing can
        // be said about the periods at asOfUtc.
        var active = Core.Dasha.VimshottariCalculator.FindActive(timeline, asOfUtc);
        // Returning null here, rather than a partial sentence, lets callers tell an unresolved
        // date apart from a real narrative.
        if (active is null) return null;
        // Only the mahadasha is used without a null check. The sub-period and sub-sub-period may
        // each be null and are checked before use.
        var (mahadasha, antardasha, pratyantardasha) = active.Value;

        var text = new System.Text.StringBuilder();
        // The mahadasha sentence always comes first and ends with the lord's master-data theme, so
        // the later sentences read as refinements of it.
        text.Append($"マハーダシャー（大運）は{JyotishGlossary.JapaneseName(mahadasha.Lord)}期（{FormatDate(mahadasha.StartUtc)}〜{FormatDate(mahadasha.EndUtc)}）です。{DashaLordTheme(master, mahadasha.Lord)}");
        if (antardasha is not null)
        {
            // The leading space separates this sentence from the previous one. It describes the
            // sub-period by its lord's short keywords rather than a master theme.
            text.Append($" その中のアンタルダシャー（副運）は{JyotishGlossary.JapaneseName(antardasha.Lord)}期（{FormatDate(antardasha.StartUtc)}〜{FormatDate(antardasha.EndUtc)}）で、{JyotishGlossary.JapaneseName(mahadasha.Lord)}の大きな流れの中に{JyotishGlossary.JapaneseName(antardasha.Lord)}の色（{GrahaKeywordShort(antardasha.Lord)}）が重なる時期です。");
        }
        // Both conditions must hold, so a computed sub-sub-period is still left out unless depth
        // is MahaAntarPratyantar, and that depth adds nothing when the period is null.
        if (pratyantardasha is not null && depth == DashaDisplayDepth.MahaAntarPratyantar)
        {
            text.Append($" さらに細かいプラティアンタルダシャー（副々運）は{JyotishGlossary.JapaneseName(pratyantardasha.Lord)}期" +
                $"（{FormatDate(pratyantardasha.StartUtc)}〜{FormatDate(pratyantardasha.EndUtc)}）です。");
        }
        // The result therefore holds one, two or three sentences, depending on which periods were
        // found and on the requested depth.
        return text.ToString();
    }

    /// <summary>
    /// Month and day are not zero-padded, so month 3, day 7 prints as 3月7日. The date shown is the
    /// value's own date at its stored offset, with no conversion to UTC.
    /// </summary>
    public static string FormatDate(DateTimeOffset d) => d.ToString("yyyy年M月d日");
}
