/*
 * Holds sixteen fixed compatibility readings, one high-score and one low-score text for each of
 * the eight kutas, and finds one by kuta and score band. Find turns the KutaType into a lowercase
 * name, appends ":high" or ":low", and scans the list built once by BuildEntries for the entry
 * whose Key matches exactly. The key strings written in BuildEntries must therefore match what
 * KutaKey produces. A mismatch raises no error; it only makes Find return null for that kuta. The
 * list is created at type initialization and is not modified afterwards.
 */
using JyotishPro.Core.Domain;

namespace JyotishPro.Text.Library;

/// <summary>
/// アシュタクータ各項目の high/low 深読みテキスト 16件のマスター。
/// AI生成に依存せず、伝統的なジョーティッシュの視点から読める静的テキストとして提供する。
/// </summary>
public static class AshtakutaLibrary
{
    /// <summary>
    /// Expression-bodied, so All is read on each call rather than during initialization. This keeps
    /// the property valid even though All is declared at the bottom of the class.
    /// </summary>
    public static IReadOnlyList<PremiumReadingEntry> Entries => All;

    /// <summary>
    /// These lowercase names form the first half of every entry's Key. Any KutaType value outside
    /// the eight cases maps to an empty string, which produces ":high" or ":low"; neither matches
    /// any entry, so Find returns null.
    /// </summary>
    private static string KutaKey(KutaType kuta) => kuta switch {
        KutaType.Varna => "varna",
        KutaType.Vashya => "vashya",
        KutaType.Tara => "tara",
        KutaType.Yoni => "yoni",
        KutaType.GrahaMaitri => "grahamaitri",
        KutaType.Gana => "gana",
        KutaType.Bhakoot => "bhakoot",
        KutaType.Nadi => "nadi",
        _ => ""
    };

    /// <summary>
    /// Returns null rather than throwing when nothing matches, so callers must check the result.
    /// For example, (KutaType.Gana, false) builds "gana:low" and returns the gana low-score entry.
    /// Deciding whether a score counts as high is left entirely to the caller through isHigh.
    /// </summary>
    public static PremiumReadingEntry? Find(KutaType kuta, bool isHigh)
    {
        var key = KutaKey(kuta) + ":" + (isHigh ? "high" : "low");
        // Performs a linear scan over the sixteen entries using ordinal string equality, so the
        // key's case and spelling must match exactly. If two entries ever shared a key, the first
        // in list order would win.
        return All.FirstOrDefault(e => e.Key == key);
    }

