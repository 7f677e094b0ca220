/*
 * Builds a one-year panchanga calendar PDF and reports where it was written. Export checks and
 * creates the output directory and registers the bundled fonts. It then builds one
 * PdfReportContext from the profile, the trial flag and the resolved theme, and every page builder
 * shares that context. Pages are added in call order: the cover, twelve month tables, then the
 * closing page. Only the month pages call the engine, once per day, and the finished file is read
 * back for its page count and size.
 */
using FortuneKit.Pdf;
using JyotishPro.Application.Operations;
using JyotishPro.Core.Services;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace JyotishPro.Pdf;

/// <summary>
/// 指定した1年の日別パンチャンガ（ティティ・ナクシャトラ・ヨーガ・カラナ・ヴァーラ）を
/// 12ヶ月×各日の一覧表にしたPDFカレンダーを生成するエクスポーター。
/// JyotishMincho埋め込みフォントを使用する。
/// </summary>
public sealed class PanchangaCalendarPdfExporter : IPanchangaCalendarPdfExporter
{
    /// <summary>
    /// Only AddMonthPage reads the engine, which is why it is the one page builder that is not
    /// static.
    /// </summary>
    private readonly IJyotishEngine _engine;
    private const string FontName = "JyotishMincho";
    private const bool IsPremiumBuild = true;

    /// <summary>
    /// These files are looked up under resources/fonts beside the application base directory and
    /// registered under FontName.
    /// </summary>
    private static readonly string[] BundledFontFiles =
    {
        "ShipporiMincho-Medium.ttf",
        "ShipporiMincho-SemiBold.ttf",
        "ShipporiMincho-Bold.ttf",
    };

    public PanchangaCalendarPdfExporter(IJyotishEngine engine)
    {
        _engine = engine;
    }

    public PanchangaCalendarPdfResult Export(PanchangaCalendarPdfRequest request)
    {
        // A null, empty or whitespace directory is rejected before any file system work happens.
        if (string.IsNullOrWhiteSpace(request.OutputDirectory))
            throw new ArgumentException("Output directory is required.", nameof(request));

        // CreateDirectory does nothing when the directory already exists, so repeated exports into
        // the same folder work.
        Directory.CreateDirectory(request.OutputDirectory);
        // Registration comes before the document is composed because the context handed to every
        // page carries FontName.
        PdfFonts.EnsureRegistered(FontName, Path.Combine(AppContext.BaseDirectory, "resources", "fonts"), BundledFontFiles);

        // A null profile falls back to the default branding profile, whose Disclaimer the closing
        // page prints.
        var profile = request.Profile ?? JyotishBranding.DefaultProfile;
        // The theme id goes through the premium themes first and then the standard ones.
        var ctx = new PdfReportContext(profile, request.IsTrial, FontName,
            JyotishPremiumDesignThemes.Resolve(request.DesignThemeId), "体験版　SAMPLE", "【体験版・SAMPLE】 ");

        // Page order follows call order. Cover, twelve months and closing give at least 14 pages,
        // but a month table that overflows adds more, so the real count is read back from the
        // file.
        var document = Document.Create(container =>
        {
            AddCoverPage(container, ctx, request.Year);
            for (var month = 1; month <= 12; month++)
                AddMonthPage(container, ctx, request.Year, month);
            AddClosingPage(container, ctx);
        });

        // The name carries the year and a local timestamp to the second, so exports of the same
        // year made at different seconds get different names.
        var fileName = PdfReportComponents.MakeSafeFileName($"パンチャンガ暦_{request.Year}年_{DateTime.Now:yyyyMMdd_HHmmss}.pdf");
        var path = Path.Combine(request.OutputDirectory, fileName);
        document.GeneratePdf(path);

        // The count comes from the written file, not from the number of pages added.
        var pageCount = PdfPageCounter.Count(path);
        var length = new FileInfo(path).Length;
        return new PanchangaCalendarPdfResult(path, length, pageCount, DateTimeOffset.Now, $"パンチャンガ暦（{request.Year}年）を作成しました。");
    }

