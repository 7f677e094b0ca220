/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * A table cell: a container that may span several columns.
 */
using QuestPDF.Infrastructure;

namespace QuestPDF.Elements;

internal sealed class TableCell : Container, ITableCellContainer
{
    internal int Span { get; set; } = 1;
}
