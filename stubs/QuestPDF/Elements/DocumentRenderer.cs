/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Lays the pages out: each Page(...) of the document gives as many sheets as its content needs. A first pass
 * on a canvas that draws nothing counts the sheets (for TotalPages); the second pass draws them. Every element
 * is back at its start after the first pass, so the same tree serves both.
 */
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;
using SkiaSharp;

namespace QuestPDF.Elements;

internal static class DocumentRenderer
{
    internal static void Render(Action<IDocumentContainer> compose, Func<float, float, SKCanvas> beginPage, Action endPage)
    {
        DocumentContainer document = new();
        compose(document);
        document.Pages.ForEach(page => page.ApplyStyle());

        using SKNoDrawCanvas counting = new(20000, 20000);
        RenderContext c = new() { Canvas = counting };
        foreach (PageDescriptor page in document.Pages)
        {
            while (!page.DrawPage(c))
            {
            }
        }

        c.TotalPages = c.PageNumber;
        c.PageNumber = 0;
        foreach (PageDescriptor page in document.Pages)
        {
            bool finished;
            do
            {
                c.Canvas = beginPage(page.SheetSize.Width, page.SheetSize.Height);
                finished = page.DrawPage(c);
                endPage();
            }
            while (!finished);
        }
    }
}
