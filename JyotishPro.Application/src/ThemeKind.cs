/*
 * The life themes scored year by year; Overlap marks the compatibility row that combines two
 * people's relationship scores.
 */
namespace JyotishPro.Application.Operations;

/// <summary>特化テーマ（総合運・金運・健康・恋愛結婚・仕事・住まい移動）と相性の重なり行。</summary>
public enum ThemeKind
{
    Overall,
    Wealth,
    Health,
    Relationship,
    Career,
    Moving,
    Overlap,
}
