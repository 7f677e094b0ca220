/*
 * Builds a multi-page yearly PDF for one customer from an already computed reading and writes it
 * to disk. Export validates the request, registers the bundled fonts, builds one shared report
 * context, then adds pages in a fixed order: cover, usage notes, year overview, twelve month pages
 * and a closing page. Every dated value is sampled at noon UTC on the first of a month, so dasha
 * periods, sade sati and transits reflect that one instant, not the whole month. The engine
 * supplies sade sati and transit results, while dasha periods come from the reading's precomputed
 * timeline. After generation the file is reopened to count pages and measure its size for the
 * result.
 */
using FortuneKit.Pdf;
using JyotishPro.Application.Operations;
using JyotishPro.Core.Dasha;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Services;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace JyotishPro.Pdf;

/// <summary>
/// 年間開運手帳（月ごとのゴーチャラ＋ダシャー切替） PDF を生成する。
/// 各月1日正午（UTC）を基準日としてダシャーとゴーチャラを算出する。
/// </summary>
public sealed class KaiunTechoPdfExporter : IKaiunTechoPdfExporter
{
    /// <summary>
    /// Supplies sade sati and transit computations; only the overview and month pages use it, which
    /// is why those two builders are instance methods while the others are static.
    /// </summary>
    private IJyotishEngine _engine;
    private const string FontName = "JyotishMincho";
    private const bool IsPremiumBuild = true;
    /// <summary>
    /// All three weights are registered under the single family name in FontName, so SemiBold and
    /// Bold text styles can resolve to a matching face instead of a synthesized one.
    /// </summary>
    private static readonly string[] BundledFontFiles =
    {
        "ShipporiMincho-Medium.ttf",
        "ShipporiMincho-SemiBold.ttf",
        "ShipporiMincho-Bold.ttf",
    };

    public KaiunTechoPdfExporter(IJyotishEngine engine) => this._engine = engine;

    public KaiunTechoPdfResult Export(KaiunTechoPdfRequest request)
    {
        // Both checks run before any directory or font work, so a request that is rejected leaves
        // nothing on disk.
        if (string.IsNullOrWhiteSpace(request.CustomerName))
            throw new ArgumentException("Customer name is required.", nameof(request));
        if (string.IsNullOrWhiteSpace(request.OutputDirectory))
            throw new ArgumentException("Output directory is required.", nameof(request));

        // Creates the whole path if needed and does nothing if it already exists, so repeated
        // exports into the same folder succeed.
        Directory.CreateDirectory(request.OutputDirectory);

        // Fonts are looked up relative to the application's base directory, so they must be
        // deployed under resources/fonts beside the binaries rather than the current working
        // directory.
        var fontDir = Path.Combine(AppContext.BaseDirectory, "resources", "fonts");
        PdfFonts.EnsureRegistered(FontName, fontDir, BundledFontFiles);

        // A request without its own profile falls back to the default branding, whose Disclaimer
        // text later appears on the usage and closing pages.
        var profile = request.Profile ?? JyotishBranding.DefaultProfile;
        var theme = JyotishPremiumDesignThemes.Resolve(request.DesignThemeId);
        // One context carries palette, fonts, trial state and the two trial labels to every page
        // builder, so all pages share the same look.
        var ctx = new PdfReportContext(profile, request.IsTrial, FontName, theme, "体験版　SAMPLE", "【体験版・SAMPLE】 ");

        // The call order below is the page order in the output; with each section fitting on one
        // page the document has 1 + 1 + 1 + 12 + 1 = 16 pages.
        var document = Document.Create(container =>
        {
            AddCoverPage(container, ctx, request);
            AddUsagePage(container, ctx);
            AddOverviewPage(container, ctx, request);
            for (var month = 1; month <= 12; month++)
                AddMonthPage(container, ctx, request, month);
            AddClosingPage(container, ctx, request);
        });

        // The local timestamp to the second keeps repeated exports for the same customer and year
        // from reusing a name; the customer name is cleaned of unsafe characters on the next line.
        var file = $"{request.CustomerName}_{DateTime.Now:yyyyMMdd_HHmmss}_年間開運手帳_{request.Year}年.pdf";
        var filePath = Path.Combine(request.OutputDirectory, PdfReportComponents.MakeSafeFileName(file));

        document.GeneratePdf(filePath);

        // Pages are counted from the written file rather than assumed, because a month or overview
        // section that overflows adds pages beyond the sixteen sections.
        var pageCount = PdfPageCounter.Count(filePath);
        var fileSize = new FileInfo(filePath).Length;
        return new KaiunTechoPdfResult(
            filePath,
            fileSize,
            pageCount,
            DateTimeOffset.Now,
            $"{request.Year}年の年間開運手帳を作成しました。");
    }

