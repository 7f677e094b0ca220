/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Changes the default text style for everything inside it.
 */
using QuestPDF.Infrastructure;

namespace QuestPDF.Elements;

internal sealed class DefaultTextStyleElement(Func<TextStyle, TextStyle> handler) : Container
{
    internal override void ApplyStyle(TextStyle style) => base.ApplyStyle(handler(TextStyle.Default).Over(style));
}
