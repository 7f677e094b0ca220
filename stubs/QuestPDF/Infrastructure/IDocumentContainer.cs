/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * The target of Document.Create's handler; pages are added to it with Page(...).
 */
namespace QuestPDF.Infrastructure;

public interface IDocumentContainer
{
}
