/*
 * Turns a generated mail-reading draft into a PDF and writes it to disk. Export validates the
 * request, registers the bundled font, and splits the draft body into labelled sections. It then
 * composes a single page definition whose column holds the heading, greeting, sections, closing
 * and disclaimer, and QuestPDF breaks that column across pages as needed. The written file's page
 * count and byte size are returned with the draft's length and a summary message.
 */
using FortuneKit.Pdf;
using JyotishPro.Application.Operations;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace JyotishPro.Pdf;

/// <summary>
/// PDF export for a "メール鑑定" draft. Lays the draft's {greeting / main /
/// closing / disclaimer} sections out as a branded Japanese PDF, registering the bundled Japanese
/// mincho font once.
/// </summary>
public sealed class MailReadingPdfExporter : IMailReadingPdfExporter
{
    private const string FontName = "JyotishMincho";

    private const bool IsPremiumBuild = true;

    private static readonly string[] BundledFontFiles =
    [
        "ShipporiMincho-Medium.ttf",
        "ShipporiMincho-SemiBold.ttf",
        "ShipporiMincho-Bold.ttf"
    ];

    /// <inheritdoc />
    public MailReadingPdfResult Export(MailReadingPdfRequest request)
    {
        if (string.IsNullOrWhiteSpace(request.CustomerName))
        {
            throw new ArgumentException("Customer name is required.", nameof(request));
        }
        if (string.IsNullOrWhiteSpace(request.OutputDirectory))
        {
            throw new ArgumentException("Output directory is required.", nameof(request));
        }
        // The body is required because the sections come from it; the greeting, closing and
        // disclaimer are not checked here.
        if (string.IsNullOrWhiteSpace(request.DraftBody))
        {
            throw new ArgumentException("Draft body is required (先に「ドラフトを生成」してください).", nameof(request));
        }

        Directory.CreateDirectory(request.OutputDirectory);

        var fontDirectory = Path.Combine(AppContext.BaseDirectory, "resources", "fonts");
        PdfFonts.EnsureRegistered(FontName, fontDirectory, BundledFontFiles);

        var profile = request.Profile ?? JyotishBranding.DefaultProfile;

        // Resolve receives null, so no theme choice from the request reaches this PDF.
        var ctx = new PdfReportContext(
            profile,
            request.IsTrial,
            FontName,
            ReportDesignThemes.Resolve(null),
            "体験版　SAMPLE",
            "【体験版・SAMPLE】 ");

        // Sections with blank content are dropped so that no label appears without text; the order
        // returned by SplitReadingTextOrdered is kept.
        var sections = PdfReportComponents.SplitReadingTextOrdered(request.DraftBody)
            .Where(s => !string.IsNullOrWhiteSpace(s.Content))
            .ToList();

        var document = Document.Create(container =>
        {
            // A single page definition; content longer than one page continues on the pages that
            // follow.
            container.Page(page =>
            {
                PdfReportComponents.ConfigurePage(page, ctx);

                page.Content().Column(column =>
                {
                    // TargetChars is only printed as the goal; nothing here checks the body
                    // against it.
                    PdfReportComponents.AddHeading(
                        column,
                        ctx,
                        "メール鑑定",
                        $"{request.CustomerName} 様　テーマ：{request.CategoryLabel}　（目標 {request.TargetChars}字）");

                    column.Item().PaddingTop(10).Text(request.Greeting)
                        .FontSize(9.8f).LineHeight(1.5f);

                    foreach (var (label, content) in sections)
                    {
                        column.Item().PaddingTop(9).Text($"【{label}】")
                            .FontSize(10.5f).Bold().FontColor(ctx.Palette.Enji);
                        column.Item().PaddingTop(2).Text(content)
                            .FontSize(9.8f).LineHeight(1.52f).FontColor(ctx.Palette.Ink);
                    }

                    column.Item().PaddingTop(10).Text(request.Closing)
                        .FontSize(9.8f).LineHeight(1.5f);

                    column.Item().PaddingTop(8).Text(request.Disclaimer)
                        .FontSize(8.2f).LineHeight(1.45f).FontColor(ctx.Palette.SubInk);
                });

                PdfReportComponents.AddFooter(page, ctx);
            });
        });

        // CategoryLabel becomes part of the file name, which goes through MakeSafeFileName before
        // it is joined with the directory.
        var safeFileName = PdfReportComponents.MakeSafeFileName(
            $"{request.CustomerName}_{DateTime.Now:yyyyMMdd_HHmmss}_メール鑑定_{request.CategoryLabel}.pdf");
        var outputPath = Path.Combine(request.OutputDirectory, safeFileName);

        document.GeneratePdf(outputPath);

        var pageCount = PdfPageCounter.Count(outputPath);
        var bytes = new FileInfo(outputPath).Length;

        // DraftBody.Length counts UTF-16 code units of the whole body, including any blank
        // sections dropped from the layout.
        return new MailReadingPdfResult(
            outputPath,
            bytes,
            pageCount,
            request.DraftBody.Length,
            DateTimeOffset.Now,
            $"メール鑑定PDF（{request.CategoryLabel}・{pageCount}頁）を作成しました。");
    }
}
