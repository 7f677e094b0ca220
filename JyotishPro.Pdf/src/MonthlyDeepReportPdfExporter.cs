/*
 * Builds a yearly PDF for one customer from one precomputed reading. Export first checks the
 * request. It then computes one MonthDetail per month at a fixed reference time and composes these
 * pages: a cover, a twelve-row overview, twelve month pages and a closing page. Every page reads
 * from the same list of month details, so the cover counts, the overview table and each month page
 * always agree. The engine supplies planet positions and the hardship status, the reading supplies
 * the period timeline, and the master data adds only the theme text for period lords.
 */
using FortuneKit.Pdf;
using JyotishPro.Application.Operations;
using JyotishPro.Core.Dasha;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Domain.Master;
using JyotishPro.Core.Services;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace JyotishPro.Pdf;

/// <summary>
/// ヴィムショッタリの月運を「マハー/アンタルダシャー × 全9グラハのゴーチャラ」で
/// 深く読み込む課金版の詳細レポート（年間開運手帳＝無料ランドマークとは別の有料資料）。
/// 年間開運手帳が「木星・土星・ラーフ・ケートゥの4惑星」の月次概観に限定しているのに対し、
/// 本書は同じ計算結果から全9グラハのゴーチャラを表化し、
/// さらにダシャー支配星自身のトランジットを1か月ごとに重ねて読む。占星術解釈は追加せず、
/// 表示範囲外の期間はその旨を明示する。
/// </summary>
public sealed class MonthlyDeepReportPdfExporter : IMonthlyDeepReportPdfExporter
{
    /// <summary>
    /// Computes the transit snapshot and the seven-and-a-half-year status for a reading at a given
    /// instant; BuildMonthDetail calls it twice per month.
    /// </summary>
    private readonly IJyotishEngine _engine;
    /// <summary>
    /// Read only in OverlayHeadline, which takes the theme text for each period lord from it.
    /// </summary>
    private readonly IJyotishMasterProvider _master;
    /// <summary>
    /// Family name under which the bundled font files are registered; it travels in the report
    /// context so every page draws text with it.
    /// </summary>
    private const string FontName = "JyotishMincho";
    private const bool IsPremiumBuild = true;
    /// <summary>
    /// These files are looked up in resources/fonts under the application base directory when
    /// Export registers the font.
    /// </summary>
    private static readonly string[] BundledFontFiles =
    {
        "ShipporiMincho-Medium.ttf",
        "ShipporiMincho-SemiBold.ttf",
        "ShipporiMincho-Bold.ttf",
    };

    /// <summary>
    /// Every Graha value in enum order. Each month page lists one row per value in this order, so
    /// every page has as many rows as the enum has members.
    /// </summary>
    private static readonly Graha[] AllGrahas = Enum.GetValues<Graha>();

    public MonthlyDeepReportPdfExporter(IJyotishEngine engine, IJyotishMasterProvider master)
    {
        _engine = engine;
        _master = master;
    }

