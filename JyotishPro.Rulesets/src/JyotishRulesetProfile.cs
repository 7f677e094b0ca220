using JyotishPro.Core.Domain;

namespace JyotishPro.Rulesets;

/// <summary>
/// 流派（パラーシャラ系の解釈に関わる設定プロファイル）。
/// スキーマの <c>jyotishRulesetProfile</c> に対応。値の既定値や列挙ラベルの詳細な根拠メモは
/// data/jyotish_ruleset_v1/ruleset_schema.json、列挙値の完全な一覧は
/// data/jyotish_ruleset_v1/jyotish_ruleset.json を参照（流派プロファイルは生成データではなく、
/// パッケージ側が正本として保持する）。
/// </summary>
public sealed record JyotishRulesetProfile(
    string RulesetId,
    string Version,   // スキーマ version（DefaultRulesetCatalog.Version と同じ値）
    string DisplayName,
    AyanamsaType Ayanamsa,
    NodeType Node,
    HouseSystem PrimaryHouseSystem,
    bool ShowBhavaChalitSupplement,
    ChartStyle ChartStyle,
    DashaDisplayDepth DashaDepth,
    bool ApplyManglikDosha,
    string Description);
