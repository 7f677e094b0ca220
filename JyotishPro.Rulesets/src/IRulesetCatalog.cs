/*
 * Gives callers the list of named ruleset profiles, a lookup that throws on an unknown id, and a
 * way to reload both. DefaultRulesetCatalog builds that list in Refresh.
 */
namespace JyotishPro.Rulesets;

/// <summary>
/// 名称付き流派プロファイルの一覧を提供する窓口。<c>IAyanamsaProvider</c> 等と同じ層に置き、
/// UI はこの抽象だけに依存する（実装を差し替える場合もこの窓口だけを差し替える）。
/// </summary>
public interface IRulesetCatalog
{
    IReadOnlyList<JyotishRulesetProfile> GetAll();

    /// <exception cref="InvalidOperationException">指定した RulesetId が見つからない場合。</exception>
    JyotishRulesetProfile GetRequired(string rulesetId);

    /// <summary>
    /// 既定の流派と、ストアに保存されたユーザー定義流派（USER_DEFINED）を読み直して反映する。
    /// UserRulesetScreen の「保存して利用開始」後に呼び出して、RulesetId がユーザー定義のまま解析エンジンの
    /// 状態を更新する（再起動を要しない）。保存がまだ無い場合はコード上の既定値が入る。
    /// </summary>
    void Refresh();
}
