/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * A table cell slot; ColumnSpan applies to it.
 */
namespace QuestPDF.Infrastructure;

public interface ITableCellContainer : IContainer
{
}
