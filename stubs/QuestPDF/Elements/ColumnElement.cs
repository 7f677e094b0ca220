/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Items stacked top to bottom, each as wide as the column; what does not fit goes on the next page, an item that
 * fits only in part is split there.
 */
using QuestPDF.Infrastructure;

namespace QuestPDF.Elements;

internal sealed class ColumnElement : Element
{
    private int index;

    internal List<Container> Items { get; } = [];

    internal override Plan Measure(RenderContext c, float w, float h)
    {
        float used = 0, width = 0;
        for (int i = index; i < Items.Count; i++)
        {
            Plan p = Items[i].Measure(c, w, h - used);
            if (p.Fit == Fit.Wrap)
            {
                return i == index ? Plan.Wrap : new Plan(width, used, Fit.Partial);
            }

            used += p.Height;
            width = Math.Max(width, p.Width);
            if (p.Fit == Fit.Partial)
            {
                return new Plan(width, used, Fit.Partial);
            }
        }

        return new Plan(width, used, Fit.Full);
    }

    internal override void Draw(RenderContext c, float x, float y, float w, float h)
    {
        float used = 0;
        for (; index < Items.Count; index++)
        {
            Plan p = Items[index].Measure(c, w, h - used);
            if (p.Fit == Fit.Wrap)
            {
                return;
            }

            Items[index].Draw(c, x, y + used, w, p.Height);
            used += p.Height;
            if (p.Fit == Fit.Partial)
            {
                return;
            }
        }

        index = 0;
    }

    internal override void ApplyStyle(TextStyle style) => Items.ForEach(item => item.ApplyStyle(style));
}
