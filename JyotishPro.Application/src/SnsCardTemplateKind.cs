/*
 * The card templates of the social-media card studio.
 */
namespace JyotishPro.Application.Operations;

/// <summary>SNSカードの種別（今日のパンチャンガ・九惑星・今月のゴーチャラ）。</summary>
public enum SnsCardTemplateKind
{
    TodayPanchanga,
    NineGrahas,
    MonthGochara,
}
