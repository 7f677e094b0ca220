/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Puts a column into a container.
 */
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public static class ColumnExtensions
{
    public static void Column(this IContainer element, Action<ColumnDescriptor> handler)
    {
        ColumnDescriptor column = new();
        handler(column);
        Container.Attach(element, column.Column);
    }
}
