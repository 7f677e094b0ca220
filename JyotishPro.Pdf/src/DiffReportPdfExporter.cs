/*
 * Builds the repeater difference report as a PDF and writes it to disk. Export checks the request,
 * registers the bundled mincho font, and builds one PdfReportContext that every page helper reads
 * for palette, font and trial settings. QuestPDF then composes the pages in a fixed order: a cover
 * summary, the timeline of events since the last reading, the timeline for the next six months,
 * and the closing notes. After the file is written, its page count and byte size are read back
 * from disk and returned with a summary message that counts both event lists.
 */
using System.Globalization;
using FortuneKit.Pdf;
using JyotishPro.Application.Operations;
using JyotishPro.Core;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace JyotishPro.Pdf;

/// <summary>
/// Japanese repeater "differences since last reading" PDF (since-last / next-6-months /
/// closing). Lists date-based life-change events (dasha / sade-sati / gochara only).
/// </summary>
public sealed class DiffReportPdfExporter : IDiffReportPdfExporter
{
    /// <summary>
    /// Name under which the bundled font files are registered; the same value is passed into the
    /// report context so the pages render with it.
    /// </summary>
    private const string FontName = "JyotishMincho";
    private const bool IsPremiumBuild = true;

    /// <summary>
    /// Font files looked up in resources/fonts under the application base directory and registered
    /// under FontName.
    /// </summary>
    private static readonly string[] BundledFontFiles =
    [
        "ShipporiMincho-Medium.ttf",
        "ShipporiMincho-SemiBold.ttf",
        "ShipporiMincho-Bold.ttf"
    ];

    /// <inheritdoc />
    public DiffReportPdfResult Export(DiffReportPdfRequest request)
    {
        // Both checks run before anything touches the file system; the customer name also feeds
        // the file name, the cover and the closing text.
        if (string.IsNullOrWhiteSpace(request.CustomerName))
        {
            throw new ArgumentException("Customer name is required.", nameof(request));
        }
        if (string.IsNullOrWhiteSpace(request.OutputDirectory))
        {
            throw new ArgumentException("Output directory is required.", nameof(request));
        }

        // Creates the directory and any missing parents; an existing directory is left as it is.
        Directory.CreateDirectory(request.OutputDirectory);

        var fontDirectory = Path.Combine(AppContext.BaseDirectory, "resources", "fonts");
        // Has to run before GeneratePdf so the font named in the context can be resolved when text
        // is laid out.
        PdfFonts.EnsureRegistered(FontName, fontDirectory, BundledFontFiles);

        // Falls back to the default branding when the request carries no profile; the closing page
        // reads its disclaimer from this profile.
        var profile = request.Profile ?? JyotishBranding.DefaultProfile;

        // The design theme comes from the request's DesignThemeId; the two Japanese strings are
        // trial labels handed to the shared components along with IsTrial.
        var ctx = new PdfReportContext(
            profile,
            request.IsTrial,
            FontName,
            JyotishPremiumDesignThemes.Resolve(request.DesignThemeId),
            "体験版　SAMPLE",
            "【体験版・SAMPLE】 ");

        // The order of these calls is the page order in the PDF; each helper adds its own page,
        // and a long event table continues onto further pages.
        var document = Document.Create(container =>
        {
            AddCoverPage(container, ctx, request);
            // The empty message depends on HasPriorReading: with a prior reading it says nothing
            // fell in the period; without one it explains that today is the baseline and points to
            // the next page.
            AddTimelinePage(
                container,
                ctx,
                "前回鑑定からの変わり目",
                BuildSinceLastSubtitle(request),
                request.SinceLastEvents,
                request.HasPriorReading
                    ? "この期間に該当する変わり目はありませんでした。"
                    : "前回の鑑定日を特定できなかったため、本日時点を基準にしています。次ページに今後6か月の変わり目予定を掲載しています。");
            // The window runs from ToDate to six months after it; AddMonths clamps to the last day
            // of a shorter month, so a ToDate on the 31st can end on the 28th, 29th or 30th.
            AddTimelinePage(
                container,
                ctx,
                "今後6か月の変わり目予定",
                $"{request.ToDate:yyyy年M月d日}〜{request.ToDate.AddMonths(6):yyyy年M月d日}",
                request.UpcomingEvents,
                "この期間に該当する変わり目の予定はありません。");
            AddClosingPage(container, ctx, request);
        });

        // The timestamp has second resolution, so two exports for the same customer within one
        // second produce the same name.
        var safeFileName = PdfReportComponents.MakeSafeFileName(
            $"{request.CustomerName}_{DateTime.Now:yyyyMMdd_HHmmss}_差分レポート.pdf");
        var outputPath = Path.Combine(request.OutputDirectory, safeFileName);

        document.GeneratePdf(outputPath);

        // Page count and size are read from the written file, so they describe the actual output
        // rather than an estimate.
        var pageCount = PdfPageCounter.Count(outputPath);
        var bytes = new FileInfo(outputPath).Length;

        // The message sums both lists: for example, 3 since-last events and 2 upcoming events are
        // reported as 5.
        return new DiffReportPdfResult(
            outputPath,
            bytes,
            pageCount,
            DateTimeOffset.Now,
            $"差分レポートを作成しました（変わり目 {request.SinceLastEvents.Count + request.UpcomingEvents.Count} 件）。");
    }

