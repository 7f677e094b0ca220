/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Alignment of the content inside its space (calls in a row combine).
 */
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public static class AlignmentExtensions
{
    public static IContainer AlignCenter(this IContainer element) => Edit(element, a => a.Horizontal = 0.5f);

    public static IContainer AlignRight(this IContainer element) => Edit(element, a => a.Horizontal = 1);

    public static IContainer AlignMiddle(this IContainer element) => Edit(element, a => a.Vertical = 0.5f);

    private static AlignmentElement Edit(IContainer element, Action<AlignmentElement> edit)
    {
        AlignmentElement alignment = element as AlignmentElement ?? Container.Attach(element, new AlignmentElement());
        edit(alignment);
        return alignment;
    }
}
