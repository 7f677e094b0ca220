/*
 * Builds a three-page client PDF of candidate days for one purpose across a date range, and writes
 * it into the requested folder. Export clamps the range and asks the engine for each day's
 * panchanga values. TakujitsuDayEvaluator rates each day, and days marked "－" are dropped. The one
 * trimmed candidate list feeds the cover-page counts, the table page and the returned summary, so
 * the three always agree. The PDF is written to disk first, and only then are its page count and
 * file size read back for the result.
 */
using System.Globalization;
using FortuneKit.Pdf;
using JyotishPro.Application.Operations;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Services;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace JyotishPro.Pdf;

/// <summary>
/// 目的別に絞った日付一覧のPDFを作ります。
/// </summary>
public sealed class TakujitsuReportPdfExporter : ITakujitsuReportPdfExporter
{
    /// <summary>
    /// Used only by BuildCandidates, which makes one panchanga call per day in the range.
    /// </summary>
    private readonly IJyotishEngine engine;
    private const string FontName = "JyotishMincho";
    private const bool IsPremiumBuild = true;

    /// <summary>候補日一覧に載せる日数の上限（ページ数が暴れないよう固定）。</summary>
    private const int MaxCandidates = 30;

    /// <summary>
    /// Loaded from resources/fonts under the application base directory and registered under
    /// FontName.
    /// </summary>
    private static readonly string[] BundledFontFiles =
    [
        "ShipporiMincho-Medium.ttf",
        "ShipporiMincho-SemiBold.ttf",
        "ShipporiMincho-Bold.ttf"
    ];

    public TakujitsuReportPdfExporter(IJyotishEngine engine)
    {
        this.engine = engine;
    }

    /// <summary>
    /// Throws ArgumentException for a blank output directory before any folder is created or any
    /// font is registered.
    /// </summary>
    public TakujitsuReportPdfResult Export(TakujitsuReportPdfRequest request)
    {
        if (string.IsNullOrWhiteSpace(request.OutputDirectory)) throw new ArgumentException("Output directory is required.", nameof(request));
        Directory.CreateDirectory(request.OutputDirectory);
        // This has to happen before the document is generated, because every page gets the font
        // family by name through ctx.
        PdfFonts.EnsureRegistered(FontName, Path.Combine(AppContext.BaseDirectory, "resources", "fonts"), BundledFontFiles);
        // A null profile falls back to the default branding. The two trial-label strings travel
        // with IsTrial in the shared context that each page builder receives.
        var ctx = new PdfReportContext(
            request.Profile ?? JyotishBranding.DefaultProfile,
            request.IsTrial,
            FontName,
            JyotishPremiumDesignThemes.Resolve(request.DesignThemeId),
            "体験版　SAMPLE",
            "【体験版・SAMPLE】 ");
        // Out-of-range lengths are pulled into 7 to 366 days, so a request for 3 becomes 7 and a
        // request for 400 becomes 366. toDate is inclusive: starting on the 1st with 7 days gives
        // the 7th.
        var days = Math.Clamp(request.Days, 7, 366);
        var toDate = request.FromDate.AddDays(days - 1);

        var candidates = BuildCandidates(request.Purpose, request.FromDate, days);
        // Counts both ◎ and ○ on the list after trimming, so the count never exceeds MaxCandidates
        // even when more days qualified.
        var recommendedCount = candidates.Count(c => c.Mark is "◎" or "○");

        // Pages come out in the order they are added here: cover, candidate table, closing notes.
        var document = Document.Create(container =>
        {
            AddCoverPage(container, ctx, request, days, toDate, candidates.Count, recommendedCount);
            AddCandidateListPage(container, ctx, candidates);
            AddClosingPage(container, ctx, request);
        });

        // A blank customer name becomes "様" in the file name. The local timestamp down to the
        // second, plus the purpose text, is cleaned by MakeSafeFileName before the file is
        // written.
        var name = string.IsNullOrWhiteSpace(request.CustomerName) ? "様" : request.CustomerName;
        var fileName = PdfReportComponents.MakeSafeFileName($"{name}_{DateTime.Now:yyyyMMdd_HHmmss}_択日レポート_{request.Purpose}.pdf");
        var filePath = Path.Combine(request.OutputDirectory, fileName);
        document.GeneratePdf(filePath);

        // Read back from the written file, because the table page can run onto several physical
        // pages.
        var pageCount = PdfPageCounter.Count(filePath);
        var fileSize = new FileInfo(filePath).Length;
        return new TakujitsuReportPdfResult(filePath, fileSize, pageCount, recommendedCount, DateTimeOffset.Now, $"目的別択日レポート（{request.Purpose}）を作成しました。候補日 {candidates.Count} 件（うち◎○ {recommendedCount} 件）。");
    }

