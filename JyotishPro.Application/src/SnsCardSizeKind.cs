/*
 * The image sizes of a social-media card: square 1080x1080 or portrait 1080x1920.
 */
namespace JyotishPro.Application.Operations;

/// <summary>SNSカードのサイズ（正方形・縦長）。</summary>
public enum SnsCardSizeKind
{
    StandardSquare,
    Portrait,
}
