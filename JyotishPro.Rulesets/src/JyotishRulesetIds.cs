/*
 * Holds the string ids the catalog's profiles use. GetRequired compares against these exactly, so
 * case and spelling must match.
 */
namespace JyotishPro.Rulesets;

/// <summary>
/// ruleset_schema.json の <c>rulesetId</c> 列挙値。
/// ルールセット選択 UI・解析パイプラインの入力に使う。
/// </summary>
public static class JyotishRulesetIds
{
    public const string StandardLahiri = "STANDARD_LAHIRI";
    public const string Raman = "RAMAN";
    public const string KpAyanamsa = "KP_AYANAMSA";
    public const string SouthStyle = "SOUTH_STYLE";
    public const string UserDefined = "USER_DEFINED";
}
