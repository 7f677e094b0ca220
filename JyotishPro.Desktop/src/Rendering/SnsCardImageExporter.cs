/*
 * Turns an export request into a PNG file on disk. Export and ExportWeek each make sure the output
 * folder exists, map the size kind to pixels, build the card through BuildElement, name the file
 * with SnsCardFileNaming, render it with RenderElementToPng, and report the path, pixel size and
 * byte length. BuildElement computes the content with the engine passed to the constructor and
 * hands it to SnsCardElementBuilder. Because WPF elements are created and laid out synchronously,
 * calls must run on an STA thread.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using JyotishPro.Application.Operations;
using JyotishPro.Core.Domain;

namespace JyotishPro.Desktop.Rendering;

// SNS投稿素材をPNGとして書き出す。
public sealed class SnsCardImageExporter : ISnsCardImageExporter
{
    private readonly JyotishPro.Core.Services.IJyotishEngine _engine;

    private const bool IsPremiumBuild = true;

    public SnsCardImageExporter(JyotishPro.Core.Services.IJyotishEngine engine)
    {
        _engine = engine;
    }

    public SnsCardExportResult Export(SnsCardExportRequest request)
    {
        // CreateDirectory does nothing when the folder already exists; a file with the same name
        // is overwritten by File.Create during rendering.
        Directory.CreateDirectory(request.OutputDirectory);

        var (width, height) = SizeOf(request.Size);
        var element = BuildElement(request, width, height, isWeek: false);
        var fileName = SnsCardFileNaming.BuildFileName(
            request.Template, request.Date, request.Size, request.ColorTheme, week: false);
        var outputPath = Path.Combine(request.OutputDirectory, fileName);

        RenderElementToPng(element, outputPath, width, height);

        // Length is read back from disk after rendering has closed the stream, so it is the final
        // PNG size.
        var file = new FileInfo(outputPath);
        return new SnsCardExportResult(outputPath, width, height, file.Length, "SNS投稿素材を作成しました。");
    }

    public IReadOnlyList<SnsCardExportResult> ExportWeek(SnsCardExportRequest request)
    {
        // Only the today-almanac template has a weekly form; any other template exports its normal
        // single card, wrapped in a one-item list.
        if (request.Template != SnsCardTemplateKind.TodayPanchanga)
            return new[] { Export(request) };

        Directory.CreateDirectory(request.OutputDirectory);

        var (width, height) = SizeOf(request.Size);
        var element = BuildElement(request, width, height, isWeek: true);
        var fileName = SnsCardFileNaming.BuildFileName(
            request.Template, request.Date, request.Size, request.ColorTheme, week: true);
        var outputPath = Path.Combine(request.OutputDirectory, fileName);

        RenderElementToPng(element, outputPath, width, height);

        var file = new FileInfo(outputPath);
        return new[] { new SnsCardExportResult(outputPath, width, height, file.Length, "SNS投稿素材（週替わり）を作成しました。") };
    }

    /// <summary>
    /// NineGrahas and MonthGochara ignore isWeek. For MonthGochara, any date in a month becomes the
    /// 1st at 00:00 with zero offset; for example, the 20th of a month uses the 1st of that month.
    /// The week card covers seven consecutive days starting at request.Date. Both the week card and
    /// the single-day card compute the almanac at 12:00 with zero offset on each day.
    /// </summary>
    private FrameworkElement BuildElement(SnsCardExportRequest request, int width, int height, bool isWeek) =>
        request.Template switch
        {
            SnsCardTemplateKind.NineGrahas =>
                SnsCardElementBuilder.BuildNineGrahas(
                    SnsContentBuilder.BuildNineGrahas(request.ReferenceReading, request.SubjectLabel),
                    request.ColorTheme, request.Profile, width, height),
            SnsCardTemplateKind.MonthGochara =>
                SnsCardElementBuilder.BuildMonthGochara(
                    SnsContentBuilder.BuildMonthGochara(
                        _engine.ComputeGochara(request.ReferenceReading,
                            new DateTimeOffset(new DateOnly(request.Date.Year, request.Date.Month, 1).ToDateTime(TimeOnly.MinValue), TimeSpan.Zero)),
                        new DateOnly(request.Date.Year, request.Date.Month, 1),
                        request.SubjectLabel),
                    request.ColorTheme, request.Profile, width, height),
            _ when isWeek =>
                SnsCardElementBuilder.BuildWeekPanchanga(
                    SnsContentBuilder.BuildWeekPanchanga(
                        Enumerable.Range(0, 7)
                            .Select(i => request.Date.AddDays(i))
                            .Select(d => (d, _engine.ComputePanchanga(new DateTimeOffset(d.ToDateTime(TimeOnly.MinValue).AddHours(12), TimeSpan.Zero))))
                            .ToArray()),
                    request.ColorTheme, request.Profile, width, height),
            // TodayPanchanga（デフォルト）
            _ =>
                SnsCardElementBuilder.BuildTodayPanchanga(
                    SnsContentBuilder.BuildTodayPanchanga(
                        _engine.ComputePanchanga(new DateTimeOffset(request.Date.ToDateTime(TimeOnly.MinValue).AddHours(12), TimeSpan.Zero)),
                        request.Date),
                    request.ColorTheme, request.Profile, width, height),
        };

    // SnsCardSizeKind.Portrait = 1080x1920, それ以外 = 1080x1080
    private static (int width, int height) SizeOf(SnsCardSizeKind size) =>
        size == SnsCardSizeKind.Portrait ? (1080, 1920) : (1080, 1080);

    private static void RenderElementToPng(FrameworkElement element, string outputPath, int width, int height)
    {
        // Measure and Arrange at the exact pixel size give the element a layout without any
        // window, and UpdateLayout completes it before rendering.
        element.Measure(new Size(width, height));
        element.Arrange(new Rect(0, 0, width, height));
        element.UpdateLayout();

        // At 96 DPI one layout unit equals one pixel, so a 1080-unit frame becomes 1080 pixels.
        var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
        bitmap.Render(element);

        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(bitmap));
        // The using declaration closes the stream when the method returns, before the caller reads
        // the file length.
        using var stream = File.Create(outputPath);
        encoder.Save(stream);
    }
}
