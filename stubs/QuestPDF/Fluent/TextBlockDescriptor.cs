/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * The one span of Text(string).
 */
using QuestPDF.Elements;

namespace QuestPDF.Fluent;

public sealed class TextBlockDescriptor : TextSpanDescriptor
{
    internal TextBlockDescriptor(string text)
        : base(text, SpanKind.Text)
    {
    }
}
