/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Renders a document to a PDF (SkiaSharp's SKDocument) or to one PNG per page (raster surfaces at RasterDpi).
 * The file is written only once the whole layout has succeeded.
 */
using QuestPDF.Elements;
using QuestPDF.Infrastructure;
using SkiaSharp;

namespace QuestPDF.Fluent;

public static class GenerateExtensions
{
    public static byte[] GeneratePdf(this IDocument document)
    {
        using MemoryStream stream = new();
        using (SKDocument pdf = SKDocument.CreatePdf(stream))
        {
            DocumentRenderer.Render(((Document)document).Compose, (w, h) => pdf.BeginPage(w, h), pdf.EndPage);
            pdf.Close();
        }

        return stream.ToArray();
    }

    public static void GeneratePdf(this IDocument document, string filePath) => File.WriteAllBytes(filePath, document.GeneratePdf());

    public static IEnumerable<byte[]> GenerateImages(this IDocument document, ImageGenerationSettings? settings = null)
    {
        settings ??= new ImageGenerationSettings();
        float scale = settings.RasterDpi / 72f;
        List<byte[]> images = [];
        SKSurface? surface = null;
        DocumentRenderer.Render(
            ((Document)document).Compose,
            (w, h) =>
            {
                surface = SKSurface.Create(new SKImageInfo((int)Math.Ceiling(w * scale), (int)Math.Ceiling(h * scale)));
                surface.Canvas.Scale(scale);
                return surface.Canvas;
            },
            () =>
            {
                using (SKImage image = surface!.Snapshot())
                using (SKData data = image.Encode(SKEncodedImageFormat.Png, 90))
                {
                    images.Add(data.ToArray());
                }

                surface.Dispose();
            });
        return images;
    }
}
