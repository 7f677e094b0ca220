/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Keeps the child whole: where only a part of it would fit, it does not fit at all, so it moves to the next
 * page; where it cannot fit even on an empty page, the page loop throws.
 */
namespace QuestPDF.Elements;

internal sealed class ShowEntireElement : Container
{
    internal override Plan Measure(RenderContext c, float w, float h)
    {
        Plan p = base.Measure(c, w, h);
        return p.Fit == Fit.Partial ? Plan.Wrap : p;
    }
}
