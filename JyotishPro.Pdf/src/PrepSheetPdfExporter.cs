/*
 * Builds the consultant's daily preparation PDF and writes it to disk. Export checks the output
 * folder, registers the bundled fonts and builds one PdfReportContext that every page helper reads
 * for palette, font and trial markers. It then adds either a single notice page or one page per
 * booking in time order. Each booking page shows booking details and, when a chart exists, a chart
 * summary, the last reading and recent changes. Every page ends in a handwritten-notes box. The
 * written file is then read back for its page count and size, which go into the returned result.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using FortuneKit.Pdf;
using JyotishPro.Application.Operations;

namespace JyotishPro.Pdf;

/// <summary>
/// 鑑定師の「今日の準備シート」（PDF）を、1頁/予約 の通常ページで作成する。
/// 体験版では全ヘッダー・見出しへ【体験版・SAMPLE】 を入れる。
/// </summary>
public sealed class PrepSheetPdfExporter : IPrepSheetPdfExporter
{
    private const string FontName = "JyotishMincho";
    private static readonly string[] BundledFontFiles =
    [
        "ShipporiMincho-Medium.ttf",
        "ShipporiMincho-SemiBold.ttf",
        "ShipporiMincho-Bold.ttf",
    ];
    private const bool IsPremiumBuild = true;

    public PrepSheetPdfResult Export(PrepSheetPdfRequest request)
    {
        // Only whitespace or an empty folder is rejected here; the folder is created below, so a
        // path that does not exist yet is fine.
        if (string.IsNullOrWhiteSpace(request.OutputDirectory))
        {
            throw new ArgumentException("Output directory is required.", nameof(request));
        }

        Directory.CreateDirectory(request.OutputDirectory);
        // Called before any page is composed, with the font folder under the application base
        // directory and the three bundled files, so that FontName can be used by the context built
        // next.
        PdfFonts.EnsureRegistered(FontName, Path.Combine(AppContext.BaseDirectory, "resources", "fonts"), BundledFontFiles);
        // A missing profile falls back to the default branding profile. The two marker strings
        // travel with the trial flag so shared header and footer helpers can apply them.
        var ctx = new PdfReportContext(
            request.Profile ?? JyotishBranding.DefaultProfile,
            request.IsTrial,
            FontName,
            JyotishPremiumDesignThemes.Resolve(request.DesignThemeId),
            sampleWatermarkText: "体験版　SAMPLE",
            trialPrefix: "【体験版・SAMPLE】 ");

        var document = Document.Create(container =>
        {
            // With no bookings the document gets exactly one notice page. The return leaves only
            // this lambda, and the file is still written below.
            if (request.Appointments.Count == 0)
            {
                AddEmptyDayPage(container, ctx, request.TargetDate);
                return;
            }

            // OrderBy is a stable sort, so bookings with the same ScheduledAt keep their input
            // order, each on its own page.
            foreach (var appointment in request.Appointments.OrderBy(a => a.ScheduledAt))
            {
                AddAppointmentPage(container, ctx, request.TargetDate, appointment);
            }
        });

        // The name joins the target date (yyyyMMdd) with the current clock time (HHmmss). For
        // example, an export at 14:07:09 gives "…_140709_…", so exports made in different seconds
        // get different names.
        var fileName = PdfReportComponents.MakeSafeFileName(
            $"{request.TargetDate:yyyyMMdd}_{DateTime.Now:HHmmss}_鑑定準備シート.pdf");
        var path = Path.Combine(request.OutputDirectory, fileName);
        document.GeneratePdf(path);
        // The page count is read from the written file rather than from Appointments.Count. It is
        // 1 on an empty day even though the message reports 0 bookings.
        var pageCount = PdfPageCounter.Count(path);
        var byteLength = new FileInfo(path).Length;
        // The timestamp is taken after writing finishes, not when Export started.
        return new PrepSheetPdfResult(
            path,
            byteLength,
            pageCount,
            DateTimeOffset.Now,
            $"{request.TargetDate:yyyy年M月d日}の鑑定準備シートを作成しました（予約 {request.Appointments.Count} 件・{pageCount}頁）。");
    }

    // -- ひとり1頁 -------------------------------------------------------

    private static void AddEmptyDayPage(IDocumentContainer container, PdfReportContext ctx, DateOnly targetDate)
    {
        var palette = ctx.Palette;
        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                // "ddd" takes the weekday abbreviation from the current culture.
                PdfReportComponents.AddHeading(column, ctx, "鑑定準備シート", $"{targetDate:yyyy年M月d日（ddd）}");
                column.Item().PaddingTop(20).Background(palette.Washi)
                    .Border(1).BorderColor(palette.Line)
                    .Padding(14)
                    .Text("本日の鑑定予定はありません。")
                    .FontSize(11)
                    .LineHeight(1.6f);
            });
            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    private static void AddAppointmentPage(
        IDocumentContainer container,
        PdfReportContext ctx,
        DateOnly targetDate,
        PrepSheetAppointmentInput appointment)
    {
        var palette = ctx.Palette;
        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                // The start time comes from ScheduledAt.LocalDateTime, so it is shown in the
                // machine's local time zone, not the offset stored with the booking.
                PdfReportComponents.AddHeading(column, ctx, "鑑定準備シート",
                    $"{targetDate:yyyy年M月d日（ddd）}　{appointment.ScheduledAt.LocalDateTime:HH:mm}〜");

                // A 90-point key column plus one column taking the rest of the width.
                // AddCompactRow relies on this layout of exactly two columns.
                column.Item().PaddingTop(8).Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        columns.ConstantColumn(90);
                        columns.RelativeColumn();
                    });
                    AddCompactRow(table, ctx, "お名前", $"{appointment.CustomerName} 様");
                    AddCompactRow(table, ctx, "時刻", $"{appointment.ScheduledAt.LocalDateTime:HH:mm}");
                    // Theme and Memo show a dash when null, empty or whitespace. The chart rows
                    // below test only for null.
                    AddCompactRow(table, ctx, "メニュー", string.IsNullOrWhiteSpace(appointment.Theme) ? "—" : appointment.Theme);
                    AddCompactRow(table, ctx, "予約メモ", string.IsNullOrWhiteSpace(appointment.Memo) ? "—" : appointment.Memo);
                });

                // Without a reading, the chart summary, last-reading and change sections are all
                // skipped. The notes box is still added at the end.
                if (appointment.Reading is null)
                {
                    // 命式未登録の方: 予約情報と「命式がありません」だけのページを返す
                    column.Item().PaddingTop(12).Background(palette.Washi)
                        .Border(1).BorderColor(palette.Line)
                        .Padding(10)
                        .Text(appointment.Note
                              ?? "この方は命式が未登録（顧客DBに氏名が一致する登録がありません）のため、予約情報のみを表示しています。")
                        .FontSize(9.8f)
                        .LineHeight(1.5f)
                        .FontColor(palette.SubInk);
                }
                else
                {
                    // 命式サマリー
                    column.Item().PaddingTop(10).Element(e => SectionTitle(e, ctx, "命式サマリー"));
                    column.Item().PaddingTop(4).Table(table =>
                    {
                        table.ColumnsDefinition(columns =>
                        {
                            columns.ConstantColumn(90);
                            columns.RelativeColumn();
                        });
                        // A null line shows a dash, but an empty string is printed as it is.
                        AddCompactRow(table, ctx, "ラグナ", appointment.LagnaOneLine ?? "—");
                        AddCompactRow(table, ctx, "月", appointment.MoonOneLine ?? "—");
                        AddCompactRow(table, ctx, "現行ダシャー", appointment.CurrentDashaSummary ?? "—");
                        AddCompactRow(table, ctx, "サデサティ", appointment.SadeSatiLabel ?? "—");
                    });

                    // 前回鑑定の要点
                    column.Item().PaddingTop(10).Element(e => SectionTitle(e, ctx, "前回鑑定の要点"));
                    column.Item().PaddingTop(4).Background(palette.Washi).Border(1).BorderColor(palette.Line)
                        .Padding(8)
                        .Column(inner =>
                        {
                            // A null summary is worded as a possible first visit. The cockpit note
                            // below is added only when present, so this box always has at least
                            // one line.
                            inner.Item().Text(appointment.LastSessionLabel is null
                                    ? "前回の鑑定履歴は見つかりませんでした（初回の可能性があります）。"
                                    : "前回鑑定：" + appointment.LastSessionLabel)
                                .FontSize(9.4f)
                                .FontColor(palette.Ink);
                            if (appointment.LastMemoLabel is not null)
                            {
                                inner.Item().PaddingTop(3).Text("直近の鑑定メモ：" + appointment.LastMemoLabel)
                                    .FontSize(9)
                                    .FontColor(palette.SubInk)
                                    .LineHeight(1.4f);
                            }
                        });

                    // 前回からの変わり目（上位3件）
                    column.Item().PaddingTop(10).Element(e => SectionTitle(e, ctx, "前回からの変わり目（上位3件）"));
                    // An empty list gives a single sentence instead of a table with no rows.
                    if (appointment.RecentChangeEvents.Count == 0)
                    {
                        column.Item().PaddingTop(4).Text("この期間に運気の大きな変わり目はありませんでした。")
                            .FontSize(9.4f)
                            .FontColor(palette.SubInk);
                    }
                    else
                    {
                        column.Item().PaddingTop(4).Table(table =>
                        {
                            table.ColumnsDefinition(columns =>
                            {
                                columns.ConstantColumn(70);
                                columns.ConstantColumn(84);
                                columns.RelativeColumn();
                            });
                            // Each change adds three cells, which fill exactly one row of the
                            // three-column table, so the order date, category, title must stay.
                            // Every entry in the list is printed in the order given.
                            foreach (var change in appointment.RecentChangeEvents)
                            {
                                // The "/" in "yyyy/M/d" is the culture's date separator
                                // placeholder, so the printed separator follows the current
                                // culture.
                                table.Cell().BorderBottom(0.5f).BorderColor(palette.Line).Padding(2.5f)
                                    .Text(change.Date.ToLocalTime().ToString("yyyy/M/d"))
                                    .FontSize(8.4f);
                                table.Cell().BorderBottom(0.5f).BorderColor(palette.Line).Padding(2.5f)
                                    .Text(change.Category)
                                    .FontSize(8.4f)
                                    .SemiBold()
                                    .FontColor(palette.Navy);
                                table.Cell().BorderBottom(0.5f).BorderColor(palette.Line).Padding(2.5f)
                                    .Text(change.Title)
                                    .FontSize(8.4f);
                            }
                        });
                    }
                }

                // 当日の話題メモ欄（手書きスペース）
                column.Item().PaddingTop(10).Element(e => SectionTitle(e, ctx, "当日の話題メモ"));
                // The fixed 90-point height keeps the writing space the same size on every page,
                // whatever text it holds.
                column.Item().PaddingTop(4).Border(1).BorderColor(palette.Line)
                    .Height(90)
                    .Padding(8)
                    .Text("")
                    .FontSize(10);
            });
            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// Adds one key/value row as two cells, a shaded bold key and a plain value. It must be used on
    /// a table with exactly two columns, otherwise the cells wrap into the wrong positions.
    /// </summary>
    private static void AddCompactRow(TableDescriptor table, PdfReportContext ctx, string key, string value)
    {
        table.Cell().Background(ctx.Palette.Washi).BorderBottom(1).BorderColor(ctx.Palette.Line).Padding(4)
            .Text(key)
            .FontSize(9.4f).SemiBold();
        table.Cell().BorderBottom(1).BorderColor(ctx.Palette.Line).Padding(4)
            .Text(value)
            .FontSize(9.4f);
    }

    /// <summary>
    /// Draws a 4-point colored bar, an 8-point gap and the bold title in one row, then a 0.6-point
    /// rule under it. Callers wrap it with Element so each section gets the same heading style.
    /// </summary>
    private static void SectionTitle(IContainer container, PdfReportContext ctx, string title)
    {
        var palette = ctx.Palette;
        container.Column(col =>
        {
            col.Item().Row(row =>
            {
                row.ConstantItem(4).Background(palette.Enji);
                row.ConstantItem(8);
                row.RelativeItem().Text(title).FontSize(11).Bold().FontColor(palette.Enji);
            });
            col.Item().PaddingTop(3).LineHorizontal(0.6f).LineColor(palette.Line);
        });
    }
}
