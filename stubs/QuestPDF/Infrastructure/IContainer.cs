/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * A slot in the layout tree; the fluent extensions put one element into it.
 */
namespace QuestPDF.Infrastructure;

public interface IContainer
{
}
