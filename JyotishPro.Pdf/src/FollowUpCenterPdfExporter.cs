/*
 * Writes the follow-up center's bulk letter PDF: a summary page (window, customer counts, one row
 * per letter, the customers whose chart could not be computed), then one letter per customer
 * (greeting, current dasha, the coming turning points, closing), then the disclaimer.
 */
using FortuneKit.Pdf;
using JyotishPro.Application.Operations;
using QuestPDF.Fluent;
using QuestPDF.Helpers;

namespace JyotishPro.Pdf;

/// <summary>フォローセンター（転機の近い顧客へのお便り）の一括 PDF 出力。</summary>
public sealed class FollowUpCenterPdfExporter : IFollowUpCenterPdfExporter
{
    /// <summary>
    /// Family name that the bundled font files are registered under and then handed to
    /// PdfReportContext; LecturerKitPdfExporter uses the same name and the same three files.
    /// </summary>
    private const string FontName = "JyotishMincho";

    /// <summary>
    /// Looked up by file name in resources/fonts under the application's base directory, the folder
    /// that Export passes to PdfFonts.EnsureRegistered.
    /// </summary>
    private static readonly string[] BundledFontFiles =
        ["ShipporiMincho-Medium.ttf", "ShipporiMincho-SemiBold.ttf", "ShipporiMincho-Bold.ttf"];

