/*
 * Holds eighteen fixed premium reading entries in Japanese and finds them by building a key string
 * and matching it against each entry's Key. FindPhase turns a Sade Sati phase and a focus word
 * into a key such as "phase:peak:daily", and FindGochara turns a graha into one such as
 * "gochara:shani". Both go through the private key helpers and scan the single list that is built
 * once, when the class is first used. Lookups that match nothing return null instead of throwing.
 * The same list is exposed through Entries, which the combined premium library copies into its own
 * list.
 */
namespace JyotishPro.Text.Library;

using System.Collections.Generic;
using System.Linq;
using JyotishPro.Core.Domain;

/// <summary>
/// Premium-tier reasoned narrative for Sade Sati phases and Gochara (transit)
/// positions: 9 Sade Sati phase/focus entries (3 phases × overview/daily/relationship)
/// and 9 Gochara entries (one per graha from Surya through Ketu).
/// </summary>
public static class SadeSatiGocharaLibrary
{
    /// <summary>
    /// Every entry shares this category label; because it is a const fixed at compile time,
    /// BuildEntries can use it regardless of the order in which the static fields are initialized.
    /// </summary>
    private const string CategoryName = "サデサティ・ゴーチャラ";

    /// <summary>
    /// Returns the shared list itself rather than a copy. Its order is the three phases (rising,
    /// peak, setting, each as overview, daily, relationship) followed by the nine grahas from Surya
    /// to Ketu.
    /// </summary>
    public static IReadOnlyList<PremiumReadingEntry> Entries => All;

    /// <summary>
    /// Maps a phase to the middle segment of its key; any value without an arm, including None,
    /// yields an empty string, which builds a key such as "phase::daily" that no entry has.
    /// </summary>
    private static string PhaseKey(SadeSatiPhase phase) => phase switch
    {
        SadeSatiPhase.Rising => "rising",
        SadeSatiPhase.Peak => "peak",
        SadeSatiPhase.Setting => "setting",
        _ => "",
    };

    /// <summary>
    /// Maps a graha to the suffix of its gochara key; a value outside the nine arms yields an empty
    /// string, so the key becomes "gochara:" and the lookup returns null.
    /// </summary>
    private static string GrahaKey(Graha graha) => graha switch
    {
        Graha.Sun => "surya",
        Graha.Moon => "chandra",
        Graha.Mars => "mangala",
        Graha.Mercury => "budha",
        Graha.Jupiter => "guru",
        Graha.Venus => "shukra",
        Graha.Saturn => "shani",
        Graha.Rahu => "rahu",
        Graha.Ketu => "ketu",
        _ => "",
    };

    /// <summary>
    /// None is rejected before any key is built. Focus must exactly match "overview", "daily" or
    /// "relationship" under ordinal, case-sensitive string equality:
    /// FindPhase(SadeSatiPhase.Rising, "daily") builds "phase:rising:daily" and returns the second
    /// entry, while "Daily" returns null. A null focus concatenates as empty, giving
    /// "phase:rising:", which also returns null.
    /// </summary>
    public static PremiumReadingEntry? FindPhase(SadeSatiPhase phase, string focus) =>
        phase == SadeSatiPhase.None
            ? null
            : All.FirstOrDefault(e => e.Key == "phase:" + PhaseKey(phase) + ":" + focus);

    /// <summary>
    /// Scans all eighteen entries in order; because no phase key starts with "gochara:", only the
    /// nine gochara entries can match. For example, FindGochara(Graha.Saturn) builds "gochara:shani"
    /// and returns the seventh gochara entry.
    /// </summary>
    public static PremiumReadingEntry? FindGochara(Graha graha) =>
        All.FirstOrDefault(e => e.Key == "gochara:" + GrahaKey(graha));

