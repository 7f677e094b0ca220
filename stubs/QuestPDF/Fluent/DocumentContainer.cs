/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Collects the pages that Document.Create's handler adds.
 */
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

internal sealed class DocumentContainer : IDocumentContainer
{
    internal List<PageDescriptor> Pages { get; } = [];
}