    /// <summary>
    /// Each kuta contributes exactly two entries, with Key set to its KutaKey name plus ":high" or
    /// ":low". All entries share the same SectionKey, so the Key alone tells them apart. A kuta
    /// added to KutaKey needs both of its entries added here before Find can return anything for
    /// it.
    /// </summary>
    private static List<PremiumReadingEntry> BuildEntries() => new()
    {
        // ---- Varna（ヴァルナ）: 精神性・役割の相性 ----
        new PremiumReadingEntry(
            SectionKey: "アシュタクータ",
            Key: "varna:high",
            Title: "ヴァルナクータ×高得点の深読み",
            Body: "ヴァルナ・クータで高い得点が出ている二人は、精神性や役割意識、誇りの持ち方といった内面の軸が噛み合いやすい組み合わせとされます。ヴァルナは4つの階層（バラモン・クシャトリヤ・ヴァイシャ・シュードラ）を精神的な成熟度の目安として扱う伝統的な指標で、得点が高いほど、互いの価値観や物事への向き合い方に自然な一致が見られやすいとされます。日々の会話の中で「なぜそう考えるのか」を説明しなくても伝わる感覚があるなら、このクータの高さが背景にあるのかもしれません。ただしヴァルナはあくまで8クータのうちの1つであり、この一致だけで関係全体の質を決めつけるものではなく、他の指標とあわせて総合的に読み解かれるべき目安です。"),
        new PremiumReadingEntry(
            SectionKey: "アシュタクータ",
            Key: "varna:low",
            Title: "ヴァルナクータ×低得点の深読み",
            Body: "ヴァルナ・クータの得点が低めに出ている場合、精神的な成熟度や誇りの持ち方に、伝統的な分類上の違いが見られる組み合わせとされます。とはいえこれは優劣を示すものではなく、互いに異なる価値観の軸を持っているというだけの目安です。むしろ違いを補い合うことで、一人では気づけなかった視点を得られる可能性もあるとされます。ヴァルナの得点が低い場合に意識したいのは、相手の考え方の背景を頭ごなしに否定せず、なぜそう感じるのかを丁寧に尋ねる姿勢です。8クータのうちの1指標の低さだけで関係の可否を判断せず、グラハ・マイトリやガナなど他の指標とあわせて総合的に眺めることが伝統的な読み方とされます。"),

        // ---- Vashya（ヴァシャ）: 互いへの影響力 ----
        new PremiumReadingEntry(
            SectionKey: "アシュタクータ",
            Key: "vashya:high",
            Title: "ヴァシャクータ×高得点の深読み",
            Body: "ヴァシャ・クータで高い得点が出ている二人は、互いへの影響力や主導権のバランスが取りやすい組み合わせとされます。ヴァシャは「相手にどれだけ自然に寄り添えるか」という支配・被支配の傾向を測る指標で、得点が高いほど、どちらか一方が無理に譲歩し続けるのではなく、場面に応じて自然にリードを譲り合える関係になりやすいとされます。日常の意思決定の場面で、大きな摩擦なく物事を進められる感覚があるなら、このクータの高さが背景にある可能性があります。ヴァシャは8クータの中では比較的軽い配点（満点2点）の指標ですが、日々の小さな主導権のやり取りに現れやすい、実感しやすい目安の一つとされます。"),
        new PremiumReadingEntry(
            SectionKey: "アシュタクータ",
            Key: "vashya:low",
            Title: "ヴァシャクータ×低得点の深読み",
            Body: "ヴァシャ・クータの得点が低めに出ている場合、互いへの影響力のバランスに偏りが生まれやすい組み合わせとされます。どちらか一方が主導権を握りやすく、もう一方がそれに合わせる場面が増える傾向があるという目安です。これは相手を思いやる力が弱いという意味ではなく、むしろ意識的に「今日はどちらの意見を優先するか」を話し合う習慣を持つことで、自然にバランスを取り戻しやすくなるとされます。ヴァシャの配点は満点2点と比較的小さく、8クータ全体で見ればごく一部の指標に過ぎません。この得点の低さだけを重く受け止めず、他のクータの得点とあわせて全体の傾向を眺めることが伝統的な読み方とされます。"),

        // ---- Tara（ターラ）: 月ナクシャトラの相性 ----
        new PremiumReadingEntry(
            SectionKey: "アシュタクータ",
            Key: "tara:high",
            Title: "ターラクータ×高得点の深読み",
            Body: "ターラ・クータで高い得点が出ている二人は、互いの存在が相手の運気に好意的に作用しやすい組み合わせとされます。ターラは双方の月ナクシャトラの距離（宿曜的な吉凶）から算出される指標で、得点が高いほど、そばにいることで安心感や後押しを感じやすい関係になりやすいとされます。健康運や日々の巡り合わせが穏やかに感じられる場面が多いなら、このクータの高さが一因である可能性があります。ターラは満点3点の指標で、ナクシャトラという月の微細な位置情報から導かれるぶん、他のクータとは異なる角度からの相性の目安として、伝統的に重視されてきました。"),
        new PremiumReadingEntry(
            SectionKey: "アシュタクータ",
            Key: "tara:low",
            Title: "ターラクータ×低得点の深読み",
            Body: "ターラ・クータの得点が低めに出ている場合、月ナクシャトラの距離の観点では、互いの運気への作用がやや読みにくい組み合わせとされます。これは健康や運勢が損なわれるという意味ではなく、ナクシャトラの距離という伝統的な計算方式上の目安に過ぎません。ターラの得点が低い場合でも、日々の生活習慣や体調管理を互いに気遣う姿勢を持つことで、この指標が示す傾向を実務的に補うことができるとされます。ターラは満点3点と配点が控えめな指標であり、8クータの総合点全体、とりわけ配点の大きいナーディやグラハ・マイトリの結果とあわせて読み解くことが推奨されます。"),

        // ---- Yoni（ヨニ）: 本能・生活リズム ----
        new PremiumReadingEntry(
            SectionKey: "アシュタクータ",
            Key: "yoni:high",
            Title: "ヨニクータ×高得点の深読み",
            Body: "ヨニ・クータで高い得点が出ている二人は、本能的・感覚的な次元での噛み合わせが良好な組み合わせとされます。ヨニは月ナクシャトラに対応する動物の象徴を用いて、日々の生活での親密さの感覚を測る指標で、得点が高いほど、言葉にしなくても通じ合う自然な心地よさを感じやすいとされます。一緒にいて肩の力が抜ける、生活のリズムが自然と合うといった感覚があるなら、このクータの高さが背景にある可能性があります。ヨニは満点4点の指標で、動物の象徴という直感的な形式ながら、伝統的には日常の親密さを測る実感の伴う目安として扱われてきました。"),
        new PremiumReadingEntry(
            SectionKey: "アシュタクータ",
            Key: "yoni:low",
            Title: "ヨニクータ×低得点の深読み",
            Body: "ヨニ・クータの得点が低めに出ている場合、本能的・感覚的な次元での生活リズムに、伝統的な分類上の違いが見られる組み合わせとされます。動物の象徴が異なる、あるいは対立的な組み合わせとされる場合でも、それは日々の習慣や好みの違いとして表れやすいという目安であり、意識的にすり合わせていくことは十分に可能とされます。生活リズムの違いに気づいたときは、無理に相手のペースへ合わせるより、互いのリズムを尊重しながら折り合いをつける工夫が有効です。ヨニは満点4点の指標であり、8クータ全体のバランスの中で、この一面だけを重く見過ぎないことが伝統的な読み方とされます。"),

        // ---- Grahamaitri（グラハ・マイトリ）: 思考・価値観の友好関係 ----
        new PremiumReadingEntry(
            SectionKey: "アシュタクータ",
            Key: "grahamaitri:high",
            Title: "グラハ・マイトリクータ×高得点の深読み",
            Body: "グラハ・マイトリ・クータで高い得点が出ている二人は、ものの考え方や価値観が響き合いやすい組み合わせとされます。この指標は双方の月ラーシの支配星同士の友好関係（自然的な五段階の友好度）から算出され、得点が高いほど、精神的な友好関係や知性の相性が良好であることを示すとされます。議論をしても根本的な信頼関係が揺らがない、価値観の土台を共有できていると感じるなら、このクータの高さが背景にある可能性があります。満点5点と配点が比較的大きく、8クータの中でも二人の思考や精神性の結びつきを測る重要な指標として伝統的に位置づけられています。"),
        new PremiumReadingEntry(
            SectionKey: "アシュタクータ",
            Key: "grahamaitri:low",
            Title: "グラハ・マイトリクータ×低得点の深読み",
            Body: "グラハ・マイトリ・クータの得点が低めに出ている場合、双方の月ラーシの支配星同士が伝統的な分類上は敵対や中立の関係にあり、ものの考え方の土台にすれ違いが生まれやすい組み合わせとされます。これは知性そのものの優劣ではなく、価値観の出発点が異なるという目安に過ぎません。議論の際に「相手は自分と違う前提で考えている」と意識的に捉え直すことで、すれ違いを誤解へ発展させずに済むとされます。満点5点と配点の大きい指標であるため、得点が低い場合は特に、対話を重ねて互いの前提を丁寧にすり合わせる姿勢が実務的な補いとして推奨されます。"),

        // ---- Gana（ガナ）: 気質の相性 ----
        new PremiumReadingEntry(
            SectionKey: "アシュタクータ",
            Key: "gana:high",
            Title: "ガナクータ×高得点の深読み",
            Body: "ガナ・クータで高い得点が出ている二人は、気質の根本的な傾向が調和しやすい組み合わせとされます。ガナは月ナクシャトラを神性（デーヴァ）・人間性（マヌシャ）・羅刹性（ラークシャサ）の3グループに分ける伝統的な性格分類で、得点が高いほど、根本的な気性や欲求のあり方が自然に噛み合いやすいとされます。同じような場面で似た反応を示すことが多い、性格の波長が合うと感じることが多いなら、このクータの高さが一因である可能性があります。満点6点と配点が大きく、8クータの中でも気質という根源的な部分の調和を測る重要な指標として伝統的に扱われてきました。"),
        new PremiumReadingEntry(
            SectionKey: "アシュタクータ",
            Key: "gana:low",
            Title: "ガナクータ×低得点の深読み",
            Body: "ガナ・クータの得点が低めに出ている場合、神性・人間性・羅刹性という気質のグループが異なり、根本的な反応の仕方に違いが出やすい組み合わせとされます。これは性格の良し悪しを示すものではなく、物事への反応の速さや感情の表し方といった気質の傾向が異なるという目安です。得点が低い場合は、相手の反応を自分の物差しだけで判断せず、気質の違いとして受け止める姿勢が助けになるとされます。満点6点と配点が大きい指標であるため、他の高配点のクータ（グラハ・マイトリ・バコート・ナーディ）とあわせて、総合点全体で関係の傾向を眺めることが伝統的な読み方とされます。"),

        // ---- Bhakoot（バコート）: 家庭運・生活の基盤 ----
        new PremiumReadingEntry(
            SectionKey: "アシュタクータ",
            Key: "bhakoot:high",
            Title: "バコートクータ×高得点の深読み",
            Body: "バコート・クータで高い得点が出ている二人は、家庭運や繁栄の観点で安定しやすい組み合わせとされます。バコートは双方の月ラーシ同士の位置関係（何室離れているか）から算出される指標で、得点が高いほど、二人で築く生活基盤や経済的な巡り合わせが穏やかに進みやすいとされます。将来設計について話し合うときに大きな不安を感じにくい、生活の土台を一緒に築いていける実感があるなら、このクータの高さが背景にある可能性があります。満点7点と配点が大きく、8クータの中でも二人で歩む生活基盤の安定度を測る重要な指標として伝統的に重視されてきました。"),
        new PremiumReadingEntry(
            SectionKey: "アシュタクータ",
            Key: "bhakoot:low",
            Title: "バコートクータ×低得点の深読み",
            Body: "バコート・クータの得点が0点（バコート・ドーシャ）の場合、双方の月ラーシの位置関係が伝統的に「六八」や「二十二」と呼ばれる配置にあたり、生活基盤の面で慎重な計画が推奨される組み合わせとされます。ただし双方の月ラーシの支配星が同一の場合はこのドーシャが相殺されるとする考え方が一般的で、単純な0点の表示だけで判断するべきではないとされます。満点7点と配点が大きい指標であるため、0点の場合は特に、将来設計や家計について具体的に話し合う機会を意識的に持つことが、実務的な補いとして推奨されます。ナーディとあわせて個別に重視される項目の一つです。"),

        // ---- Nadi（ナーディ）: 最重要項目 ----
        new PremiumReadingEntry(
            SectionKey: "アシュタクータ",
            Key: "nadi:high",
            Title: "ナーディクータ×高得点の深読み",
            Body: "ナーディ・クータで高い得点（満点8点）が出ている二人は、血統・健康・子孫運の観点で伝統的に最も好ましいとされる組み合わせです。ナーディは月ナクシャトラを3つのグループに分ける指標で、8クータの中でも配点が最も大きく、心身の相性や家系的な調和に関わる項目として特に重視されます。この指標が満点であることは、8クータ全体の総合点を大きく押し上げる要素でもあり、伝統的な相性判断において重要な目安の一つとされてきました。とはいえ満点であることが関係のすべてを保証するわけではなく、他の7クータやマンガル・ドーシャの判定とあわせて総合的に読み解かれるべき指標です。"),
        new PremiumReadingEntry(
            SectionKey: "アシュタクータ",
            Key: "nadi:low",
            Title: "ナーディクータ×低得点の深読み",
            Body: "ナーディ・クータが0点（ナーディ・ドーシャ）の場合、双方の月ナクシャトラが同じナーディのグループに属しており、伝統的にはナーディ・バコートの中でも特に慎重な検討が推奨される組み合わせとされます。一部の流派では、パダ（ナクシャトラの4分割）が異なる場合にこのドーシャが相殺されるとする考え方があり、単純な0点表示だけで判断すべきではないとされます。満点8点と8クータの中で最も配点が大きい指標であるため、0点の場合は総合点への影響も大きくなりますが、これは伝統的な指標の紹介であり、関係の可否を機械的に断定するものではありません。専門家への相談とあわせて、対話を重ねる材料としてお使いください。"),
    };

    /// <summary>
    /// Built once by BuildEntries when the class is first initialized. C# runs static field
    /// initializers in textual order, so a new static initializer placed above this line that reads
    /// All would see null. Accesses from methods and expression-bodied members run after
    /// initialization has finished and are unaffected.
    /// </summary>
    private static readonly IReadOnlyList<PremiumReadingEntry> All = BuildEntries();
}
