/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Standard page sizes.
 */
namespace QuestPDF.Helpers;

public static class PageSizes
{
    public static readonly PageSize A4 = new(595.4f, 842);
}
