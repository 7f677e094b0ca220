/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Items left to right: constant items take their fixed width, auto items their content's width, and relative
 * items share what is left by weight.
 */
using QuestPDF.Infrastructure;

namespace QuestPDF.Elements;

internal sealed class RowElement : Element
{
    private bool[] done = [];

    internal enum Kind
    {
        Relative,
        Constant,
        Auto,
    }

    internal List<(Kind Kind, float Size, Container Item)> Items { get; } = [];

    internal override Plan Measure(RenderContext c, float w, float h)
    {
        var (items, width) = Place(c, w, h);
        if (items is null)
        {
            return Plan.Wrap;
        }

        Plan p = SideBySide.Measure(c, items, Done(), h);
        return p.Fit == Fit.Wrap ? p : p with { Width = width };
    }

    internal override void Draw(RenderContext c, float x, float y, float w, float h)
    {
        var (items, _) = Place(c, w, h);
        if (items is not null)
        {
            SideBySide.Draw(c, items, Done(), x, y, h);
        }
    }

    internal override void ApplyStyle(TextStyle style) => Items.ForEach(item => item.Item.ApplyStyle(style));

    private bool[] Done() => done.Length == Items.Count ? done : done = new bool[Items.Count];

    /// <summary>Null where the fixed and auto items alone are wider than the space.</summary>
    private ((Element, float, float)[]? Items, float Width) Place(RenderContext c, float w, float h)
    {
        float[] widths = new float[Items.Count];
        float used = 0, weights = 0;
        foreach (Kind kind in new[] { Kind.Constant, Kind.Auto })
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].Kind == kind)
                {
                    widths[i] = kind == Kind.Constant ? Items[i].Size : Items[i].Item.Measure(c, Math.Max(0, w - used), h).Width;
                    used += widths[i];
                }
            }
        }

        if (used > w + Eps)
        {
            return (null, 0);
        }

        Items.ForEach(item => weights += item.Kind == Kind.Relative ? item.Size : 0);
        var items = new (Element, float, float)[Items.Count];
        float x = 0;
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].Kind == Kind.Relative)
            {
                widths[i] = (w - used) * Items[i].Size / weights;
            }

            items[i] = (Items[i].Item, x, widths[i]);
            // Items sit edge to edge with no gap: this stub puts no spacing between items, unlike
            // QuestPDF's row, whose Spacing setting adds a fixed gap between them.
            x += widths[i];
        }

        return (items, weights > 0 ? w : used);
    }
}
