/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Adds the columns of a table: constant (fixed width) or relative (share of the rest by weight).
 */
using QuestPDF.Elements;

namespace QuestPDF.Fluent;

public sealed class TableColumnsDefinitionDescriptor
{
    private readonly TableElement table;

    internal TableColumnsDefinitionDescriptor(TableElement table) => this.table = table;

    public void ConstantColumn(float width) => table.Columns.Add((false, width));

    public void RelativeColumn(float width = 1) => table.Columns.Add((true, width));
}