    public MonthlyDeepReportPdfResult Export(MonthlyDeepReportPdfRequest request)
    {
        // Both checks run before anything touches the disk, so a rejected request leaves no
        // directory or file behind.
        if (string.IsNullOrWhiteSpace(request.CustomerName))
            throw new ArgumentException("Customer name is required.", nameof(request));
        if (string.IsNullOrWhiteSpace(request.OutputDirectory))
            throw new ArgumentException("Output directory is required.", nameof(request));

        // Creates any missing parent folders and does nothing when the directory already exists.
        Directory.CreateDirectory(request.OutputDirectory);
        PdfFonts.EnsureRegistered(FontName, Path.Combine(AppContext.BaseDirectory, "resources", "fonts"), BundledFontFiles);
        // When the request carries no profile, the default branding is used. The trial flag and
        // the two trial strings travel with the context to the shared page helpers.
        var ctx = new PdfReportContext(
            request.Profile ?? JyotishBranding.DefaultProfile,
            request.IsTrial,
            FontName,
            JyotishPremiumDesignThemes.Resolve(request.DesignThemeId),
            sampleWatermarkText: "体験版　SAMPLE",
            trialPrefix: "【体験版・SAMPLE】 ");

        var reading = request.PersonReading;
        // All twelve months are computed before any page is composed. The list is zero-based, so
        // month m sits at months[m - 1].
        var months = Enumerable.Range(1, 12)
            .Select(m => BuildMonthDetail(reading, request.Year, m))
            .ToList();

        // The page order is fixed: cover, year overview, one page per month in calendar order,
        // then the closing page.
        var document = Document.Create(container =>
        {
            AddCoverPage(container, ctx, request, months);
            AddYearOverviewPage(container, ctx, request, months);
            for (var m = 1; m <= 12; m++) AddMonthPage(container, ctx, request, m, months[m - 1]);
            AddClosingPage(container, ctx, request);
        });

        // The timestamp to the second lets repeated exports for the same customer and year sit
        // side by side in one directory, as long as two runs do not fall in the same second.
        var fileName = PdfReportComponents.MakeSafeFileName($"{request.CustomerName}_{DateTime.Now:yyyyMMdd_HHmmss}_月運深掘りレポート_{request.Year}年.pdf");
        var outputPath = Path.Combine(request.OutputDirectory, fileName);
        document.GeneratePdf(outputPath);
        // The page count is read back from the written file rather than assumed, because content
        // placed in a page's content area can continue onto further pages.
        var pageCount = PdfPageCounter.Count(outputPath);
        var fileSize = new FileInfo(outputPath).Length;
        // These are the same counts the cover prints, recomputed from the same list, so the result
        // message matches the cover.
        var switchCount = months.Count(d => d.IsSwitchMonth);
        var sadeSatiCount = months.Count(d => d.SadeSati.IsActive);
        return new MonthlyDeepReportPdfResult(
            outputPath, fileSize, pageCount, DateTimeOffset.Now,
            $"{request.Year}年の月運深掘りレポートを作成しました（ダシャー切替 {switchCount} か月、サデサティ該当 {sadeSatiCount} か月）。");
    }

    // --- 1か月分の読み込みデータ -----------------------------------------------

    /// <summary>その月の基準時刻。本レポート群で統一した各月1日正午UTC。</summary>
    private static DateTimeOffset MonthStartUtc(int year, int month) => new(year, month, 1, 12, 0, 0, TimeSpan.Zero);

    /// <summary>
    /// 判定基準時刻1点のダシャー・ゴーチャラ・サデサティをまとめて計算する。
    /// <see cref="VimshottariCalculator"/> と既存エンジンだけを呼ぶ。
    /// </summary>
    private MonthDetail BuildMonthDetail(JyotishReading reading, int year, int month)
    {
        // Every calculation for the month uses this one instant. For example, month 3 of the
        // requested year is evaluated on the first of March at 12:00 with zero offset.
        var at = MonthStartUtc(year, month);
        // When the instant falls outside the timeline, no period is found, maha and antar both
        // stay null, and the pages print the out-of-range label.
        var active = VimshottariCalculator.FindActive(reading.VimshottariTimeline, at);
        var gochara = _engine.ComputeGochara(reading, at);
        var sadeSati = _engine.ComputeSadeSati(reading, at);
        var maha = active?.Maha;
        var antar = active?.Antar;
        // Takes the transit of the running period's own lord from the all-planet snapshot.
        // FirstOrDefault yields null when the snapshot has no entry for that planet, and
        // OverlayHeadline turns that into a fallback sentence.
        var mahaTransit = maha is null ? null : gochara.Transits.FirstOrDefault(t => t.Graha == maha.Lord);
        var antarTransit = antar is null ? null : gochara.Transits.FirstOrDefault(t => t.Graha == antar.Lord);

        // ダシャーが切り替わる月＝今月と先月で、マハーまたはアンタルの支配星が変わる月（1月は切替なし扱い）。
        var switched = false;
        // January is compared with nothing, so a period change between December of the prior year
        // and January is never marked as a switch.
        if (month > 1)
        {
            var prev = VimshottariCalculator.FindActive(reading.VimshottariTimeline, MonthStartUtc(year, month - 1));
            // A month counts as switched when either lord differs from the previous month's
            // first-day lord. If the maha lord stays the same but the antar lord changes, the
            // result is true. If both months lie outside the timeline, null is compared with null
            // and the result is false. If only the previous month lies outside, null is compared
            // with a lord and the result is true.
            switched = prev?.Maha.Lord != maha?.Lord || prev?.Antar?.Lord != antar?.Lord;
        }

        return new MonthDetail(month, maha, antar, gochara, mahaTransit, antarTransit, sadeSati, switched);
    }

