/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Adds a page setting to a document.
 */
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public static class PageExtensions
{
    public static IDocumentContainer Page(this IDocumentContainer document, Action<PageDescriptor> handler)
    {
        PageDescriptor page = new();
        handler(page);
        ((DocumentContainer)document).Pages.Add(page);
        return document;
    }
}
