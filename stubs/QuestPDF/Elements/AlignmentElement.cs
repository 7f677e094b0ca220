/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Places the child at its own size inside the space given: Horizontal/Vertical 0 = start, 0.5 = centre, 1 = end;
 * unset, the child gets the whole extent on that axis.
 */
namespace QuestPDF.Elements;

internal sealed class AlignmentElement : Container
{
    internal float? Horizontal { get; set; }

    internal float? Vertical { get; set; }

    internal override void Draw(RenderContext c, float x, float y, float w, float h)
    {
        Plan p = base.Measure(c, w, h);
        if (p.Fit == Fit.Wrap)
        {
            return;
        }

        float width = Horizontal is null ? w : p.Width, height = Vertical is null ? h : p.Height;
        base.Draw(c, x + (w - width) * (Horizontal ?? 0), y + (h - height) * (Vertical ?? 0), width, height);
    }
}
