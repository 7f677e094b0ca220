/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * A grid: cells fill rows left to right (a cell may span columns), constant columns take their width and
 * relative ones share the rest by weight. The header rows are drawn again at the top of every page the table
 * runs onto; the table does not start on a page where not even its first row fits under the header.
 */
using QuestPDF.Infrastructure;

namespace QuestPDF.Elements;

internal sealed class TableElement : Element
{
    private List<List<(TableCell Cell, int Col)>>? header, rows;
    private int rowIndex;
    private bool[] done = [];

    internal List<(bool Relative, float Size)> Columns { get; } = [];

    internal List<TableCell> HeaderCells { get; } = [];

    internal List<TableCell> Cells { get; } = [];

    internal override Plan Measure(RenderContext c, float w, float h)
    {
        float[] xs = Offsets(w);
        float used = 0;
        foreach (var row in Header())
        {
            Plan p = SideBySide.Measure(c, Place(row, xs), new bool[row.Count], h - used);
            if (p.Fit != Fit.Full)
            {
                return Plan.Wrap;
            }

            used += p.Height;
        }

        for (int i = rowIndex; i < Rows().Count; i++)
        {
            Plan p = SideBySide.Measure(c, Place(Rows()[i], xs), Done(i), h - used);
            if (p.Fit == Fit.Wrap)
            {
                return i == rowIndex ? Plan.Wrap : new Plan(xs[^1], used, Fit.Partial);
            }

            used += p.Height;
            if (p.Fit == Fit.Partial)
            {
                return new Plan(xs[^1], used, Fit.Partial);
            }
        }

        return new Plan(xs[^1], used, Fit.Full);
    }

    internal override void Draw(RenderContext c, float x, float y, float w, float h)
    {
        float[] xs = Offsets(w);
        float used = 0;
        foreach (var row in Header())
        {
            var items = Place(row, xs);
            bool[] flags = new bool[row.Count];
            Plan p = SideBySide.Measure(c, items, flags, h - used);
            SideBySide.Draw(c, items, flags, x, y + used, p.Height);
            used += p.Height;
        }

        for (; rowIndex < Rows().Count; rowIndex++, done = [])
        {
            var items = Place(Rows()[rowIndex], xs);
            Plan p = SideBySide.Measure(c, items, Done(rowIndex), h - used);
            if (p.Fit == Fit.Wrap)
            {
                return;
            }

            SideBySide.Draw(c, items, Done(rowIndex), x, y + used, p.Height);
            used += p.Height;
            if (p.Fit == Fit.Partial)
            {
                return;
            }
        }

        rowIndex = 0;
    }

    internal override void ApplyStyle(TextStyle style)
    {
        HeaderCells.ForEach(cell => cell.ApplyStyle(style));
        Cells.ForEach(cell => cell.ApplyStyle(style));
    }

    private List<List<(TableCell Cell, int Col)>> Header() => header ??= Arrange(HeaderCells);

    private List<List<(TableCell Cell, int Col)>> Rows() => rows ??= Arrange(Cells);

    /// <summary>The done flags of the row that is under way; fresh ones for rows not begun.</summary>
    private bool[] Done(int i) => i != rowIndex ? new bool[Rows()[i].Count]
        : done.Length == Rows()[i].Count ? done : done = new bool[Rows()[i].Count];

    private List<List<(TableCell Cell, int Col)>> Arrange(List<TableCell> cells)
    {
        List<List<(TableCell, int)>> result = [];
        int col = Columns.Count;
        foreach (TableCell cell in cells)
        {
            if (col + Math.Min(cell.Span, Columns.Count) > Columns.Count)
            {
                result.Add([]);
                col = 0;
            }

            result[^1].Add((cell, col));
            col += Math.Min(cell.Span, Columns.Count);
        }

        return result;
    }

    /// <summary>Left edge of each column, and the table's right edge last.</summary>
    private float[] Offsets(float w)
    {
        float fixedWidth = 0, weights = 0;
        foreach (var (relative, size) in Columns)
        {
            weights += relative ? size : 0;
            fixedWidth += relative ? 0 : size;
        }

        float[] xs = new float[Columns.Count + 1];
        for (int i = 0; i < Columns.Count; i++)
        {
            xs[i + 1] = xs[i] + (Columns[i].Relative ? Math.Max(0, w - fixedWidth) * Columns[i].Size / weights : Columns[i].Size);
        }

        return xs;
    }

    private static (Element, float, float)[] Place(List<(TableCell Cell, int Col)> row, float[] xs) =>
        row.Select(e => ((Element)e.Cell, xs[e.Col], xs[Math.Min(e.Col + e.Cell.Span, xs.Length - 1)] - xs[e.Col])).ToArray();
}
