/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Builds a text of several spans, among them the current page number and the total number of pages.
 */
using QuestPDF.Elements;

namespace QuestPDF.Fluent;

public sealed class TextDescriptor
{
    private readonly TextElement text;

    internal TextDescriptor(TextElement text) => this.text = text;

    public TextSpanDescriptor Span(string? value) => Add(new TextSpanDescriptor(value ?? "", SpanKind.Text));

    public TextSpanDescriptor CurrentPageNumber() => Add(new TextSpanDescriptor("", SpanKind.PageNumber));

    public TextSpanDescriptor TotalPages() => Add(new TextSpanDescriptor("", SpanKind.TotalPages));

    private TextSpanDescriptor Add(TextSpanDescriptor span)
    {
        text.Spans.Add(span);
        return span;
    }
}
