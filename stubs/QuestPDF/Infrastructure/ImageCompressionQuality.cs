/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Encoder quality of the page images (PNG is lossless, so it changes nothing there).
 */
namespace QuestPDF.Infrastructure;

public enum ImageCompressionQuality
{
    High,
}