    /// <summary>月の代表時刻（各月1日正午、UTC）。</summary>
    private static DateTimeOffset MonthStartUtc(int year, int month)
        => new(year, month, 1, 12, 0, 0, TimeSpan.Zero);

    private static void AddCoverPage(IDocumentContainer container, PdfReportContext ctx, KaiunTechoPdfRequest request)
    {
        var palette = ctx.Palette;
        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, "年間開運手帳", $"{request.Year}年　月ごとのゴーチャラとダシャー切替の手帳");

                column.Item().PaddingTop(20).Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        columns.ConstantColumn(120);
                        columns.RelativeColumn();
                    });
                    PdfReportComponents.AddKeyValueRow(table, ctx, "お名前", $"{request.CustomerName} 様");
                    PdfReportComponents.AddKeyValueRow(table, ctx, "対象年", $"{request.Year}年");
                    // Shows only the birth date parts of the chart's birth data; time and place
                    // are not printed.
                    PdfReportComponents.AddKeyValueRow(table, ctx, "出生", $"{request.PersonReading.Chart.BirthData.Year}年{request.PersonReading.Chart.BirthData.Month}月{request.PersonReading.Chart.BirthData.Day}日");
                    // The creation date uses the machine's local clock, not the UTC reference
                    // times used for the month calculations.
                    PdfReportComponents.AddKeyValueRow(table, ctx, "作成日", DateTime.Now.ToString("yyyy年M月d日"));
                });

                // The reference-time sentence here must stay in step with MonthStartUtc; changing
                // one without the other would make the cover misstate how values were computed.
                column.Item().PaddingTop(20).Background(palette.Washi).Border(1).BorderColor(palette.Line).Padding(12).Text("本手帳は、既存のヴィムショッタリ・ダシャー計算とゴーチャラ（トランジット）判定を、月ごとの一覧に整理したものです。各月1日正午（UTC）を基準日として算出しています。").FontSize(9.8f).LineHeight(1.6f);
            });
            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    private static void AddUsagePage(IDocumentContainer container, PdfReportContext ctx)
    {
        var palette = ctx.Palette;
        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, "この手帳の使い方");
                column.Item().PaddingTop(12).Text("各月のページには、その月1日時点で有効なマハーダシャー（大運）・アンタルダシャー（副運）、サデサティ（該当時のみ）、木星・土星・ラーフ・ケートゥの4惑星のゴーチャラ（在住ラーシと出生の月から見たハウス位置）を掲載しています。前月からダシャーが切り替わった月には「切替」の注記を添えています。").FontSize(10.5f).LineHeight(1.65f);
                column.Item().PaddingTop(14).Text("月内の細かい日付は、ダシャー切替日の正確な把握には「ダシャー人生年表」画面、当日のパンチャンガ（ティティ・ナクシャトラ等）の把握には「パンチャンガ暦」PDFをご利用ください。本手帳は月単位の見取り図として使うことを想定しています。").FontSize(10.5f).LineHeight(1.65f);
                column.Item().PaddingTop(18).Text("免責事項").FontSize(11).SemiBold().FontColor(palette.Enji);
                // The disclaimer comes from the profile, so a custom profile changes this text and
                // the closing page's text together.
                column.Item().PaddingTop(4).Text(ctx.Profile.Disclaimer).FontSize(9.5f).LineHeight(1.6f);
            });
            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    private void AddOverviewPage(IDocumentContainer container, PdfReportContext ctx, KaiunTechoPdfRequest request)
    {
        var palette = ctx.Palette;
        var reading = request.PersonReading;
        var jan1 = MonthStartUtc(request.Year, 1);
        var dec1 = MonthStartUtc(request.Year, 12);
        // FindActive yields null when the instant lies outside the timeline, which the rows below
        // show as out of range; a null antara shows as a dash.
        var activeJan = VimshottariCalculator.FindActive(reading.VimshottariTimeline, jan1);
        var activeDec = VimshottariCalculator.FindActive(reading.VimshottariTimeline, dec1);

        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, $"{request.Year}年の概観");

                column.Item().PaddingTop(10).Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        columns.ConstantColumn(150);
                        columns.RelativeColumn();
                    });
                    PdfReportComponents.AddKeyValueRow(table, ctx, "年初（1月）のマハーダシャー", activeJan is { } a1 ? $"{JyotishGlossary.JapaneseName(a1.Maha.Lord)}期" : "表示範囲外");
                    PdfReportComponents.AddKeyValueRow(table, ctx, "年初（1月）のアンタルダシャー", activeJan?.Antar is { } a2 ? $"{JyotishGlossary.JapaneseName(a2.Lord)}期" : "-");
                    PdfReportComponents.AddKeyValueRow(table, ctx, "年末（12月）のマハーダシャー", activeDec is { } a3 ? $"{JyotishGlossary.JapaneseName(a3.Maha.Lord)}期" : "表示範囲外");
                    PdfReportComponents.AddKeyValueRow(table, ctx, "年末（12月）のアンタルダシャー", activeDec?.Antar is { } a4 ? $"{JyotishGlossary.JapaneseName(a4.Lord)}期" : "-");
                });

                column.Item().PaddingTop(16).Text("この年に切り替わるダシャー").FontSize(11).SemiBold().FontColor(palette.Navy);

                // Switches are taken from period start times over the whole year, while the rows
                // above only sample January and December, so this list shows the changes in
                // between.
                var switches = CollectDashaSwitchesWithinYear(reading, request.Year);
                if (switches.Count == 0)
                {
                    column.Item().PaddingTop(4).Text("この年の範囲内でマハーダシャー・アンタルダシャーの切替はありません。").FontSize(9.8f).FontColor(palette.SubInk);
                }
                else
                {
                    foreach (var line in switches)
                        column.Item().PaddingTop(3).Text("・" + line).FontSize(9.8f);
                }

                column.Item().PaddingTop(16).Text("年初のサデサティ").FontSize(11).SemiBold().FontColor(palette.Navy);
                // Sade sati is reported only at the January reference instant; its state in later
                // months appears on each month page.
                var sade = _engine.ComputeSadeSati(reading, jan1);
                column.Item().PaddingTop(4).Text(sade.IsActive ? $"該当中（{JyotishGlossary.JapaneseName(sade.Phase)}）" : "非該当").FontSize(9.8f);
            });
            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// Collects every maha and antara period whose start falls in the half-open UTC window from the
    /// first instant of the year up to, but excluding, the first instant of the next year.
    /// </summary>
    private static List<string> CollectDashaSwitchesWithinYear(JyotishReading reading, int year)
    {
        var yearStart = new DateTimeOffset(year, 1, 1, 0, 0, 0, TimeSpan.Zero);
        var yearEnd = new DateTimeOffset(year + 1, 1, 1, 0, 0, 0, TimeSpan.Zero);
        var events = new List<(DateTimeOffset When, string Text)>();
        foreach (var mahaData in reading.VimshottariTimeline.MahaDashaPeriods)
        {
            // A period starting exactly at midnight UTC on the next January 1 is excluded here and
            // belongs to the following year's list.
            if (mahaData.StartUtc >= yearStart && mahaData.StartUtc < yearEnd)
                events.Add((mahaData.StartUtc, $"{mahaData.StartUtc.UtcDateTime:M月d日}　マハーダシャーが{JyotishGlossary.JapaneseName(mahaData.Lord)}期へ切替"));
            foreach (var antara in mahaData.Children)
            {
                // Antaras are checked independently of their parent, so a maha starting this year
                // usually adds both its own line and a line for its first antara with the same
                // timestamp.
                if (antara.StartUtc >= yearStart && antara.StartUtc < yearEnd)
                    events.Add((antara.StartUtc, $"{antara.StartUtc.UtcDateTime:M月d日}　アンタルダシャーが{JyotishGlossary.JapaneseName(antara.Lord)}期へ切替（{JyotishGlossary.JapaneseName(mahaData.Lord)}期内）"));
            }
        }
        // OrderBy is a stable sort, so for equal timestamps the maha line, added first, stays
        // ahead of its first antara line; an empty list makes the caller print the no-switch note.
        return events.OrderBy(x => x.When).Select(x => x.Text).ToList();
    }

    private void AddMonthPage(IDocumentContainer container, PdfReportContext ctx, KaiunTechoPdfRequest request, int month)
    {
        var palette = ctx.Palette;
        var reading = request.PersonReading;
        var monthStart = MonthStartUtc(request.Year, month);
        var active = VimshottariCalculator.FindActive(reading.VimshottariTimeline, monthStart);
        var sade = _engine.ComputeSadeSati(reading, monthStart);
        var gochara = _engine.ComputeGochara(reading, monthStart);

        // Stays false for January because there is no earlier month in this year to compare; a
        // switch between December and January is not flagged.
        var isSwitchMonth = false;
        if (month > 1)
        {
            var prev = VimshottariCalculator.FindActive(reading.VimshottariTimeline, MonthStartUtc(request.Year, month - 1));
            var prevMahaLord = prev?.Maha.Lord;
            var curMahaLord = active?.Maha.Lord;
            var prevAnLord = prev?.Antar?.Lord;
            var curAnLord = active?.Antar?.Lord;
            // Compares lords at consecutive first-of-month instants: if the antara lord on the
            // first of February differs from the one on the first of March, March is flagged. A
            // null on one side and a lord on the other also counts as a switch.
            isSwitchMonth = prevMahaLord != curMahaLord || prevAnLord != curAnLord;
        }

        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, $"{request.Year}年{month}月", isSwitchMonth ? "ダシャー切替の月です" : null);

                column.Item().PaddingTop(6).Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        columns.ConstantColumn(140);
                        columns.RelativeColumn();
                    });
                    PdfReportComponents.AddKeyValueRow(table, ctx, "マハーダシャー", active is { } a1 ? $"{JyotishGlossary.JapaneseName(a1.Maha.Lord)}期" : "表示範囲外");
                    PdfReportComponents.AddKeyValueRow(table, ctx, "アンタルダシャー", active?.Antar is { } a2 ? $"{JyotishGlossary.JapaneseName(a2.Lord)}期" : "-");
                    PdfReportComponents.AddKeyValueRow(table, ctx, "サデサティ", sade.IsActive ? $"該当中（{JyotishGlossary.JapaneseName(sade.Phase)}）" : "非該当");
                });

                column.Item().PaddingTop(14).Text("主要ゴーチャラ（トランジット）").FontSize(11).SemiBold().FontColor(palette.Navy);
                column.Item().PaddingTop(6).Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        columns.ConstantColumn(70);
                        columns.RelativeColumn(1.2f);
                        columns.ConstantColumn(60);
                        columns.RelativeColumn();
                    });

                    // As a QuestPDF table header, this row repeats at the top of each page if the
                    // table breaks across pages.
                    table.Header(header =>
                    {
                        foreach (var title in new[] { "惑星", "在住ラーシ", "室位", "傾向" })
                        {
                            header.Cell()
                                .Background(palette.Navy)
                                .Padding(3.5f)
                                .Text(title)
                                .SemiBold()
                                .FontSize(8.6f)
                                .FontColor(Colors.White);
                        }
                    });

                    // Rows follow the order of the shared major-graha list, not the order of the
                    // engine's transit list, so every listed graha gets a row even without data.
                    foreach (var graha in JyotishChangeTimelineBuilder.MajorTransitGrahas)
                    {
                        // Takes the first transit for the graha; when none exists, every cell
                        // after the name falls back to a dash.
                        var t = gochara.Transits.FirstOrDefault(x => x.Graha == graha);
                        // Every body row uses a white background; only the header row is coloured.
                        var bg = "#FFFFFF";
                        table.Cell()
                            .Background(bg)
                            .BorderBottom(0.6f)
                            .BorderColor(palette.Line)
                            .Padding(3.2f)
                            .Text(JyotishGlossary.JapaneseName(graha))
                            .FontSize(8.8f);
                        table.Cell()
                            .Background(bg)
                            .BorderBottom(0.6f)
                            .BorderColor(palette.Line)
                            .Padding(3.2f)
                            .Text((t != null ? JyotishGlossary.JapaneseName(t.TransitingRashi) : null) ?? "-")
                            .FontSize(8.8f);
                        table.Cell()
                            .Background(bg)
                            .BorderBottom(0.6f)
                            .BorderColor(palette.Line)
                            .Padding(3.2f)
                            .Text(t != null ? $"第{t.HouseFromMoon}室" : "-")
                            .FontSize(8.8f);
                        table.Cell()
                            .Background(bg)
                            .BorderBottom(0.6f)
                            .BorderColor(palette.Line)
                            .Padding(3.2f)
                            .Text(t?.Tendency ?? "-")
                            .FontSize(8.8f);
                    }
                });

                // The boxed note is added only on switch months, matching the subtitle given to
                // the heading above.
                if (isSwitchMonth)
                {
                    column.Item().PaddingTop(12)
                        .Background(palette.Washi)
                        .Border(1)
                        .BorderColor(palette.Line)
                        .Padding(8)
                        .Text("前月からダシャーが切り替わりました。人生の時間軸のテーマが変わる節目です。")
                        .FontSize(9.4f);
                }
            });
            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    private static void AddClosingPage(IDocumentContainer container, PdfReportContext ctx, KaiunTechoPdfRequest request)
    {
        var palette = ctx.Palette;
        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, "ご利用にあたって");
                // The customer name is inserted directly into the body text, so the closing page
                // always names the same person as the cover.
                column.Item().PaddingTop(12).Text($"本手帳は、{request.CustomerName} 様の既存の命式計算結果（ダシャー・ゴーチャラ・サデサティ）を、月単位で機械的に整理したものです。将来を保証するものではなく、日々の目安としてご活用ください。").FontSize(10.5f).LineHeight(1.65f);
                column.Item().PaddingTop(18).Text("免責事項").FontSize(11).SemiBold().FontColor(palette.Enji);
                // The newline starts the extra reproduction notice on its own line after the
                // profile's disclaimer, which the usage page shows without this notice.
                column.Item().PaddingTop(4).Text(ctx.Profile.Disclaimer + "\n・本書の内容を許可なく複製・転載することはご遠慮ください。").FontSize(9.5f).LineHeight(1.6f);
            });
            PdfReportComponents.AddFooter(page, ctx);
        });
    }
}
