/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Adds cells to a table's header or body.
 */
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public sealed class TableCellDescriptor
{
    private readonly List<TableCell> cells;

    internal TableCellDescriptor(List<TableCell> cells) => this.cells = cells;

    public ITableCellContainer Cell()
    {
        TableCell cell = new();
        cells.Add(cell);
        return cell;
    }
}
