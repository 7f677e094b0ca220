/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Defines a table: its columns, its header (repeated on each page) and its cells (filled row by row).
 */
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public sealed class TableDescriptor
{
    internal TableElement Table { get; } = new();

    public void ColumnsDefinition(Action<TableColumnsDefinitionDescriptor> handler) => handler(new TableColumnsDefinitionDescriptor(Table));

    public void Header(Action<TableCellDescriptor> handler) => handler(new TableCellDescriptor(Table.HeaderCells));

    public ITableCellContainer Cell() => new TableCellDescriptor(Table.Cells).Cell();
}
