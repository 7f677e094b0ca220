/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Puts a table into a container.
 */
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public static class TableExtensions
{
    public static void Table(this IContainer element, Action<TableDescriptor> handler)
    {
        TableDescriptor table = new();
        handler(table);
        Container.Attach(element, table.Table);
    }
}
