/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * A fixed width and/or height; it does not fit where less space is offered.
 */
namespace QuestPDF.Elements;

internal sealed class ConstrainedElement : Container
{
    internal float? Width { get; set; }

    internal float? Height { get; set; }

    internal override Plan Measure(RenderContext c, float w, float h)
    {
        if (Width > w + Eps || Height > h + Eps)
        {
            return Plan.Wrap;
        }

        Plan p = base.Measure(c, Width ?? w, Height ?? h);
        return p.Fit == Fit.Wrap ? p : new Plan(Width ?? p.Width, Height ?? p.Height, p.Fit);
    }

    internal override void Draw(RenderContext c, float x, float y, float w, float h) => base.Draw(c, x, y, Width ?? w, Height ?? h);
}
