/*
 * The colour themes of a social-media card.
 */
namespace JyotishPro.Application.Operations;

/// <summary>SNSカードの配色（白・紺・生成り）。</summary>
public enum SnsCardColorThemeKind
{
    White,
    Navy,
    Kinari,
}