    /// <summary>
    /// Holds everything the pages need for one month, computed once. Maha and Antar are null
    /// outside the timeline. Each transit is null when its period is missing or the snapshot lacks
    /// that lord.
    /// </summary>
    private sealed record MonthDetail(
        int Month,
        DashaPeriod? Maha,
        DashaPeriod? Antar,
        GocharaSnapshot Gochara,
        GocharaTransit? MahaTransit,
        GocharaTransit? AntarTransit,
        SadeSatiStatus SadeSati,
        bool IsSwitchMonth);

    /// <summary>支配星の現在位置を、マスタの「ダシャー支配星の象意」と重ねた短い解釈文にする。</summary>
    private string OverlayHeadline(string levelLabel, Graha lord, GocharaTransit? transit)
    {
        // A missing transit still produces a sentence that names the lord, so the page never shows
        // an empty box.
        if (transit is null)
            return $"{levelLabel}支配星（{JyotishGlossary.JapaneseName(lord)}）の現在位置を取得できませんでした。";
        // The master table numbers planets from one and the enum value is shifted by one to match,
        // so enum value 0 finds GrahaNo 1. When no row matches, the placeholder theme is used.
        var theme = _master.DashaLordThemes.FirstOrDefault(d => d.GrahaNo == (int)lord + 1)?.Theme
            ?? "この時期のテーマは準備中です。";
        // Combines the lord, the sign it is passing through, its house counted from the natal Moon
        // and the engine's tendency label, then appends the theme.
        return $"{levelLabel}支配星の{JyotishGlossary.JapaneseName(lord)}は現在{JyotishGlossary.JapaneseName(transit.TransitingRashi)}に滞在し、" +
               $"出生の月から見て第{transit.HouseFromMoon}室（傾向：{transit.Tendency}）です。{theme}";
    }

    // --- 表紙 ------------------------------------------------------------------

