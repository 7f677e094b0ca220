/*
 * Builds a fixed, ordered list of five ruleset profiles and answers lookups by id from it. Refresh
 * rebuilds the whole list from literal defaults, then swaps a saved profile from the optional
 * store into the USER_DEFINED slot. The constructor calls Refresh, so the list exists before
 * GetAll or GetRequired run. Both of them only read whatever list the latest Refresh assigned.
 */
using System.Linq;
using JyotishPro.Core.Domain;

namespace JyotishPro.Rulesets;

/// <summary>
/// 実行時に使う既定のルールセット一覧。<c>RulesetId</c> はスキーマ列挙値と対応する。
/// ユーザー定義流派の保存値があれば、USER_DEFINED の既定値をそれで置き換えて渡す。
/// 将来ファイル（Assets）起点に差し替える場合はこのクラスを置き換えるだけで済む（呼び出し側は IRulesetCatalog に依存する）。
/// </summary>
public sealed class DefaultRulesetCatalog : IRulesetCatalog
{
    /// <summary>
    /// Only the built-in profiles get this value; a saved profile swapped in by Refresh keeps its
    /// own Version.
    /// </summary>
    public const string Version = "jyotish_ruleset_v1";

    /// <summary>
    /// When null, the USER_DEFINED entry always stays the literal default.
    /// </summary>
    private readonly IUserRulesetStore? _userStore;
    /// <summary>
    /// Refresh assigns a fresh list each time, so a list returned earlier by GetAll keeps its old
    /// contents.
    /// </summary>
    private List<JyotishRulesetProfile> _profiles;

    /// <param name="userStore">
    /// ユーザー定義流派の保存ストア。指定時はコンストラクタ/<see cref="Refresh"/> のたびに USER_DEFINED エントリへマージする。
    /// 既定値（USER_DEFINED 既定組合せ）と同じ JSON なら表示は既定と同一になる。
    /// </param>
    public DefaultRulesetCatalog(IUserRulesetStore? userStore = null)
    {
        _userStore = userStore;
        Refresh();
    }

    public IReadOnlyList<JyotishRulesetProfile> GetAll() => _profiles;

    public JyotishRulesetProfile GetRequired(string rulesetId)
    {
        // The match is ordinal and case-sensitive, and the first hit wins: "RAMAN" returns the
        // second entry, while "raman" finds nothing and throws.
        var profile = _profiles.FirstOrDefault(p => p.RulesetId == rulesetId);
        if (profile is null)
        {
            // The message lists all current ids so a wrong id can be checked against them.
            throw new InvalidOperationException(
                $"指定された流派IDが見つかりません: '{rulesetId}'。利用可能なID: {string.Join(", ", _profiles.Select(p => p.RulesetId))}");
        }

        return profile;
    }

