/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * A document that GeneratePdf / GenerateImages can render.
 */
namespace QuestPDF.Infrastructure;

public interface IDocument
{
}
