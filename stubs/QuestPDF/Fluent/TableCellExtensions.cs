/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Lets a table cell span several columns.
 */
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public static class TableCellExtensions
{
    public static ITableCellContainer ColumnSpan(this ITableCellContainer tableCellContainer, uint value)
    {
        ((TableCell)tableCellContainer).Span = (int)value;
        return tableCellContainer;
    }
}
