namespace JyotishPro.Core.Domain;

/// <summary>格（ヨーガ）判定の結果。</summary>
/// <param name="Id">ヨーガを一意に識別するID</param>
/// <param name="Name">表示名（日本語）</param>
/// <param name="Category">分類名（画面表示用・日本語）</param>
/// <param name="IsFormed">格の条件を満たしているか</param>
/// <param name="ConditionSummary">満たしている条件の要約（日本語・形成されていないなら空文字）</param>
/// <param name="Notes">注意・補足（根拠不十分な場合の明記など、日本語）</param>
public sealed record Yoga(
    string Id,
    string Name,
    string Category,
    bool IsFormed,
    string ConditionSummary,
    string Notes);
