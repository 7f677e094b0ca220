/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * An SVG drawing given as markup text.
 */
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public static class SvgExtensions
{
    public static SvgImageDescriptor Svg(this IContainer container, string svg)
    {
        Container.Attach(container, new SvgElement(svg));
        return new SvgImageDescriptor();
    }
}
