/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * ShowEntire (keep a block on one page), DefaultTextStyle (style for the text inside) and Element (hand the
 * container to a method).
 */
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public static class ElementExtensions
{
    public static IContainer ShowEntire(this IContainer element) => Container.Attach(element, new ShowEntireElement());

    public static IContainer DefaultTextStyle(this IContainer element, Func<TextStyle, TextStyle> handler) =>
        Container.Attach(element, new DefaultTextStyleElement(handler));

    public static void Element(this IContainer element, Action<IContainer> handler) => handler(element);
}
