/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Named colours.
 */
using QuestPDF.Infrastructure;

namespace QuestPDF.Helpers;

public static class Colors
{
    public static readonly Color White = "#FFFFFF";
}
