/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Returned by Svg(...); the drawing always fits the available width.
 */
namespace QuestPDF.Fluent;

public sealed class SvgImageDescriptor
{
    internal SvgImageDescriptor()
    {
    }
}
