/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Empty space around the child.
 */
namespace QuestPDF.Elements;

/// <summary>
/// Offers the child the space minus the padding, then adds the padding back to its measured size.
/// </summary>
internal sealed class PaddingElement(float left, float top, float right, float bottom) : Container
{
    internal override Plan Measure(RenderContext c, float w, float h)
    {
        if (w + Eps < left + right || h + Eps < top + bottom)
        {
            return Plan.Wrap;
        }

        Plan p = base.Measure(c, Math.Max(0, w - left - right), Math.Max(0, h - top - bottom));
        return p.Fit == Fit.Wrap ? p : new Plan(p.Width + left + right, p.Height + top + bottom, p.Fit);
    }

    internal override void Draw(RenderContext c, float x, float y, float w, float h) =>
        base.Draw(c, x + left, y + top, Math.Max(0, w - left - right), Math.Max(0, h - top - bottom));
}
