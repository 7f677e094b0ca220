/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * A text: one string, or spans built with a TextDescriptor (for page numbers).
 */
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public static class TextExtensions
{
    public static TextBlockDescriptor Text(this IContainer container, string? text)
    {
        TextBlockDescriptor block = new(text ?? "");
        Container.Attach(container, new TextElement()).Spans.Add(block);
        return block;
    }

    public static void Text(this IContainer container, Action<TextDescriptor> content) =>
        content(new TextDescriptor(Container.Attach(container, new TextElement())));
}
