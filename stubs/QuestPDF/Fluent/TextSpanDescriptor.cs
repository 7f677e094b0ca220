/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * One span of a text with its own style (set by the TextSpanDescriptorExtensions).
 */
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public class TextSpanDescriptor
{
    internal TextSpanDescriptor(string text, SpanKind kind)
    {
        Text = text;
        Kind = kind;
    }

    internal string Text { get; }

    internal SpanKind Kind { get; }

    internal TextStyle Style { get; set; } = TextStyle.Default;

    /// <summary>The own style over the enclosing default style; set before layout.</summary>
    internal TextStyle Resolved { get; set; } = TextStyle.Default;
}