    private static void AddCoverPage(IDocumentContainer container, PdfReportContext ctx, MonthlyDeepReportPdfRequest request, IReadOnlyList<MonthDetail> months)
    {
        var p = ctx.Palette;
        var switchCount = months.Count(d => d.IsSwitchMonth);
        var sadeSatiCount = months.Count(d => d.SadeSati.IsActive);
        // Counts only months where the maha lord's tendency string is exactly 順調. Months with no
        // running period or no transit count as not favorable.
        var mdFavorableCount = months.Count(d => d.MahaTransit?.Tendency == "順調");
        container.Page(page =>
        {
            // Every page goes through the same setup and footer helpers with the same context.
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, "月運深掘りレポート", $"{request.Year}年　{ctx.Profile.Brand}");
                column.Item().PaddingTop(24).AlignCenter().Text($"{request.Year}").FontSize(44).Bold().FontColor(p.Navy);
                column.Item().PaddingTop(4).AlignCenter().Text("年の月運を1か月ずつ深掘り").FontSize(12).FontColor(p.SubInk);
                column.Item().PaddingTop(34).AlignCenter().Text($"{request.CustomerName}　様").FontSize(20).Bold().FontColor(p.Navy);
                column.Item().PaddingTop(24).AlignCenter().Width(220).LineHorizontal(0.8f).LineColor(p.Gold);
                column.Item().PaddingTop(18).Table(table =>
                {
                    // A fixed 190-point key column, with the value column taking the remaining
                    // width.
                    table.ColumnsDefinition(columns => { columns.ConstantColumn(190); columns.RelativeColumn(); });
                    PdfReportComponents.AddKeyValueRow(table, ctx, "対象", $"{request.Year}年1月〜12月（各月1日正午UTC基準）");
                    PdfReportComponents.AddKeyValueRow(table, ctx, "収録内容", "マハー/アンタルダシャー・サデサティ・全9グラハのゴーチャラ・ダシャー×ゴーチャラ重ね読み");
                    PdfReportComponents.AddKeyValueRow(table, ctx, "ダシャーが切り替わる月", $"{switchCount} か月／12か月");
                    PdfReportComponents.AddKeyValueRow(table, ctx, "サデサティ該当月", $"{sadeSatiCount} か月／12か月");
                    PdfReportComponents.AddKeyValueRow(table, ctx, "マハーダシャー支配星が順調傾向の月", $"{mdFavorableCount} か月／12か月");
                    // The creation date comes from the local clock and does not depend on the
                    // report year.
                    PdfReportComponents.AddKeyValueRow(table, ctx, "作成日", $"{DateTime.Now:yyyy年M月d日}");
                });
                column.Item().PaddingTop(16).Background(p.Washi).Border(1).BorderColor(p.Line).Padding(12)
                    .Text("本レポートは、既存のヴィムショッタリ・ダシャー計算とゴーチャラ（トランジット）・サデサティ判定を、月ごとに整理したものです。年間開運手帳（木星・土星・ラーフ・ケートゥの4惑星の月次概観）とは別に、全9グラハとダシャー支配星自身の巡りを重ねて1か月ずつ深く読むための資料です。").FontSize(9.6f).LineHeight(1.65f);
            });
            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    // --- 年間概観 --------------------------------------------------------------