    private IReadOnlyList<CandidateRow> BuildCandidates(string purpose, DateOnly fromDate, int days)
    {
        var candidates = new List<CandidateRow>();
        for (var d = 0; d < days; d++)
        {
            var date = fromDate.AddDays(d);
            // Each date is judged at a single moment, noon UTC, so a value that changes during the
            // day is sampled only at that time.
            var moment = new DateTimeOffset(date.Year, date.Month, date.Day, 12, 0, 0, TimeSpan.Zero);
            var panchanga = engine.ComputePanchanga(moment);
            var evaluation = TakujitsuDayEvaluator.Evaluate(purpose, panchanga);
            // Days marked "－" are not candidates and never reach the table or the counts.
            if (evaluation.Mark == "－")
            {
                continue;
            }

            candidates.Add(new CandidateRow(date, panchanga.Vara, panchanga.TithiName, panchanga.Nakshatra, evaluation.Mark, evaluation.Reason));
        }

        // Ranks ◎ first and every other kept mark second, breaking ties by date. It takes the top
        // MaxCandidates, then re-sorts by date for display. For example, with 40 qualifying days
        // of which 12 are ◎, all 12 ◎ days plus the 18 earliest others are kept and listed in date
        // order.
        return candidates
            .OrderBy(c => c.Mark == "◎" ? 0 : 1).ThenBy(c => c.Date)
            .Take(MaxCandidates).OrderBy(c => c.Date).ToList();
    }

    private static void AddCoverPage(IDocumentContainer container, PdfReportContext ctx, TakujitsuReportPdfRequest request, int days, DateOnly toDate, int candidateCount, int recommendedCount)
    {
        var p = ctx.Palette;
        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, "目的別　吉日レポート", $"{request.Purpose}にむけた日取りの参考資料");

                column.Item().PaddingTop(20).Table(table =>
                {
                    table.ColumnsDefinition(columns => { columns.ConstantColumn(120); columns.RelativeColumn(); });
                    // The name row is left out entirely when no customer name was given. Every
                    // other row always appears.
                    if (!string.IsNullOrWhiteSpace(request.CustomerName)) PdfReportComponents.AddKeyValueRow(table, ctx, "お名前", $"{request.CustomerName} 様");
                    PdfReportComponents.AddKeyValueRow(table, ctx, "目的", request.Purpose);
                    PdfReportComponents.AddKeyValueRow(table, ctx, "対象期間", $"{request.FromDate:yyyy年M月d日} 〜 {toDate:yyyy年M月d日}（{days}日間）");
                    PdfReportComponents.AddKeyValueRow(table, ctx, "候補日", $"{candidateCount}件（うち◎○ {recommendedCount}件）");
                    // Reads the local clock when this page is built. This is a separate read from
                    // the timestamp in the file name.
                    PdfReportComponents.AddKeyValueRow(table, ctx, "作成日", DateTime.Now.ToString("yyyy年M月d日"));
                });

