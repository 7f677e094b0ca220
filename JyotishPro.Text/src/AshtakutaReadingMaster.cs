/*
 * Provides the fixed Japanese wording for a compatibility reading. There is a description for each
 * KutaType and a warning for a zero Nadi or Bhakut score. Describe falls back to a generic
 * sentence built from the glossary name when a type has no entry in the dictionary. DescribeTotal
 * maps the total to one of four band texts by testing thresholds from highest to lowest.
 */
using JyotishPro.Core.Domain;

namespace JyotishPro.Text;

/// <summary>
/// アシュタクータ（グナ・ミラン36点法）に関する伝統的な説明文マスター。
/// 8クータの意味・合計点の目安帯・ナーディ=ドーシャ時の慎重な扱いを静的に提供する。
/// </summary>
public static class AshtakutaReadingMaster
{
    /// <summary>クータ種別ごとの簡潔な説明。</summary>
    public static IReadOnlyDictionary<KutaType, string> KutaDescriptions { get; } = new Dictionary<KutaType, string>
    {
        [KutaType.Varna]  = "ヴァルナ・クータは、月ラーシが属する4階層（ブラーフマナ・クシャトリヤ・ヴァイシャ・シュードラ）を比べ、精神性や自尊心の面での向き合い方の相性を見る、満点1点の指標です。階位の高低差が大きいほど点が伸びにくいとされます。",
        [KutaType.Vashya] = "ヴァシャ・クータは、月ラーシを5つの群（チャトゥシュパダ・マーナヴァ・ジャラチャラ・ヴァナチャラ・キータ）に分類し、どちらがどちらに影響を受けやすいかという支配・被支配の相性を見る、満点2点の指標です。",
        [KutaType.Tara]   = "ターラ・クータは、互いの月ナクシャトラ番号の巡り合わせから9種の吉凶（ターラ）を双方向に求め、宿曜的な吉凶や健康運の面での相性を見る、満点3点の指標です。両方向とも吉なら満点、混在なら中間点になります。",
        [KutaType.Yoni]   = "ヨニ・クータは、月ナクシャトラに割り当てられた14種の動物同士の関係（同一・友好・中立・敵対・大敵対）から、性的・本能的な相性を見る、満点4点の指標です。同一動物なら満点、大敵対の組み合わせなら0点になります。",
        [KutaType.GrahaMaitri] = "グラハ・マイトリ・クータは、互いの月ラーシの支配星同士が持つ自然的な友好関係を双方向に見ることで、精神的な友好や知性の面での相性を測る、満点5点の指標です。支配星が同一なら満点になります。",
        [KutaType.Gana]   = "ガナ・クータは、月ナクシャトラを気質の三分類（デーヴァ=神性・マヌシュヤ=人間性・ラークシャサ=羅刹性）に分け、気質や振る舞いの相性を見る、満点6点の指標です。同じ気質同士なら満点になります。",
        [KutaType.Bhakoot] = "バコート・クータは、互いの月ラーシ同士の位置関係（2-12室・5-9室・6-8室のドーシャ有無）から、家庭運や繁栄の面での相性を見る、満点7点の指標です。ドーシャがあっても支配星が同一なら相殺され満点になります。",
        [KutaType.Nadi]   = "ナーディ・クータは、月ナクシャトラを体質のリズムに例えた3分類（アーディ・マディヤ・アンティヤ）で比べる、満点8点で全クータ中もっとも重視される指標です。同一ナーディはドーシャとされ、パダの相違など一部条件で相殺されます。",
    };

    /// <summary>
    /// Chosen by the first switch arm for any total of 31 or more, so both 31.0 and a full 36 land
    /// here.
    /// </summary>
    private const string ScoreBandExcellent = "31点から満点36点は、伝統的なグナ・ミランの目安でもっとも高い一致度とされる帯です。ただし、これは古典的な指標の一つの見方であり、関係の相性を保証したり結婚の可否を断定したりするものではありません。";

    /// <summary>
    /// Reached only when the total is below 31, because the arms are tested top-down. A total of
    /// 30.5 fails the 31 check and matches the 24 check.
    /// </summary>
    private const string ScoreBandVeryGood = "24点から30点は、良好な一致度の目安とされる帯です。個々のクータの内訳、とくにナーディ・バコートの得点にも目を向けながら、伝統的な指標の一つとして参考にするのがよいとされます。";

    /// <summary>
    /// Covers totals from 18 up to, but not including, 24. For example, 23.5 misses the 24 arm and
    /// matches 18.
    /// </summary>
    private const string ScoreBandAverage = "18点から23点は、平均的な一致度の目安とされる帯です。実務上はこのあたりを一つの目安線として扱う資料が多く、他の観点と合わせて総合的に受け止めたい範囲です。";

    /// <summary>
    /// The discard arm catches everything below 18, including 17.5, zero and negative totals.
    /// </summary>
    private const string ScoreBandInauspicious = "17点以下は、伝統的な指標ではより慎重な検討が望まれるとされる帯です。ただしグナ・ミランは相性を測る古典的な視点の一つに過ぎず、この点数だけで関係そのものの可否を断定するものではありません。";

    /// <summary>ナーディまたはバコートが0点の場合の伝統的な留意点。</summary>
    public static string NadiBhakootWarning { get; } =
        "ナーディまたはバコートが0点（ドーシャ該当かつ相殺なし）の場合は、合計点が高くても伝統的には「不成立」として重く扱われることが多いとされます。合計点だけでなく、この2クータの内訳も併せて確認したい所です。";

    /// <summary>クータ種別の説明を返す。未登録の種別は標準名称ベースの簡潔な説明を返す。</summary>
    public static string Describe(KutaType kuta) =>
        KutaDescriptions.TryGetValue(kuta, out var text)
            ? text
            : $"{JyotishGlossary.JapaneseName(kuta)}・クータは、アシュタクータ（グナ・ミラン36点法）を構成する8クータの一つです。";

    /// <summary>合計点の帯に対応する目安説明を返す（36点満点基準）。</summary>
    public static string DescribeTotal(double totalPoints) =>
        totalPoints switch
        {
            >= 31 => ScoreBandExcellent,
            >= 24 => ScoreBandVeryGood,
            >= 18 => ScoreBandAverage,
            _ => ScoreBandInauspicious,
        };
}
