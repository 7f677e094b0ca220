/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Length units; every size is kept in points (1/72 inch).
 */
namespace QuestPDF.Infrastructure;

public enum Unit
{
    Point,
    Inch,
    Centimetre,
    Millimetre,
}