    private static void AddYearOverviewPage(IDocumentContainer container, PdfReportContext ctx, MonthlyDeepReportPdfRequest request, IReadOnlyList<MonthDetail> months)
    {
        var p = ctx.Palette;
        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, "年間概観", $"{request.Year}年の12か月一覧（各月1日正午UTC基準）");
                column.Item().PaddingTop(10).DefaultTextStyle(x => x.LineHeight(1.3f)).Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        // The six column definitions match the six header labels. The table fills
                        // cells row by row, so every pass of the loop below must add exactly six
                        // cells, or later rows shift.
                        columns.ConstantColumn(34); columns.RelativeColumn(0.9f); columns.RelativeColumn(0.9f); columns.ConstantColumn(34);
                        columns.ConstantColumn(50); columns.RelativeColumn(1.6f);
                    });
                    table.Header(header =>
                    {
                        foreach (var h in new[] { "月", "マハーダシャー", "アンタルダシャー", "切替", "サデサティ", "MD支配星のゴーチャラ傾向" })
                            header.Cell().Background(p.Navy).Padding(4).Text(h).FontSize(8.2f).FontColor(Colors.White).SemiBold();
                    });
                    for (var i = 0; i < months.Count; i++)
                    {
                        var d = months[i];
                        // A month in the hardship period gets a fixed pink fill that overrides the
                        // stripes. Other months alternate: index 1 (February) gets the Washi
                        // colour and index 0 (January) gets white.
                        var rowBackground = d.SadeSati.IsActive ? "#F2DEE0" : (i % 2 == 1 ? p.Washi : "#FFFFFF");
                        table.Cell().Background(rowBackground).BorderBottom(0.7f).BorderColor(p.Line).Padding(4).Text($"{d.Month}月").FontSize(8.4f);
                        table.Cell().Background(rowBackground).BorderBottom(0.7f).BorderColor(p.Line).Padding(4).Text(d.Maha is null ? "表示範囲外" : JyotishGlossary.JapaneseName(d.Maha.Lord) + "期").FontSize(8);
                        table.Cell().Background(rowBackground).BorderBottom(0.7f).BorderColor(p.Line).Padding(4).Text(d.Antar is null ? "-" : JyotishGlossary.JapaneseName(d.Antar.Lord) + "期").FontSize(8);
                        table.Cell().Background(rowBackground).BorderBottom(0.7f).BorderColor(p.Line).Padding(4).Text(d.IsSwitchMonth ? "●" : "").FontSize(8.4f).FontColor(p.Enji);
                        table.Cell().Background(rowBackground).BorderBottom(0.7f).BorderColor(p.Line).Padding(4).Text(d.SadeSati.IsActive ? "該当" : "-").FontSize(7.8f);
                        // Shows the maha lord's sign, house and tendency, or a dash when there is
                        // no period or no transit.
                        table.Cell().Background(rowBackground).BorderBottom(0.7f).BorderColor(p.Line).Padding(4).Text(d.MahaTransit is null ? "-" : $"{JyotishGlossary.JapaneseName(d.MahaTransit.TransitingRashi)}／第{d.MahaTransit.HouseFromMoon}室／{d.MahaTransit.Tendency}").FontSize(7.6f);
                    }
                });
                column.Item().PaddingTop(10).Text("● はマハーダシャー・アンタルダシャーが前月から切り替わる月です。各月の詳細（全9グラハのゴーチャラ・ダシャー×ゴーチャラ重ね読み）は次ページ以降に記載しています。").FontSize(8.4f).FontColor(p.SubInk);
            });
            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    // --- 月別ページ（最重要：12か月分はここに集中） -----------------------------

    private void AddMonthPage(IDocumentContainer container, PdfReportContext ctx, MonthlyDeepReportPdfRequest request, int month, MonthDetail detail)
    {
        var p = ctx.Palette;
        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                // The subtitle is passed as null in months without a switch.
                PdfReportComponents.AddHeading(column, ctx, $"{request.Year}年{month}月の深掘り", detail.IsSwitchMonth ? "ダシャー切替の月です" : null);

                // 1) その月のマハー・アンタルダシャーとサデサティ
                column.Item().PaddingTop(6).Table(table =>
                {
                    table.ColumnsDefinition(columns => { columns.ConstantColumn(140); columns.RelativeColumn(); });
                    PdfReportComponents.AddKeyValueRow(table, ctx, "マハーダシャー", detail.Maha is null ? "表示範囲外" : JyotishGlossary.JapaneseName(detail.Maha.Lord) + "期");
                    PdfReportComponents.AddKeyValueRow(table, ctx, "アンタルダシャー", detail.Antar is null ? "-" : JyotishGlossary.JapaneseName(detail.Antar.Lord) + "期");
                    // The phase name appears only while the status is active.
                    PdfReportComponents.AddKeyValueRow(table, ctx, "サデサティ", detail.SadeSati.IsActive ? $"該当中（{JyotishGlossary.JapaneseName(detail.SadeSati.Phase)}）" : "非該当");
                });

                // 2) ダシャー支配星のトランジットを、室意味づけとマスタ象意で解釈した見出し文
                column.Item().PaddingTop(14).Text("ダシャー×ゴーチャラ重ね読み").FontSize(11).SemiBold().FontColor(p.Navy);
                // Each headline appears only for a period that is running. In a month outside the
                // timeline the section title still prints, with no headline under it.
                if (detail.Maha is not null)
                    column.Item().PaddingTop(5).Background(p.Washi).Border(0.8f).BorderColor(p.Line).Padding(9).Text(OverlayHeadline("マハーダシャー", detail.Maha.Lord, detail.MahaTransit)).FontSize(9.4f).LineHeight(1.6f);
                if (detail.Antar is not null)
                    column.Item().PaddingTop(6).Background(p.Washi).Border(0.8f).BorderColor(p.Line).Padding(9).Text(OverlayHeadline("アンタルダシャー", detail.Antar.Lord, detail.AntarTransit)).FontSize(9.4f).LineHeight(1.6f);

                // 3) 全9グラハのゴーチャラ表
                column.Item().PaddingTop(14).Text("主要ゴーチャラ（全9グラハ）").FontSize(11).SemiBold().FontColor(p.Navy);
                column.Item().PaddingTop(6).Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        // The four column definitions match the four header labels, and each loop
                        // pass adds exactly four cells.
                        columns.ConstantColumn(70); columns.RelativeColumn(1.2f); columns.ConstantColumn(60); columns.RelativeColumn();
                    });
                    table.Header(header =>
                    {
                        foreach (var h in new[] { "グラハ", "在住ラーシ", "室位", "傾向" })
                            header.Cell().Background(p.Navy).Padding(3.5f).Text(h).FontSize(8.6f).FontColor(Colors.White).SemiBold();
                    });
                    for (var i = 0; i < AllGrahas.Length; i++)
                    {
                        var graha = AllGrahas[i];
                        // A planet missing from the snapshot still gets its row, with a dash in
                        // each of its three data cells.
                        var transit = detail.Gochara.Transits.FirstOrDefault(x => x.Graha == graha);
                        var rowBackground = i % 2 == 1 ? p.Washi : "#FFFFFF";
                        // The planet's name is drawn in the Enji colour when it rules the month's
                        // maha or antar period. With no period, both comparisons are false and the
                        // name keeps the normal ink.
                        var isOverlayLord = graha == detail.Maha?.Lord || graha == detail.Antar?.Lord;
                        table.Cell().Background(rowBackground).BorderBottom(0.6f).BorderColor(p.Line).Padding(3.2f).Text(JyotishGlossary.JapaneseName(graha)).FontSize(8.8f).SemiBold().FontColor(isOverlayLord ? p.Enji : p.Ink);
                        table.Cell().Background(rowBackground).BorderBottom(0.6f).BorderColor(p.Line).Padding(3.2f).Text(transit is null ? "-" : JyotishGlossary.JapaneseName(transit.TransitingRashi)).FontSize(8.8f);
                        table.Cell().Background(rowBackground).BorderBottom(0.6f).BorderColor(p.Line).Padding(3.2f).Text(transit is null ? "-" : $"第{transit.HouseFromMoon}室").FontSize(8.8f);
                        table.Cell().Background(rowBackground).BorderBottom(0.6f).BorderColor(p.Line).Padding(3.2f).Text(transit?.Tendency ?? "-").FontSize(8.8f);
                    }
                });
                column.Item().PaddingTop(8).Text("※ グラハ名が朱字の行は、この月のマハーダシャー・アンタルダシャー支配星です。").FontSize(8.2f).FontColor(p.SubInk);
            });
            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    // --- 巻末 ------------------------------------------------------------------

    private static void AddClosingPage(IDocumentContainer container, PdfReportContext ctx, MonthlyDeepReportPdfRequest request)
    {
        var p = ctx.Palette;
        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                // The closing page heading has no subtitle.
                PdfReportComponents.AddHeading(column, ctx, "ご利用にあたって", null);
                column.Item().PaddingTop(12).Text($"本レポートは、{request.CustomerName} 様の{request.Year}年の月運を、既存のヴィムショッタリ・ダシャー計算と" +
                                                  "ゴーチャラ（トランジット）・サデサティ判定だけを用いて月単位に整理したものです。吉凶を断定するものではなく、" +
                                                  "月ごとの過ごし方の目安としてご活用ください。").FontSize(10.5f).LineHeight(1.65f);
                column.Item().PaddingTop(18).Text("免責事項").FontSize(11).SemiBold().FontColor(p.Enji);
                // The profile's disclaimer comes first, followed by one fixed line about copying.
                column.Item().PaddingTop(4).Text(ctx.Profile.Disclaimer + "\n・本書の内容を許可なく複製・転載することはご遠慮ください。").FontSize(9.5f).LineHeight(1.6f);
            });
            PdfReportComponents.AddFooter(page, ctx);
        });
    }
}