    private static void AddCoverPage(IDocumentContainer container, PdfReportContext ctx, int year)
    {
        var palette = ctx.Palette;

        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, "パンチャンガ暦", $"{year}年　日別のティティ・ナクシャトラ・ヨーガ・カラナ・ヴァーラの一覧");
                column.Item().PaddingTop(24).AlignCenter().Text(year.ToString()).FontSize(56).Bold().FontColor(palette.Navy);
                column.Item().PaddingTop(4).AlignCenter().Text("年").FontSize(14).FontColor(palette.SubInk);
                column.Item().PaddingTop(26).Background(palette.Washi).Border(1).BorderColor(palette.Line).Padding(14)
                    .Text("パンチャンガ（暦の5要素）は、ラーヒリ・アヤナームシャによる太陽・月のサイデリアル黄経から算出したティティ（月相）・ナクシャトラ（月の宿）・ヨーガ（太陽と月の和による暦の合成）・カラナ（ティティの半分の単位）・ヴァーラ（曜日）の5要素です。出生データによらない、その日そのものの暦情報です。ムフールタ（吉日選定の専門体系）は本資料の対象外です。")
                    .FontSize(10.0f).LineHeight(1.65f);
                column.Item().PaddingTop(16).AlignCenter().Text($"作成日　{DateTime.Now:yyyy年M月d日}").FontSize(10).FontColor(palette.SubInk);
            });
            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// There is one row for each day from 1 to DaysInMonth. February gets 29 rows in a leap year
    /// and 28 otherwise.
    /// </summary>
    private void AddMonthPage(IDocumentContainer container, PdfReportContext ctx, int year, int month)
    {
        var palette = ctx.Palette;
        var lastDay = DateTime.DaysInMonth(year, month);

        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, $"{year}年{month}月", "日別パンチャンガ一覧");
                // The six column definitions must match the six header titles and the six cells
                // added per row. QuestPDF fills cells row by row, so a missing cell would shift
                // every later value into the wrong column.
                column.Item().PaddingTop(8).DefaultTextStyle(x => x.LineHeight(1.15f)).Table(table =>
                {
                    table.ColumnsDefinition(c =>
                    {
                        // The two fixed columns hold the day number and the weekday. The other
                        // four share the remaining width in the ratio 1.3:1.5:1.1:1.0, so the
                        // nakshatra column gets 1.5/4.9, about 31% of that width.
                        c.ConstantColumn(24);
                        c.ConstantColumn(26);
                        c.RelativeColumn(1.3f);
                        c.RelativeColumn(1.5f);
                        c.RelativeColumn(1.1f);
                        c.RelativeColumn(1.0f);
                    });

                    // QuestPDF repeats header cells on each page when the table spans more than
                    // one page.
                    table.Header(header =>
                    {
                        foreach (var title in new[] { "日", "曜", "ティティ", "ナクシャトラ", "ヨーガ", "カラナ" })
                        {
                            header.Cell().Background(palette.Navy).Padding(3.2f)
                                .Text(title).FontSize(8.4f).SemiBold().FontColor(QuestPDF.Helpers.Colors.White);
                        }
                    });

                    for (var day = 1; day <= lastDay; day++)
                    {
                        // Every day is computed at 12:00 UTC, so each row shows the state at UTC
                        // noon. A tithi or nakshatra that changes during the day appears only as
                        // it stands at that moment.
                        var moment = new DateTimeOffset(year, month, day, 12, 0, 0, TimeSpan.Zero);
                        var panchanga = _engine.ComputePanchanga(moment);
                        // Even days take the theme's Washi colour and odd days are white, which
                        // gives alternating row stripes.
                        var bg = day % 2 == 0 ? palette.Washi : "#FFFFFF";

                        table.Cell().Background(bg).BorderBottom(0.6f).BorderColor(palette.Line).Padding(2.6f).Text(day.ToString()).FontSize(8.4f);
                        // The weekday comes from the engine's Vara value, not from the calendar
                        // date.
                        table.Cell().Background(bg).BorderBottom(0.6f).BorderColor(palette.Line).Padding(2.6f).Text(VaraKanji(panchanga.Vara)).FontSize(8.4f);
                        table.Cell().Background(bg).BorderBottom(0.6f).BorderColor(palette.Line).Padding(2.6f).Text($"{panchanga.TithiIndex}.{panchanga.TithiName}").FontSize(7.8f);
                        // The number in parentheses is the pada, which matches the footnote
                        // printed under the table.
                        table.Cell().Background(bg).BorderBottom(0.6f).BorderColor(palette.Line).Padding(2.6f)
                            .Text($"{panchanga.Nakshatra.JapaneseKana}({panchanga.Nakshatra.Pada})").FontSize(7.8f);
                        table.Cell().Background(bg).BorderBottom(0.6f).BorderColor(palette.Line).Padding(2.6f).Text(panchanga.PanchangaYogaName).FontSize(7.6f);
                        table.Cell().Background(bg).BorderBottom(0.6f).BorderColor(palette.Line).Padding(2.6f).Text(panchanga.KaranaName).FontSize(7.6f);
                    }
                });
                column.Item().PaddingTop(8).Text("※ アヤナームシャはラーヒリ方式固定で算出しています。ナクシャトラの（　）内は当日のパダ番号です。")
                    .FontSize(8.4f).FontColor(palette.SubInk);
            });
            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    private static void AddClosingPage(IDocumentContainer container, PdfReportContext ctx)
    {
        var palette = ctx.Palette;

        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, "ご利用にあたって", null);
                column.Item().PaddingTop(12).Text("本資料は、その日そのものの暦情報（パンチャンガ）を一覧化したものです。特定の行為の吉凶を断定するものではありません。目的別に日を選ぶ際の参考資料としては、別紙の「目的別択日レポート」もあわせてご利用いただけます。")
                    .FontSize(10.5f).LineHeight(1.65f);
                column.Item().PaddingTop(18).Text("免責事項").FontSize(11).SemiBold().FontColor(palette.Enji);
                // The profile's disclaimer is printed first, and a fixed no-reproduction line is
                // added after it on a new line.
                column.Item().PaddingTop(4).Text(ctx.Profile.Disclaimer + "\n・本書の内容を許可なく複製・転載することはご遠慮ください。")
                    .FontSize(9.5f).LineHeight(1.6f);
            });
            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// Maps each weekday to its single kanji. Values outside the seven defined days give "-".
    /// </summary>
    internal static string VaraKanji(DayOfWeek day) => day switch
    {
        DayOfWeek.Sunday => "日",
        DayOfWeek.Monday => "月",
        DayOfWeek.Tuesday => "火",
        DayOfWeek.Wednesday => "水",
        DayOfWeek.Thursday => "木",
        DayOfWeek.Friday => "金",
        DayOfWeek.Saturday => "土",
        _ => "-",
    };
}
