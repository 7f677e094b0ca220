/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * What a text span shows: its own text, or the current page number, or the total number of pages.
 */
namespace QuestPDF.Elements;

internal enum SpanKind
{
    Text,
    PageNumber,
    TotalPages,
}