    /// <summary>
    /// Without a prior reading, FromDate is never printed; the subtitle states that today is the
    /// baseline instead of giving a date range.
    /// </summary>
    private static string BuildSinceLastSubtitle(DiffReportPdfRequest request)
    {
        return request.HasPriorReading
            ? $"{request.FromDate:yyyy年M月d日}〜{request.ToDate:yyyy年M月d日}"
            : "前回の鑑定日を特定できなかったため、本日を基準にしています";
    }

    private static void AddCoverPage(
        IDocumentContainer container,
        PdfReportContext ctx,
        DiffReportPdfRequest request)
    {
        var p = ctx.Palette;

        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);

            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(
                    column,
                    ctx,
                    "リピーター差分レポート",
                    "前回鑑定からの運気の変わり目と、今後の変わり目予定");

                // Key/value table with a fixed 150-point label column; the value column takes the
                // remaining width.
                column.Item().PaddingTop(20).Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        columns.ConstantColumn(150);
                        columns.RelativeColumn();
                    });

                    PdfReportComponents.AddKeyValueRow(table, ctx, "お名前", $"{request.CustomerName} 様");
                    // Follows the same rule as the subtitle: FromDate is printed only when a prior
                    // reading exists.
                    PdfReportComponents.AddKeyValueRow(
                        table,
                        ctx,
                        "基準日（前回鑑定日）",
                        request.HasPriorReading
                            ? $"{request.FromDate:yyyy年M月d日}"
                            : "特定できず（本日を基準）");
                    PdfReportComponents.AddKeyValueRow(table, ctx, "作成日", $"{request.ToDate:yyyy年M月d日}");
                    PdfReportComponents.AddKeyValueRow(
                        table,
                        ctx,
                        "前回からの変わり目",
                        $"{request.SinceLastEvents.Count} 件");
                    PdfReportComponents.AddKeyValueRow(
                        table,
                        ctx,
                        "今後6か月の変わり目予定",
                        $"{request.UpcomingEvents.Count} 件");
                });

                // The whole status block, both the label and the box, is skipped when the line is
                // null or blank.
                if (!string.IsNullOrWhiteSpace(request.CurrentStatusLine))
                {
                    column.Item().PaddingTop(16).Text("現在の状態")
                        .FontSize(11).SemiBold().FontColor(p.Navy);
                    column.Item()
                        .PaddingTop(4)
                        .Background(p.Washi)
                        .Border(1)
                        .BorderColor(p.Line)
                        .Padding(10)
                        .Text(request.CurrentStatusLine)
                        .FontSize(10)
                        .LineHeight(1.6f);
                }

                // Fixed note listing which kinds of change the report covers; it appears on every
                // cover, whatever the lists contain.
                column.Item()
                    .PaddingTop(20)
                    .Background(p.Washi)
                    .Border(1)
                    .BorderColor(p.Line)
                    .Padding(12)
                    .Text("本レポートは、マハーダシャー・アンタルダシャー・プラティアンタルダシャーの切替わり、サデサティのフェーズ変化、主要ゴーチャラ（木星・土星・ラーフ・ケートゥ）の出入りの時期だけをまとめたものです。吉凶を断定するものではなく、次回の鑑定でお話しする話題の目印としてご活用ください。")
                    .FontSize(9.8f)
                    .LineHeight(1.6f);
            });

            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// Lays out one titled page with the events as a striped table, or a single boxed emptyMessage
    /// when the list is empty; both the since-last list and the upcoming list use it.
    /// </summary>
    private static void AddTimelinePage(
        IDocumentContainer container,
        PdfReportContext ctx,
        string title,
        string subtitle,
        IReadOnlyList<JyotishChangeEvent> events,
        string emptyMessage)
    {
        var p = ctx.Palette;
        // A fixed ja-JP culture makes the (ddd) part of the date print the Japanese weekday,
        // whatever the machine's culture is.
        var jaJp = CultureInfo.GetCultureInfo("ja-JP");

        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);

            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, title, subtitle);

                if (events.Count == 0)
                {
                    column.Item()
                        .PaddingTop(14)
                        .Background(p.Washi)
                        .Border(1)
                        .BorderColor(p.Line)
                        .Padding(12)
                        .Text(emptyMessage)
                        .FontSize(10)
                        .LineHeight(1.6f);
                    // Returns only from the column lambda, so the empty case has no table and no
                    // footnote, but the footer below is still added.
                    return;
                }

                // Date and category get fixed widths of 80 and 90 points; the remaining width is
                // split 1.5 : 1.3 between title and detail.
                column.Item().PaddingTop(10).DefaultTextStyle(x => x.LineHeight(1.35f)).Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        columns.ConstantColumn(80);
                        columns.ConstantColumn(90);
                        columns.RelativeColumn(1.5f);
                        columns.RelativeColumn(1.3f);
                    });

                    // QuestPDF repeats a table header on every page the table spans, so long lists
                    // keep their column labels.
                    table.Header(header =>
                    {
                        foreach (var label in new[] { "日付", "区分", "内容", "補足" })
                        {
                            header.Cell()
                                .Background(p.Navy)
                                .Padding(4)
                                .Text(label)
                                .FontSize(8.8f)
                                .SemiBold()
                                .FontColor(Colors.White);
                        }
                    });

                    // Cells fill the table row by row, so the four Cell calls for each event must
                    // stay in the same order as the header labels.
                    for (var i = 0; i < events.Count; i++)
                    {
                        var evt = events[i];
                        // Odd rows get the washi tint and even rows are white, so the first row
                        // under the header is white.
                        var background = i % 2 == 1 ? p.Washi : "#FFFFFF";

                        // The date is converted to the machine's local time zone before
                        // formatting, so the printed day follows that zone.
                        table.Cell()
                            .Background(background)
                            .BorderBottom(0.6f)
                            .BorderColor(p.Line)
                            .Padding(3.5f)
                            .Text(evt.Date.ToLocalTime().ToString("yyyy/M/d(ddd)", jaJp))
                            .FontSize(8.6f);

                        table.Cell()
                            .Background(background)
                            .BorderBottom(0.6f)
                            .BorderColor(p.Line)
                            .Padding(3.5f)
                            .Text(evt.Category)
                            .FontSize(8.6f)
                            .SemiBold()
                            .FontColor(p.Navy);

                        table.Cell()
                            .Background(background)
                            .BorderBottom(0.6f)
                            .BorderColor(p.Line)
                            .Padding(3.5f)
                            .Text(evt.Title)
                            .FontSize(8.4f);

                        table.Cell()
                            .Background(background)
                            .BorderBottom(0.6f)
                            .BorderColor(p.Line)
                            .Padding(3.5f)
                            .Text(evt.Detail)
                            .FontSize(8.0f)
                            .FontColor(p.SubInk);
                    }
                });

                // Sits after the table, so it appears only when there are events; it warns that
                // sade-sati and gochara dates come from monthly sampling.
                column.Item().PaddingTop(8)
                    .Text("※ ダシャーの切替日は正確な境界日、サデサティ・ゴーチャラの日付は月単位のサンプリング基準（実際の切替日と数日〜数週間ずれることがあります）。")
                    .FontSize(8.4f)
                    .FontColor(p.SubInk);
            });

            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// Final page: a usage note that names the customer, then the profile's disclaimer followed by
    /// a fixed no-reproduction line.
    /// </summary>
    private static void AddClosingPage(
        IDocumentContainer container,
        PdfReportContext ctx,
        DiffReportPdfRequest request)
    {
        var p = ctx.Palette;

        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);

            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, "ご利用にあたって", null);

                column.Item()
                    .PaddingTop(12)
                    .Text(
                        $"本レポートは、{request.CustomerName} 様の既存の命式計算結果（ダシャー・サデサティ・ゴーチャラ）の変わり目の時期を、判定を変えずに機械的に並べたものです。将来を保証するものではありません。次回の鑑定・ご相談の参考としてご活用ください。")
                    .FontSize(10.5f)
                    .LineHeight(1.65f);

                column.Item().PaddingTop(18).Text("免責事項")
                    .FontSize(11).SemiBold().FontColor(p.Enji);
                // The newline joins the profile disclaimer and the fixed line into one text block
                // that renders on two lines.
                column.Item().PaddingTop(4)
                    .Text(
                        $"{ctx.Profile.Disclaimer}\n" +
                        "・本書の内容を許可なく複製・転載することはご遠慮ください。")
                    .FontSize(9.5f)
                    .LineHeight(1.6f);
            });

            PdfReportComponents.AddFooter(page, ctx);
        });
    }
}
