/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Layout of children placed side by side (row items, the cells of one table row): they share one height, the
 * tallest child's, and each is drawn at that height so backgrounds and borders line up. Where some of them run
 * over a page, those that are finished are marked done and skipped on the next page.
 */
namespace QuestPDF.Elements;

internal static class SideBySide
{
    internal static Plan Measure(RenderContext c, (Element Item, float X, float W)[] items, bool[] done, float h)
    {
        float height = 0;
        Fit fit = Fit.Full;
        for (int i = 0; i < items.Length; i++)
        {
            if (done[i])
            {
                continue;
            }

            Plan p = items[i].Item.Measure(c, items[i].W, h);
            if (p.Fit == Fit.Wrap)
            {
                return Plan.Wrap;
            }

            fit = p.Fit == Fit.Partial ? Fit.Partial : fit;
            height = Math.Max(height, p.Height);
        }

        return new Plan(0, height, fit);
    }

    internal static void Draw(RenderContext c, (Element Item, float X, float W)[] items, bool[] done, float x, float y, float h)
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (!done[i])
            {
                done[i] = items[i].Item.Measure(c, items[i].W, h).Fit == Fit.Full;
                items[i].Item.Draw(c, x + items[i].X, y, items[i].W, h);
            }
        }

        if (Array.TrueForAll(done, d => d))
        {
            Array.Clear(done);
        }
    }
}
