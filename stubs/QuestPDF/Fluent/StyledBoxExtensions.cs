/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Background fill and borders. Border widths and BorderColor called right after one another set up one border.
 */
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public static class StyledBoxExtensions
{
    public static IContainer Background(this IContainer element, Color color) => Container.Attach(element, new BackgroundElement(color));

    public static IContainer Border(this IContainer element, float value) =>
        Container.Reuse<BorderElement>(element, b => b.Left = b.Top = b.Right = b.Bottom = value);

    public static IContainer BorderTop(this IContainer element, float value) =>
        Container.Reuse<BorderElement>(element, b => b.Top = value);

    public static IContainer BorderBottom(this IContainer element, float value) =>
        Container.Reuse<BorderElement>(element, b => b.Bottom = value);

    public static IContainer BorderColor(this IContainer element, Color color) => Container.Reuse<BorderElement>(element, b => b.Color = color);
}