    /// <summary>
    /// Checks the request, builds a QuestPDF document of one summary section, one section per
    /// letter and a closing disclaimer section, writes it to the output directory, then reads the
    /// page count back from the written file for the result.
    /// </summary>
    public FollowUpCenterPdfResult Export(FollowUpCenterPdfRequest request)
    {
        // A missing or whitespace-only directory throws before any folder is created or any font
        // is registered.
        if (string.IsNullOrWhiteSpace(request.OutputDirectory))
        {
            throw new ArgumentException("Output directory is required.", nameof(request));
        }

        Directory.CreateDirectory(request.OutputDirectory);
        // Runs on every export, before Document.Create, so the family named by FontName is
        // registered before any text is laid out.
        PdfFonts.EnsureRegistered(FontName, Path.Combine(AppContext.BaseDirectory, "resources", "fonts"), BundledFontFiles);
        // A null profile falls back to JyotishBranding.DefaultProfile, and the theme is resolved
        // from the request's DesignThemeId; the two sample strings go to the context along with
        // IsTrial.
        var ctx = new PdfReportContext(request.Profile ?? JyotishBranding.DefaultProfile, request.IsTrial, FontName,
            JyotishPremiumDesignThemes.Resolve(request.DesignThemeId), "体験版　SAMPLE", "【体験版・SAMPLE】 ");
        var p = ctx.Palette;
        // Total turning points over all letters; for example, letters with 2, 1 and 4 events give
        // 7. It feeds the summary row, the result record and the status message.
        var eventCount = request.Letters.Sum(l => l.Events.Count);
        // Japanese year-month-day dates without leading zeros joined by 〜, followed by the month
        // count; the same text is the summary page's subtitle and its first row.
        var window = $"{request.Today:yyyy年M月d日}〜{request.ToDate:yyyy年M月d日}（{request.Months}か月）";

        var document = Document.Create(container =>
        {
            // Summary section: a key/value table of counts and skipped customers, then a
            // three-column listing with one row per letter.
            PdfReportComponents.AddSectionPage(container, ctx, "フォローセンター　お便り集", window, column =>
            {
                column.Item().PaddingTop(14).Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        columns.ConstantColumn(150);
                        columns.RelativeColumn();
                    });
                    PdfReportComponents.AddKeyValueRow(table, ctx, "対象期間", window);
                    PdfReportComponents.AddKeyValueRow(table, ctx, "台帳の顧客数", $"{request.TotalCustomerCount}名");
                    PdfReportComponents.AddKeyValueRow(table, ctx, "お便りの対象", $"{request.Letters.Count}名（転機 {eventCount}件）");
                    PdfReportComponents.AddKeyValueRow(table, ctx, "命式を算出できなかった顧客",
                        request.SkippedCustomerNames.Count == 0 ? "なし" : string.Join("、", request.SkippedCustomerNames));
                });
                // QuestPDF repeats a table's Header on every page the table spans, so a long
                // listing keeps its navy column titles.
                column.Item().PaddingTop(16).Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        columns.RelativeColumn();
                        columns.ConstantColumn(90);
                        columns.RelativeColumn(2);
                    });
                    table.Header(header =>
                    {
                        foreach (var head in new[] { "お名前", "最初の転機", "内容" })
                        {
                            header.Cell().Background(p.Navy).Padding(5).Text(head).FontSize(9.5f).SemiBold().FontColor(Colors.White);
                        }
                    });
                    // With no letters, one cell spanning all three columns stands in for the rows,
                    // so the listing never shows only a header.
                    if (request.Letters.Count == 0)
                    {
                        table.Cell().ColumnSpan(3).Padding(6).Text("対象期間に転機を迎える顧客はいません。").FontSize(9.5f);
                    }

                    foreach (var letter in request.Letters)
                    {
                        // This is the earliest event by date. First throws on an empty list, so
                        // every letter must carry at least one event.
                        var first = letter.Events.OrderBy(e => e.Date).First();
                        table.Cell().BorderBottom(0.8f).BorderColor(p.Line).Padding(5).Text(letter.CustomerName + " 様").FontSize(9.5f).SemiBold();
                        table.Cell().BorderBottom(0.8f).BorderColor(p.Line).Padding(5).Text($"{first.Date:yyyy/MM/dd}").FontSize(9.5f);
                        table.Cell().BorderBottom(0.8f).BorderColor(p.Line).Padding(5).Text($"{first.Title}（全{letter.Events.Count}件）").FontSize(9.3f);
                    }
                });
            });

            // One section per letter in request order, each dated with request.Today rather than
            // with the event dates.
            foreach (var letter in request.Letters)
            {
                PdfReportComponents.AddSectionPage(container, ctx, $"{letter.CustomerName} 様へのお便り", $"{request.Today:yyyy年M月d日}", column =>
                {
                    column.Item().PaddingTop(14).Text(letter.Greeting).FontSize(10.2f).LineHeight(1.6f);
                    column.Item().PaddingTop(12).Text("いまの時期").FontSize(11).SemiBold().FontColor(p.Enji);
                    column.Item().PaddingTop(4).Background(p.Washi).Border(1).BorderColor(p.Line).Padding(10)
                        .Text(letter.CurrentDashaLine).FontSize(10).LineHeight(1.55f);
                    column.Item().PaddingTop(12).Text("これからの変わり目").FontSize(11).SemiBold().FontColor(p.Enji);
                    // Sorted by date again here, so the letter's first entry is the same event
                    // that the summary row shows.
                    foreach (var ev in letter.Events.OrderBy(e => e.Date))
                    {
                        column.Item().PaddingTop(6).Text($"{ev.Date:yyyy年M月d日}　{ev.Title}").FontSize(10.2f).SemiBold().FontColor(p.Navy);
                        column.Item().PaddingTop(2).Text(ev.Detail).FontSize(9.8f).LineHeight(1.55f);
                    }

                    column.Item().PaddingTop(14).Text(letter.Closing).FontSize(10.2f).LineHeight(1.6f);
                });
            }

            // Disclaimer section with a null subtitle; the text comes from the request, not from
            // the profile.
            PdfReportComponents.AddSectionPage(container, ctx, "ご利用にあたって", null, column =>
            {
                column.Item().PaddingTop(12).Text(request.Disclaimer).FontSize(9.5f).LineHeight(1.6f);
            });
        });

        // The name joins Today with the current local time down to the second, so exports made in
        // different seconds get different files; the whole name is passed through
        // MakeSafeFileName.
        var path = Path.Combine(request.OutputDirectory, PdfReportComponents.MakeSafeFileName(
            $"フォローセンター_{request.Today:yyyyMMdd}_{DateTime.Now:yyyyMMdd_HHmmss}.pdf"));
        document.GeneratePdf(path);
        // Counted from the finished file, so the figure in the result and the message matches what
        // was written.
        var pageCount = PdfPageCounter.Count(path);
        return new FollowUpCenterPdfResult(path, new FileInfo(path).Length, pageCount, request.Letters.Count, eventCount, DateTimeOffset.Now,
            $"フォローセンターのお便りPDF（{request.Letters.Count}名・転機 {eventCount}件・{pageCount}頁）を作成しました。");
    }
}