                column.Item().PaddingTop(20).Background(p.Washi).Border(1).BorderColor(p.Line).Padding(12).Text($"「{request.Purpose}」で重点的に読む惑星（鑑定文のテーマ別深掘りと同じ対応表）を「その日の支配星」として持つ日を、曜日（ヴァーラ）の支配星・ナクシャトラ（月の宿）の支配星の一致だけで機械的に抽出しています。本ソフトのムフールタ（本格的な吉日選定の専門体系）ではなく、既存のパンチャンガ値の提示にとどまる簡易な目安です。").FontSize(9.8f).LineHeight(1.6f);
            });
            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// Applied as the default text style of the candidate table, so every cell gets the same line
    /// height without repeating it per cell.
    /// </summary>
    private static readonly Func<QuestPDF.Infrastructure.TextStyle, QuestPDF.Infrastructure.TextStyle> CandidateTableTextStyle =
        x => x.LineHeight(1.3f);

    /// <summary>
    /// One table row. Mark and Reason come from the evaluator, and the other fields come from the
    /// day's panchanga.
    /// </summary>
    private sealed record CandidateRow(DateOnly Date, DayOfWeek Vara, string TithiName, Nakshatra Nakshatra, string Mark, string Reason);

    private static void AddCandidateListPage(IDocumentContainer container, PdfReportContext ctx, IReadOnlyList<CandidateRow> candidates)
    {
        var p = ctx.Palette;
        var jaJp = CultureInfo.GetCultureInfo("ja-JP");
        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, "候補日一覧", "日付・ティティ・ナクシャトラ・評価と、その根拠");
                // The breakdown line is printed even when the list is empty, where it reads 0 and
                // 0.
                column.Item().PaddingTop(8).Text($"内訳　◎ {candidates.Count(c => c.Mark == "◎")}日／○ {candidates.Count(c => c.Mark == "○")}日").FontSize(9.5f).FontColor(p.SubInk);
                // The early return only leaves the column lambda. The table and the footnote are
                // skipped, but the page footer below is still added.
                if (candidates.Count == 0)
                {
                    column.Item().PaddingTop(14).Background(p.Washi).Border(1).BorderColor(p.Line).Padding(12).Text("この期間には候補日が見つかりませんでした。開始日や期間を変えてお試しください。").FontSize(10).LineHeight(1.6f);
                    return;
                }

                column.Item().PaddingTop(10).DefaultTextStyle(CandidateTableTextStyle).Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        // Date and mark columns have fixed widths. The tithi, nakshatra and reason
                        // columns share the remaining width in the ratio 1 : 1.1 : 2.4.
                        columns.ConstantColumn(88);
                        columns.RelativeColumn();
                        columns.RelativeColumn(1.1f);
                        columns.ConstantColumn(26);
                        columns.RelativeColumn(2.4f);
                    });
                    // In QuestPDF, a table header repeats at the top of each page when the table
                    // overflows onto more pages.
                    table.Header(header =>
                    {
                        foreach (var name in new[] { "日付", "ティティ", "ナクシャトラ", "評価", "根拠" })
                        {
                            header.Cell().Background(p.Navy).Padding(4).Text(name).FontSize(8.8f).SemiBold().FontColor(QuestPDF.Helpers.Colors.White);
                        }
                    });

                    for (var i = 0; i < candidates.Count; i++)
                    {
                        var candidate = candidates[i];
                        // Odd-numbered rows get the palette's washi colour and even rows stay
                        // white, which alternates the shading.
                        var bg = i % 2 == 1 ? p.Washi : "#FFFFFF";
                        // Only ◎ gets the first colour. ○ and any other kept mark get the second.
                        var markColor = candidate.Mark == "◎" ? "#1F9D57" : "#2F77C7";
                        table.Cell().Background(bg).BorderBottom(0.6f).BorderColor(p.Line).Padding(3.5f).Text(candidate.Date.ToString("yyyy/M/d(ddd)", jaJp)).FontSize(8.6f);
                        table.Cell().Background(bg).BorderBottom(0.6f).BorderColor(p.Line).Padding(3.5f).Text(candidate.TithiName).FontSize(8f);
                        // Shows the nakshatra's kana name followed by its pada number.
                        table.Cell().Background(bg).BorderBottom(0.6f).BorderColor(p.Line).Padding(3.5f).Text($"{candidate.Nakshatra.JapaneseKana}第{candidate.Nakshatra.Pada}パダ").FontSize(8f);
                        table.Cell().Background(bg).BorderBottom(0.6f).BorderColor(p.Line).Padding(3.5f).Text(candidate.Mark).FontSize(10).Bold().FontColor(markColor);
                        table.Cell().Background(bg).BorderBottom(0.6f).BorderColor(p.Line).Padding(3.5f).Text(candidate.Reason).FontSize(8f);
                    }
                });
                column.Item().PaddingTop(8).Text("※ ◎○は曜日の支配星・ナクシャトラの支配星と、テーマ別深掘りが使う既存のカーラカ（自然的な意味的支配星）表との一致にもとづく評価です。").FontSize(8.6f).FontColor(p.SubInk);
            });
            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    private static void AddClosingPage(IDocumentContainer container, PdfReportContext ctx, TakujitsuReportPdfRequest request)
    {
        var p = ctx.Palette;
        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                // This page passes no subtitle to the heading.
                PdfReportComponents.AddHeading(column, ctx, "ご利用にあたって", null);
                column.Item().PaddingTop(12).Text($"本レポートは、{request.Purpose}にあたっての日取りをお考えいただく際の参考情報です。既存のパンチャンガ値（ティティ・曜日・ナクシャトラ）の提示にとどまる簡易な目安であり、ムフールタ（吉日選定の専門体系）による本格的な判定ではありません。結果を保証するものではなく、実際の日取りは、ご自身のご都合や関係者との調整を優先してお決めください。").FontSize(10.5f).LineHeight(1.65f);
                column.Item().PaddingTop(18).Text("免責事項").FontSize(11).SemiBold().FontColor(p.Enji);
                // Adds a fixed line about not copying the report after the profile's own
                // disclaimer.
                column.Item().PaddingTop(4).Text(ctx.Profile.Disclaimer + "\n・本書の内容を許可なく複製・転載することはご遠慮ください。").FontSize(9.5f).LineHeight(1.6f);
            });
            PdfReportComponents.AddFooter(page, ctx);
        });
    }
}
