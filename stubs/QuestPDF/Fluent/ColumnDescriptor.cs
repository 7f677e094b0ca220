/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Adds items to a column (stacked top to bottom, flowing over pages).
 */
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public sealed class ColumnDescriptor
{
    internal ColumnElement Column { get; } = new();

    public IContainer Item()
    {
        Container item = new();
        Column.Items.Add(item);
        return item;
    }
}
