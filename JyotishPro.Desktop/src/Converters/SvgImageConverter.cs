/*
 * One-way converter for the views' pictures: SVG markup (the view models' chart strings) is drawn
 * through Svg.Skia at twice the pixel density for sharpness (the image keeps the SVG's own size),
 * and PNG bytes (report preview pages) are decoded as they are. Empty or unreadable input gives no
 * image.
 */
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SkiaSharp;
using Svg.Skia;

namespace JyotishPro.Desktop.Converters;

public sealed class SvgImageConverter : IValueConverter
{
    private const float Scale = 2f;

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        byte[] { Length: > 0 } png => LoadPng(png),
        string { Length: > 0 } svg => RenderSvg(svg),
        _ => null,
    };

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    private static BitmapSource? RenderSvg(string markup)
    {
        using var svg = SKSvg.CreateFromSvg(markup);
        if (svg.Picture is not { } picture || picture.CullRect.Width <= 0 || picture.CullRect.Height <= 0) return null;
        var box = picture.CullRect;
        var info = new SKImageInfo((int)Math.Ceiling(box.Width * Scale), (int)Math.Ceiling(box.Height * Scale), SKColorType.Bgra8888, SKAlphaType.Premul);
        using var bitmap = new SKBitmap(info);
        using (var canvas = new SKCanvas(bitmap))
        {
            canvas.Clear(SKColors.Transparent);
            canvas.Scale(Scale);
            canvas.Translate(-box.Left, -box.Top);
            canvas.DrawPicture(picture);
        }

        var source = BitmapSource.Create(info.Width, info.Height, 96 * Scale, 96 * Scale, PixelFormats.Pbgra32, null, bitmap.Bytes, bitmap.RowBytes);
        source.Freeze();
        return source;
    }

    private static BitmapImage LoadPng(byte[] png)
    {
        var image = new BitmapImage();
        image.BeginInit();
        image.CacheOption = BitmapCacheOption.OnLoad;
        image.StreamSource = new MemoryStream(png);
        image.EndInit();
        image.Freeze();
        return image;
    }
}