    /// <summary>
    /// 既定の流派と、ストアに保存された USER_DEFINED 設定を読み直して反映する。
    /// UserRulesetScreen の「保存して利用開始」後に呼び出して、RulesetId がユーザー定義のまま解析エンジンの
    /// 状態を更新する。保存がまだ無い場合はコード上の既定値（USER_DEFINED 既定組合せ）が入る。
    /// </summary>
    public void Refresh()
    {
        // Order here is the order GetAll returns. Each named school changes one axis from the
        // standard: ayanamsa for RAMAN and KP_AYANAMSA, and chart style for SOUTH_STYLE.
        // USER_DEFINED starts with the standard combination.
        _profiles =
        [
            new JyotishRulesetProfile(
                RulesetId: JyotishRulesetIds.StandardLahiri,
                Version: Version,
                DisplayName: "標準（ラーヒリ）",
                Ayanamsa: AyanamsaType.Lahiri,
                Node: NodeType.MeanNode,
                PrimaryHouseSystem: HouseSystem.WholeSign,
                ShowBhavaChalitSupplement: false,
                ChartStyle: ChartStyle.NorthIndian,
                DashaDepth: DashaDisplayDepth.Maha,
                ApplyManglikDosha: true,
                Description: "既定の流派。アヤナームシャはラーヒリ(Chitrapaksha)、ラーフ/ケートゥはミーン・ノード、ハウスはホールサイン、チャートは北インド式（ダイヤモンド型）で表示する。"),

            new JyotishRulesetProfile(
                RulesetId: JyotishRulesetIds.Raman,
                Version: Version,
                DisplayName: "ラーマン方式",
                Ayanamsa: AyanamsaType.Raman,
                Node: NodeType.MeanNode,
                PrimaryHouseSystem: HouseSystem.WholeSign,
                ShowBhavaChalitSupplement: false,
                ChartStyle: ChartStyle.NorthIndian,
                DashaDepth: DashaDisplayDepth.Maha,
                ApplyManglikDosha: true,
                Description: "アヤナームシャをラーマン方式にした流派。他の軸（ノード・ハウス・チャート様式・ダシャー表示深度・マンガル・ドーシャ採否）は標準と同じ。"),

            new JyotishRulesetProfile(
                RulesetId: JyotishRulesetIds.KpAyanamsa,
                Version: Version,
                DisplayName: "KPアヤナームシャ",
                Ayanamsa: AyanamsaType.Kp,
                Node: NodeType.MeanNode,
                PrimaryHouseSystem: HouseSystem.WholeSign,
                ShowBhavaChalitSupplement: false,
                ChartStyle: ChartStyle.NorthIndian,
                DashaDepth: DashaDisplayDepth.Maha,
                ApplyManglikDosha: true,
                Description: "アヤナームシャの値のみKP（クリシュナムルティ）方式を採用し、体系自体はパラーシャラ系のままとする流派（spec §4）。KPシステム固有のサブロード理論等は採用しない（spec §2）。"),

            new JyotishRulesetProfile(
                RulesetId: JyotishRulesetIds.SouthStyle,
                Version: Version,
                DisplayName: "南インド式表示",
                Ayanamsa: AyanamsaType.Lahiri,
                Node: NodeType.MeanNode,
                PrimaryHouseSystem: HouseSystem.WholeSign,
                ShowBhavaChalitSupplement: false,
                ChartStyle: ChartStyle.SouthIndian,
                DashaDepth: DashaDisplayDepth.Maha,
                ApplyManglikDosha: true,
                Description: "チャート様式のみ南インド式（固定グリッド型）にした流派。アヤナームシャ・ノード・ハウス方式は標準と同じ。"),

            new JyotishRulesetProfile(
                RulesetId: JyotishRulesetIds.UserDefined,
                Version: Version,
                DisplayName: "ユーザー定義",
                Ayanamsa: AyanamsaType.Lahiri,
                Node: NodeType.MeanNode,
                PrimaryHouseSystem: HouseSystem.WholeSign,
                ShowBhavaChalitSupplement: false,
                ChartStyle: ChartStyle.NorthIndian,
                DashaDepth: DashaDisplayDepth.Maha,
                ApplyManglikDosha: true,
                Description: "各軸（アヤナームシャ・ノード・ハウス方式・チャート様式・ダシャー表示深度・マンガル・ドーシャ採否）を自分で組み合わせる流派。「流派設定」画面で編集して保存できます。既定は標準と同じ組合せ。"),
        ];

        // Null, whether nothing was saved or the read failed, leaves the default USER_DEFINED
        // entry in place.
        var userProfile = _userStore?.Load();
        if (userProfile is not null)
        {
            // The index is always found, at 4, since the list was just built with USER_DEFINED in
            // it. The saved profile is placed there without checking its own RulesetId, so
            // GetRequired finds it under USER_DEFINED only if the store kept that id, as
            // JsonUserRulesetStore does.
            var idx = _profiles.FindIndex(p => p.RulesetId == JyotishRulesetIds.UserDefined);
            _profiles[idx] = userProfile;
        }
    }
}
