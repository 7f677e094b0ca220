/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Puts a row into a container.
 */
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public static class RowExtensions
{
    public static void Row(this IContainer element, Action<RowDescriptor> handler)
    {
        RowDescriptor row = new();
        handler(row);
        Container.Attach(element, row.Row);
    }
}
