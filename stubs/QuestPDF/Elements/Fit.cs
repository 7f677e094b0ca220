/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * How much of an element fits in the space offered: all of it, a first part (the rest goes on the next page),
 * or nothing.
 */
namespace QuestPDF.Elements;

internal enum Fit
{
    Full,
    Partial,
    Wrap,
}
