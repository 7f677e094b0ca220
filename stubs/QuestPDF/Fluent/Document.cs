/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * A document: the handler that composes its pages, run anew for each GeneratePdf / GenerateImages call.
 */
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public sealed class Document : IDocument
{
    private Document(Action<IDocumentContainer> compose) => Compose = compose;

    internal Action<IDocumentContainer> Compose { get; }

    public static Document Create(Action<IDocumentContainer> handler) => new(handler);
}
