/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Alignment of the content inside its space (calls in a row combine).
 */
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public static class AlignmentExtensions
{
    public static IContainer AlignCenter(this IContainer element) => Container.Reuse<AlignmentElement>(element, a => a.Horizontal = 0.5f);

    public static IContainer AlignMiddle(this IContainer element) => Container.Reuse<AlignmentElement>(element, a => a.Vertical = 0.5f);
}