    /// <summary>
    /// Keys must stay unique and follow the "phase:&lt;phase&gt;:&lt;focus&gt;" and
    /// "gochara:&lt;graha&gt;" patterns that PhaseKey and GrahaKey produce, because lookups return
    /// the first exact match. A new entry reusing an existing key would be shadowed, and one whose
    /// key fits neither pattern can only be reached through Entries. A new List is returned on each
    /// call, but only the call that initializes All builds the data.
    /// </summary>
    private static List<PremiumReadingEntry> BuildEntries() => new()
    {
        // ── サデサティ・上昇期 ─────────────────────────────────────────
        new PremiumReadingEntry(
            CategoryName,
            "phase:rising:overview",
            "サデサティ上昇期×全体像の深読み",
            "サデサティ上昇期は、土星が月ラーシの手前のラーシを通過している段階で、まだ本格的な重さは現れにくいものの、これから始まる変化の気配が少しずつ立ち上る時期とされます。全体像として捉えるなら、この段階は「備えの時間」です。何かが崩れる予兆ではなく、次の段階（ピーク期）に向けて足場を固める準備期間として読むのが伝統的な見方とされます。焦って結論を出そうとせず、今の生活の中で軽んじていた土台（健康・人間関係・仕事の基盤）を静かに点検しておくと、後の段階を穏やかに迎えやすくなるとされます。サデサティという7年半あまりの長い流れの入口として、この上昇期の全体像を丁寧に受け止めておくことが、以降の過ごし方を左右する手がかりになるとされます。"),
        new PremiumReadingEntry(
            CategoryName,
            "phase:rising:daily",
            "サデサティ上昇期×日々の過ごし方の深読み",
            "サデサティ上昇期の日々の過ごし方としては、大きく生活を変える必要はなく、むしろ普段の習慣を淡々と続けることが力になるとされます。土星が月ラーシへ近づいていくこの段階では、疲れやすさや小さな停滞感を覚えることがあっても、それは崩壊の兆しではなく調整のサインとして読まれます。睡眠・食事・仕事の段取りといった基礎的なリズムを乱さないこと、無理な新規計画を先送りにせず着実に一つずつ片づけていくことが、上昇期の日課として推奨される過ごし方です。土星の性質である「地道な積み重ね」を先取りして意識するほど、続くピーク期の重さを軽く感じやすくなるとされます。毎日の小さな選択の積み重ねが、この段階の実感を大きく左右するとされます。"),
        new PremiumReadingEntry(
            CategoryName,
            "phase:rising:relationship",
            "サデサティ上昇期×人間関係の深読み",
            "サデサティ上昇期の人間関係では、これまで当たり前だと思っていた関係の距離感が、少しずつ揺れ始めることがあるとされます。土星が月ラーシへ近づく段階は、表面的なつきあいと本当に支え合える関係との違いが、次第にはっきりし始める時期でもあります。この段階でおすすめされるのは、急いで関係を整理したり切り離したりすることではなく、信頼できる相手には今のうちから丁寧に感謝を伝え、絆を静かに強めておくことです。孤独を恐れて無理に付き合いを広げるより、少数でも深い関係を大切にする姿勢が、続く試練の時期を支える土台になるとされます。上昇期のうちに築いた信頼は、ピーク期・下降期を通じて長く力になるとされます。"),

        // ── サデサティ・ピーク期 ───────────────────────────────────────
        new PremiumReadingEntry(
            CategoryName,
            "phase:peak:overview",
            "サデサティピーク期×全体像の深読み",
            "サデサティピーク期は、土星が出生の月ラーシそのものを通過している中心の段階で、7年半あまりのサデサティ全体の中でも最も試練を実感しやすい時期とされます。全体像として見ると、この段階は「地に足をつけて取り組む時間」です。派手な展開よりも、地道な責任や義務が重く感じられやすく、これまでの積み重ねが試される時期と読まれます。避けようとするよりも、目の前の課題に真正面から取り組む姿勢が、結果として土星の力を最も建設的に活かす道とされます。ピーク期の重さは永遠には続かず、いずれ下降期へと移行していく通過点であることを念頭に置いておくと、全体像として落ち着いて過ごしやすくなるとされます。"),
        new PremiumReadingEntry(
            CategoryName,
            "phase:peak:daily",
            "サデサティピーク期×日々の過ごし方の深読み",
            "サデサティピーク期の日々の過ごし方は、上昇期以上に規則正しさが力になるとされます。土星が月ラーシそのものを通過するこの段階では、心身の疲労や責任の重さを実感しやすく、無理な予定の詰め込みは避けたほうがよいとされます。毎日の中で、決まった時間に休む、決まった手順で仕事を進めるといった「型」を大切にすることが、ピーク期特有の重さをやわらげる助けになります。派手な変化を求めるより、小さな習慣を積み重ねることに意識を向け、結果をすぐに求め過ぎない姿勢が、この時期の日課として推奨されます。土星がもたらす忍耐力を、日々の淡々とした継続の中で少しずつ実感していくのが、ピーク期の過ごし方の要点とされます。"),
        new PremiumReadingEntry(
            CategoryName,
            "phase:peak:relationship",
            "サデサティピーク期×人間関係の深読み",
            "サデサティピーク期の人間関係は、責任や義務が絡む関係ほど重さを感じやすいとされます。土星が月ラーシそのものを通過するこの段階では、家族や職場など逃れにくい関係の中で、忍耐が試される場面が増えるとされます。この段階でおすすめされるのは、関係を性急に断ち切ることではなく、支え合える縁を大切にすることを軸に据え、無理のない範囲で役割を果たし続けることです。孤立を深めるより、信頼できる少数の相手に助けを求める勇気を持つことが、ピーク期特有の重さを分かち合う助けになります。この時期に築いた誠実な関わりは、下降期以降に強い信頼として実を結びやすいとされます。"),

        // ── サデサティ・下降期 ─────────────────────────────────────────
        new PremiumReadingEntry(
            CategoryName,
            "phase:setting:overview",
            "サデサティ下降期×全体像の深読み",
            "サデサティ下降期は、土星が月ラーシの先のラーシへ移っていく段階で、ピーク期の重さが少しずつ和らぎ、経験を整理していく時期とされます。全体像として見ると、この段階は「収穫と手放しの時間」です。ピーク期に得た学びや変化を振り返り、不要になったものを手放していく過程として読まれます。まだ完全に試練が終わったわけではないため、気を抜き過ぎず、これまでの積み重ねを形にしていく意識を持つことが推奨されます。下降期の終わりとともにサデサティ全体が一区切りを迎えることを念頭に置き、焦らず着地点へ向かう姿勢を保つことが、全体像として穏やかな締めくくりにつながるとされます。"),
        new PremiumReadingEntry(
            CategoryName,
            "phase:setting:daily",
            "サデサティ下降期×日々の過ごし方の深読み",
            "サデサティ下降期の日々の過ごし方は、これまでの習慣を見直し、整理していくことに向いている時期とされます。土星が月ラーシから離れていくこの段階では、ピーク期に感じていた重さが少しずつ軽くなる一方で、まだ完全に解放されたわけではないため、小さな習慣を積み重ねる姿勢は続けたいところです。日課の中で、これまで抱え込んでいたものを一つずつ手放し、身の回りを整理する時間を意識的に作ることが推奨されます。急に元のペースへ戻そうとするより、下降期らしい落ち着いたペースで、少しずつ日常を立て直していくことが、この段階の日課としてふさわしいとされます。"),
        new PremiumReadingEntry(
            CategoryName,
            "phase:setting:relationship",
            "サデサティ下降期×人間関係の深読み",
            "サデサティ下降期の人間関係では、ピーク期を共に乗り越えた相手との絆が、より確かなものとして実感されやすいとされます。土星が月ラーシから離れていくこの段階では、試練の中で見えてきた関係の本質を踏まえ、これからの付き合い方を見直す時期でもあります。支え合える縁を大切にするという姿勢を保ちながら、無理を重ねていた関係があれば、下降期のうちに距離感を整え直しておくと、サデサティ全体を終えた後の人間関係が、より健やかなものになりやすいとされます。乗り越えた経験を分かち合った相手との縁は、この先も長く続く支えになりやすいとされます。"),

        // ── ゴーチャラ ─────────────────────────────────────────────────
        new PremiumReadingEntry(
            CategoryName,
            "gochara:surya",
            "ゴーチャラ×太陽の深読み",
            "ゴーチャラ（トランジット）の太陽は、1年ほどで一周するとされ、太陽が今どのラーシを運行しているかが日々の運勢の目安になるとされます。太陽のゴーチャラが巡る時期は、自己表現の勢いが高まりやすいとされ、出生の月ラーシから見た太陽の位置によって現れ方が変わるとされます。太陽のゴーチャラを活かす一言として、自分の軸を丁寧に確認することことが、太陽らしい流れをつかむ助けになるとされます。太陽が出生の月から見てどの室を運行しているかを確かめると、太陽のゴーチャラがもたらす自己表現の勢いを、より具体的に読み解く手がかりになります。太陽のゴーチャラは単独では読み切れず、サデサティや他の惑星の運行とあわせて太陽らしい色合いを総合的に読み解くのが実際の鑑定の進め方です。"),
        new PremiumReadingEntry(
            CategoryName,
            "gochara:chandra",
            "ゴーチャラ×月の深読み",
            "ゴーチャラ（トランジット）の月は、1か月ほどで一周するとされ、月が今どのラーシを運行しているかが日々の運勢の目安になるとされます。月のゴーチャラが巡る時期は、心の揺れ動きが高まりやすいとされ、出生の月ラーシから見た月の位置によって現れ方が変わるとされます。月のゴーチャラを活かす一言として、気分の波を否定しないことことが、月らしい流れをつかむ助けになるとされます。月が出生の月から見てどの室を運行しているかを確かめると、月のゴーチャラがもたらす心の揺れ動きを、より具体的に読み解く手がかりになります。月のゴーチャラは単独では読み切れず、サデサティや他の惑星の運行とあわせて月らしい色合いを総合的に読み解くのが実際の鑑定の進め方です。"),
        new PremiumReadingEntry(
            CategoryName,
            "gochara:mangala",
            "ゴーチャラ×火星の深読み",
            "ゴーチャラ（トランジット）の火星は、2年弱で一周するとされ、火星が今どのラーシを運行しているかが日々の運勢の目安になるとされます。火星のゴーチャラが巡る時期は、行動へのエネルギーが高まりやすいとされ、出生の月ラーシから見た火星の位置によって現れ方が変わるとされます。火星のゴーチャラを活かす一言として、衝動を行動に変える前に一呼吸置くことことが、火星らしい流れをつかむ助けになるとされます。火星が出生の月から見てどの室を運行しているかを確かめると、火星のゴーチャラがもたらす行動へのエネルギーを、より具体的に読み解く手がかりになります。火星のゴーチャラは単独では読み切れず、サデサティや他の惑星の運行とあわせて火星らしい色合いを総合的に読み解くのが実際の鑑定の進め方です。"),
        new PremiumReadingEntry(
            CategoryName,
            "gochara:budha",
            "ゴーチャラ×水星の深読み",
            "ゴーチャラ（トランジット）の水星は、太陽に近い速さで巡るとされ、水星が今どのラーシを運行しているかが日々の運勢の目安になるとされます。水星のゴーチャラが巡る時期は、情報や対話の巡りが高まりやすいとされ、出生の月ラーシから見た水星の位置によって現れ方が変わるとされます。水星のゴーチャラを活かす一言として、言葉を選んで伝えることことが、水星らしい流れをつかむ助けになるとされます。水星が出生の月から見てどの室を運行しているかを確かめると、水星のゴーチャラがもたらす情報や対話の巡りを、より具体的に読み解く手がかりになります。水星のゴーチャラは単独では読み切れず、サデサティや他の惑星の運行とあわせて水星らしい色合いを総合的に読み解くのが実際の鑑定の進め方です。"),
        new PremiumReadingEntry(
            CategoryName,
            "gochara:guru",
            "ゴーチャラ×木星の深読み",
            "ゴーチャラ（トランジット）の木星は、約12年で一周するとされ、木星が今どのラーシを運行しているかが日々の運勢の目安になるとされます。木星のゴーチャラが巡る時期は、学びと恩恵の広がりが高まりやすいとされ、出生の月ラーシから見た木星の位置によって現れ方が変わるとされます。木星のゴーチャラを活かす一言として、学びの機会を歓迎することことが、木星らしい流れをつかむ助けになるとされます。木星が出生の月から見てどの室を運行しているかを確かめると、木星のゴーチャラがもたらす学びと恩恵の広がりを、より具体的に読み解く手がかりになります。木星のゴーチャラは単独では読み切れず、サデサティや他の惑星の運行とあわせて木星らしい色合いを総合的に読み解くのが実際の鑑定の進め方です。"),
        new PremiumReadingEntry(
            CategoryName,
            "gochara:shukra",
            "ゴーチャラ×金星の深読み",
            "ゴーチャラ（トランジット）の金星は、太陽に近い速さで巡るとされ、金星が今どのラーシを運行しているかが日々の運勢の目安になるとされます。金星のゴーチャラが巡る時期は、喜びや潤いの巡りが高まりやすいとされ、出生の月ラーシから見た金星の位置によって現れ方が変わるとされます。金星のゴーチャラを活かす一言として、小さな喜びを見つけることことが、金星らしい流れをつかむ助けになるとされます。金星が出生の月から見てどの室を運行しているかを確かめると、金星のゴーチャラがもたらす喜びや潤いの巡りを、より具体的に読み解く手がかりになります。金星のゴーチャラは単独では読み切れず、サデサティや他の惑星の運行とあわせて金星らしい色合いを総合的に読み解くのが実際の鑑定の進め方です。"),
        new PremiumReadingEntry(
            CategoryName,
            "gochara:shani",
            "ゴーチャラ×土星の深読み",
            "ゴーチャラ（トランジット）の土星は、約29年半で一周するとされ、土星が今どのラーシを運行しているかが日々の運勢の目安になるとされます。土星のゴーチャラが巡る時期は、責任と忍耐の重みが高まりやすいとされ、出生の月ラーシから見た土星の位置によって現れ方が変わるとされます。土星のゴーチャラを活かす一言として、焦らず一歩ずつ進めることことが、土星らしい流れをつかむ助けになるとされます。土星が出生の月から見てどの室を運行しているかを確かめると、土星のゴーチャラがもたらす責任と忍耐の重みを、より具体的に読み解く手がかりになります。土星のゴーチャラは単独では読み切れず、サデサティや他の惑星の運行とあわせて土星らしい色合いを総合的に読み解くのが実際の鑑定の進め方です。"),
        new PremiumReadingEntry(
            CategoryName,
            "gochara:rahu",
            "ゴーチャラ×ラーフの深読み",
            "ゴーチャラ（トランジット）のラーフは、約18年で一周するとされ、ラーフが今どのラーシを運行しているかが日々の運勢の目安になるとされます。ラーフのゴーチャラが巡る時期は、非日常への渇望が高まりやすいとされ、出生の月ラーシから見たラーフの位置によって現れ方が変わるとされます。ラーフのゴーチャラを活かす一言として、新しい刺激と距離感を保つことことが、ラーフらしい流れをつかむ助けになるとされます。ラーフが出生の月から見てどの室を運行しているかを確かめると、ラーフのゴーチャラがもたらす非日常への渇望を、より具体的に読み解く手がかりになります。ラーフのゴーチャラは単独では読み切れず、サデサティや他の惑星の運行とあわせてラーフらしい色合いを総合的に読み解くのが実際の鑑定の進め方です。"),
        new PremiumReadingEntry(
            CategoryName,
            "gochara:ketu",
            "ゴーチャラ×ケートゥの深読み",
            "ゴーチャラ（トランジット）のケートゥは、約18年で一周するとされ、ケートゥが今どのラーシを運行しているかが日々の運勢の目安になるとされます。ケートゥのゴーチャラが巡る時期は、内省と手放しの静けさが高まりやすいとされ、出生の月ラーシから見たケートゥの位置によって現れ方が変わるとされます。ケートゥのゴーチャラを活かす一言として、一人の時間を大切にすることことが、ケートゥらしい流れをつかむ助けになるとされます。ケートゥが出生の月から見てどの室を運行しているかを確かめると、ケートゥのゴーチャラがもたらす内省と手放しの静けさを、より具体的に読み解く手がかりになります。ケートゥのゴーチャラは単独では読み切れず、サデサティや他の惑星の運行とあわせてケートゥらしい色合いを総合的に読み解くのが実際の鑑定の進め方です。"),
    };

    /// <summary>
    /// Static field initializers run in textual order when the class is first touched, so All is
    /// filled before Entries, FindPhase or FindGochara can read it. BuildEntries must not read any
    /// non-const static field declared after this line, because that field would still be null when
    /// All is built.
    /// </summary>
    private static readonly IReadOnlyList<PremiumReadingEntry> All = BuildEntries();
}
