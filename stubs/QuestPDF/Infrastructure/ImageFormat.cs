/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Encoding of the page images from GenerateImages.
 */
namespace QuestPDF.Infrastructure;

public enum ImageFormat
{
    Png,
}
