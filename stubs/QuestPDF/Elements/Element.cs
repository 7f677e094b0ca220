/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Base of the layout tree. Layout takes two steps per page: Measure (pure: what fits in w x h) and Draw (draws
 * what fits at x,y and moves the element's own progress on, so the next page goes on where this one stopped).
 * An element that has drawn all of itself starts over, so headers and footers can draw again on every page.
 */
using QuestPDF.Infrastructure;

namespace QuestPDF.Elements;

internal abstract class Element
{
    /// <summary>Slack for float rounding when comparing sizes.</summary>
    internal const float Eps = 0.01f;

    internal abstract Plan Measure(RenderContext c, float w, float h);

    internal abstract void Draw(RenderContext c, float x, float y, float w, float h);

    /// <summary>Hands the enclosing default text style down to the text elements.</summary>
    internal virtual void ApplyStyle(TextStyle style)
    {
    }
}
