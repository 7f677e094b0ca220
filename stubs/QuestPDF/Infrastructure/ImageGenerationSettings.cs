/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Settings of GenerateImages: one image per page at RasterDpi.
 */
namespace QuestPDF.Infrastructure;

public sealed class ImageGenerationSettings
{
    public int RasterDpi { get; set; } = 144;

    public ImageFormat ImageFormat { get; set; } = ImageFormat.Png;

    public ImageCompressionQuality ImageCompressionQuality { get; set; } = ImageCompressionQuality.High;
}
