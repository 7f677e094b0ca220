/*
 * Builds a two-page PDF for one theme over a set of years and saves it under a timestamped name in
 * the requested folder. Export validates the request, sorts the years and scores each one for the
 * theme through ThemeScoreCalculator. It also picks a "current" year and builds the client's house
 * profile, then passes these into AddCoverPage and AddDetailPage inside one QuestPDF document.
 * Layout failures and write failures both come back as a result with an empty path and a message
 * instead of an exception. A successful save reports the file's size, page count and year range.
 */
using System.Linq;
using FortuneKit.Pdf;
using JyotishPro.Application.Operations;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Services;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace JyotishPro.Pdf;

/// <summary>
/// テーマ別ライフマップ（個別）PDF。
/// 「今年の位置」一画面＋年別の表で構成し、ファイル名にはテーマ名を含める。
/// </summary>
public sealed class ThemeDetailPdfExporter : IThemeDetailPdfExporter
{
    private IJyotishEngine _engine;

    private IJyotishMasterProvider _master;

    /// <summary>
    /// Must match the family name passed to PdfFonts.EnsureRegistered, since the same name goes
    /// into the report context for text rendering.
    /// </summary>
    private const string FontName = "JyotishMincho";

    private const bool IsPremiumBuild = true;

    public ThemeDetailPdfExporter(IJyotishEngine engine, IJyotishMasterProvider master)
    {
        _engine = engine;
        _master = master;
    }

    /// <summary>
    /// Throws only for a blank customer name, a blank output directory or an empty year list.
    /// Rendering and saving errors are returned as a result with an empty path, zero length and
    /// zero pages.
    /// </summary>
    public ThemeDetailPdfResult Export(ThemeDetailPdfRequest request)
    {
        if (string.IsNullOrWhiteSpace(request.CustomerName))
        {
            throw new System.ArgumentException("Customer name is required.", "request");
        }
        if (string.IsNullOrWhiteSpace(request.OutputDirectory))
        {
            throw new System.ArgumentException("Output directory is required.", "request");
        }
        System.IO.Directory.CreateDirectory(request.OutputDirectory);
        // Fonts are loaded from resources/fonts next to the running binaries, so those files must
        // be deployed alongside the application.
        PdfFonts.EnsureRegistered(FontName, System.IO.Path.Combine(System.AppContext.BaseDirectory, "resources", "fonts"), BundledFontFiles);
        // A null profile falls back to the default branding, and the design theme id is resolved
        // to a palette used by every page component.
        PdfReportContext ctx = new PdfReportContext(request.Profile ?? JyotishBranding.DefaultProfile, request.IsTrial, FontName, JyotishPremiumDesignThemes.Resolve(request.DesignThemeId), "体験版　SAMPLE", "【体験版・SAMPLE】 ");
        JyotishReading person = request.PersonReading;
        ThemeKind theme = request.Theme;
        if (request.Years == null || request.Years.Count <= 0)
        {
            throw new System.ArgumentException("Years must contain at least one year.", "request");
        }
        // Years are sorted ascending so that the first and last entries give the range shown in
        // headings and in the success message.
        System.Collections.Generic.List<int> yearList = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(request.Years, (int y) => y));
        // A step is only reported for evenly spaced years more than one apart, and it then appears
        // in headings as a suffix.
        int? yearStep = DetectUniformStep(yearList);
        // Keyed by year so both pages can look up each listed year. Every year in yearList must
        // have a score here, or the page builders' indexer lookups throw.
        System.Collections.Generic.Dictionary<int, ThemeYearScore> scores = System.Linq.Enumerable.ToDictionary(ThemeScoreCalculator.Compute(_engine, _master, person, yearList, new System.Collections.Generic.List<ThemeKind> { theme }), (ThemeYearScore s) => s.Year);
        ThemeScoreCalculator.ThemeProfile profile = ThemeScoreCalculator.BuildProfile(person, _master, theme);
        int nowYear = System.DateTime.Now.Year;
        // If the real current year is outside the requested list, the earliest requested year
        // stands in as the "current" year on the cover. For example, years 2030 and 2035 requested
        // in 2026 give 2030.
        int currentYear = yearList.Contains(nowYear) ? nowYear : yearList[0];
        // The current year is scored in a call of its own. It always comes from yearList, so it
        // matches the table row for that year.
        ThemeYearScore currentScore = System.Linq.Enumerable.First(ThemeScoreCalculator.Compute(_engine, _master, person, new System.Collections.Generic.List<int> { currentYear }, new System.Collections.Generic.List<ThemeKind> { theme }));
        byte[] pdfBytes;
        try
        {
            // Both pages are defined inside a single Create call and rendered to bytes in memory,
            // so nothing touches disk unless layout succeeds.
            pdfBytes = Document.Create(delegate(IDocumentContainer container)
            {
                AddCoverPage(container, ctx, request, yearList, scores, currentYear, currentScore, yearStep);
                AddDetailPage(container, ctx, request, yearList, scores, profile, yearStep);
            }).GeneratePdf();
        }
        catch (System.Exception ex)
        {
            // The failure message names the number of years because the detail table is marked
            // ShowEntire. QuestPDF fails when such content cannot fit on one page, so long year
            // lists are the expected cause.
            return new ThemeDetailPdfResult("", 0L, 0, System.DateTimeOffset.Now, $"{ThemeScoreCalculator.DisplayName(theme)}PDFの作成に失敗しました（対象期間が{yearList.Count}点あり、表がページに収まらない可能性があります。年数を減らして再度お試しください）。詳細: {ex.Message}");
        }
        // The timestamp down to the second keeps repeated exports for the same customer and theme
        // from overwriting each other.
        string fileName = PdfReportComponents.MakeSafeFileName($"{request.CustomerName}_{System.DateTime.Now:yyyyMMdd_HHmmss}_{ThemeScoreCalculator.DisplayName(theme)}.pdf");
        string path = System.IO.Path.Combine(request.OutputDirectory, fileName);
        try
        {
            System.IO.File.WriteAllBytes(path, pdfBytes);
        }
        catch (System.Exception ex)
        {
            // Removes anything WriteAllBytes left behind before reporting the failure, so no
            // truncated PDF remains in the folder.
            TryDeletePartialFile(path);
            return new ThemeDetailPdfResult("", 0L, 0, System.DateTimeOffset.Now, ThemeScoreCalculator.DisplayName(theme) + "PDFの保存に失敗しました。詳細: " + ex.Message);
        }
        // The page count is read back from the saved file, not from the rendered layout.
        int pageCount = PdfPageCounter.Count(path);
        long length = new System.IO.FileInfo(path).Length;
        return new ThemeDetailPdfResult(path, length, pageCount, System.DateTimeOffset.Now, ThemeScoreCalculator.DisplayName(theme) + $"（{yearList[0]}〜{yearList[yearList.Count - 1]}年）を作成しました。");
    }

    /// <summary>
    /// The cover shows the customer, three key rows (current year, next strong year, next year to
    /// take care) and the current year's reasons. It ends with the theme disclaimer.
    /// </summary>
    private static void AddCoverPage(IDocumentContainer container, PdfReportContext ctx, ThemeDetailPdfRequest request, System.Collections.Generic.IReadOnlyList<int> years, System.Collections.Generic.IReadOnlyDictionary<int, ThemeYearScore> scores, int currentYear, ThemeYearScore currentScore, int? yearStep)
    {
        PdfPalette p = ctx.Palette;
        string themeLabel = ThemeScoreCalculator.DisplayName(request.Theme);
        int thisYear = System.DateTime.Now.Year;
        // Only years from the real current year onward count, and the earliest match wins. Casting
        // to int? makes FirstOrDefault return null rather than 0 when nothing matches. If every
        // listed year is past, both rows read "none in this period".
        int? nextRising = System.Linq.Enumerable.FirstOrDefault(from y in years
            where y >= thisYear && scores[y].Level is ThemeScoreCalculator.LevelRising or ThemeScoreCalculator.LevelStrong
            orderby y select (int?)y);
        // Level 3 is the "take care" level. The same forward-only, earliest-first rule as the
        // rising year applies.
        int? nextAdjust = System.Linq.Enumerable.FirstOrDefault(from y in years
            where y >= thisYear && scores[y].Level == ThemeScoreCalculator.LevelAdjust
            orderby y select (int?)y);
        container.Page(delegate(PageDescriptor page)
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(delegate(ColumnDescriptor column)
            {
                PdfReportComponents.AddHeading(column, ctx, themeLabel, $"{years[0]}〜{years[years.Count - 1]}年{HeadingSuffix(yearStep)}　テーマ別ライフマップ（個別）");
                column.Item().PaddingTop(16f).AlignCenter().Text(request.CustomerName + "　様")
                    .FontSize(20f)
                    .Bold()
                    .FontColor(p.Navy);
                column.Item().PaddingTop(16f).AlignCenter().Width(220f).LineHorizontal(0.8f)
                    .LineColor(p.Gold);
                column.Item().PaddingTop(16f).Text("要点")
                    .FontSize(11f)
                    .SemiBold()
                    .FontColor(p.Navy);
                column.Item().PaddingTop(6f).Table(delegate(TableDescriptor table)
                {
                    table.ColumnsDefinition(delegate(TableColumnsDefinitionDescriptor columns)
                    {
                        columns.ConstantColumn(120f);
                        columns.RelativeColumn();
                    });
                    PdfReportComponents.AddKeyValueRow(table, ctx, "今年の位置", $"{currentYear}年　{LabelFor(currentScore.Level)}");
                    PdfReportComponents.AddKeyValueRow(table, ctx, "次に強まる年", nextRising.HasValue ? $"{nextRising}年　{LabelFor(scores[nextRising.Value].Level)}" : "この期間にはありません");
                    PdfReportComponents.AddKeyValueRow(table, ctx, "整えたい年", nextAdjust.HasValue ? $"{nextAdjust}年" : "この期間にはありません");
                });
                // The notice is added when ThemeScoreCalculator reports every scored year as
                // normal, meaning the table below holds no movement.
                if (ThemeScoreCalculator.IsAllNormal(System.Linq.Enumerable.ToList(scores.Values)))
                {
                    column.Item().PaddingTop(10f).Text(ThemeScoreCalculator.NoMovementNoticeText(themeLabel))
                        .FontSize(9.6f)
                        .FontColor(p.SubInk);
                }
                column.Item().PaddingTop(14f).Text("今年の根拠")
                    .FontSize(10.5f)
                    .SemiBold()
                    .FontColor(p.Navy);
                column.Item().PaddingTop(4f).Text(currentScore.ReasonText).FontSize(9.6f).LineHeight(1.6f);
                string extra = ExtraDisclaimerFor(request.Theme);
                // A theme-specific note, when there is one, is placed above the general
                // disclaimer. Themes without one show only the general line.
                string disclaimer = (string.IsNullOrEmpty(extra) ? "流れの目安であり、出来事を断定するものではありません。" : (extra + "\n流れの目安であり、出来事を断定するものではありません。"));
                column.Item().PaddingTop(16f).Background(p.Washi).Border(1f)
                    .BorderColor(p.Line)
                    .Padding(12f)
                    .Text(disclaimer)
                    .FontSize(9.4f)
                    .LineHeight(1.6f);
            });
            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// The detail page lists every requested year with its level and reasons, then the rising and
    /// take-care years, then the client's house profile for the theme.
    /// </summary>
    private static void AddDetailPage(IDocumentContainer container, PdfReportContext ctx, ThemeDetailPdfRequest request, System.Collections.Generic.IReadOnlyList<int> years, System.Collections.Generic.IReadOnlyDictionary<int, ThemeYearScore> scores, ThemeScoreCalculator.ThemeProfile profile, int? yearStep)
    {
        PdfPalette p = ctx.Palette;
        int thisYear = System.DateTime.Now.Year;
        // Unlike the cover, these lists include past years, because they summarise the whole
        // requested range.
        System.Collections.Generic.List<int> rising = System.Linq.Enumerable.ToList(from y in years
            where scores[y].Level is ThemeScoreCalculator.LevelRising or ThemeScoreCalculator.LevelStrong select y);
        System.Collections.Generic.List<int> adjust = System.Linq.Enumerable.ToList(from y in years
            where scores[y].Level == ThemeScoreCalculator.LevelAdjust select y);
        string suffix = HeadingSuffix(yearStep);
        container.Page(delegate(PageDescriptor page)
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(delegate(ColumnDescriptor column)
            {
                // The range subtitle appears only for stepped year lists. Consecutive or irregular
                // lists get a heading without a subtitle.
                PdfReportComponents.AddHeading(column, ctx, "年別の一覧と、この方の型", (suffix.Length <= 0) ? null : $"{years[0]}〜{years[years.Count - 1]}年{suffix}");
                // ShowEntire keeps the table on a single page, so a long year list makes rendering
                // fail instead of splitting.
                column.Item().PaddingTop(6f).ShowEntire().Table(delegate(TableDescriptor table)
                {
                    table.ColumnsDefinition(delegate(TableColumnsDefinitionDescriptor columns)
                    {
                        columns.ConstantColumn(48f);
                        columns.ConstantColumn(56f);
                        columns.RelativeColumn();
                    });
                    table.Header(delegate(TableCellDescriptor header)
                    {
                        foreach (string item in new string[3] { "年", "位置", "根拠" })
                        {
                            header.Cell().Background(p.Navy).Padding(3.5f)
                                .Text(item)
                                .FontSize(8.2f)
                                .SemiBold()
                                .FontColor(Colors.White);
                        }
                    });
                    for (int i = 0; i < years.Count; i++)
                    {
                        int year = years[i];
                        ThemeYearScore row = scores[year];
                        // Odd rows are striped with the palette background so the rows stay
                        // readable.
                        string stripe = ((i % 2 == 1) ? p.Washi : "#FFFFFF");
                        // Compared with the real current year, not the cover's fallback year, so
                        // no row is highlighted when the real year is not listed.
                        bool highlight = year == thisYear;
                        table.Cell().Background(highlight ? "#F2EEDE" : stripe).BorderBottom(0.6f)
                            .BorderColor(p.Line)
                            .Padding(3.2f)
                            .Text($"{year}年")
                            .FontSize(8f);
                        table.Cell().Background(highlight ? "#F2EEDE" : stripe).BorderBottom(0.6f)
                            .BorderColor(p.Line)
                            .Padding(3.2f)
                            .Text(LabelFor(row.Level))
                            .FontSize(8f)
                            .SemiBold()
                            .FontColor((row.Level == ThemeScoreCalculator.LevelAdjust) ? p.Enji : p.Navy);
                        table.Cell().Background(highlight ? "#F2EEDE" : stripe).BorderBottom(0.6f)
                            .BorderColor(p.Line)
                            .Padding(3.2f)
                            .Text(row.ReasonText)
                            .FontSize(7.6f);
                    }
                });
                // Years are joined with a middle dot, for example "2027年・2030年".
                string adjustText = ((adjust.Count == 0) ? "この期間にはありません" : string.Join("・", adjust.Select((int y) => $"{y}年")));
                column.Item().PaddingTop(4f).Text("強まる年：" + ((rising.Count == 0) ? "この期間にはありません" : string.Join("・", rising.Select((int y) => $"{y}年"))) + "　／　" + "整えたい年：" + adjustText)
                    .FontSize(8.2f)
                    .FontColor(p.SubInk);
                column.Item().PaddingTop(16f).Text("この方の型")
                    .FontSize(11f)
                    .SemiBold()
                    .FontColor(p.Navy);
                // ShowEntire keeps the house, occupant and lord lines together with the summary
                // box on one page.
                column.Item().PaddingTop(6f).ShowEntire().Column(delegate(ColumnDescriptor box)
                {
                    box.Item().Text("関わる室：" + profile.HouseLabel).FontSize(9.6f);
                    box.Item().PaddingTop(3f).Text("在住惑星：" + profile.OccupantsText)
                        .FontSize(9.6f);
                    box.Item().PaddingTop(3f).Text("室主：" + profile.LordText).FontSize(9.6f);
                    box.Item().PaddingTop(8f).Background(p.Washi).Border(0.8f)
                        .BorderColor(p.Line)
                        .Padding(10f)
                        .Text(profile.SummaryText)
                        .FontSize(9.6f)
                        .LineHeight(1.6f);
                });
                // Repeated here so the theme note also appears beside the table, not only on the
                // cover.
                string extraDisclaimer = ExtraDisclaimerFor(request.Theme);
                if (!string.IsNullOrEmpty(extraDisclaimer))
                {
                    column.Item().PaddingTop(14f).Text(extraDisclaimer)
                        .FontSize(8.6f)
                        .FontColor(p.SubInk)
                        .LineHeight(1.5f);
                }
                column.Item().PaddingTop(4f).Text("流れの目安であり、出来事を断定するものではありません。")
                    .FontSize(8.6f)
                    .Italic()
                    .FontColor(p.SubInk);
            });
            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// Health, Relationship and Moving themes get extra wording that limits what the reading claims. Every
    /// other theme returns an empty string, which callers treat as no extra note.
    /// </summary>
    private static string ExtraDisclaimerFor(ThemeKind theme) => theme switch
    {
        ThemeKind.Health => "体調を整えたい年・生活で気をつけたい傾向の目安です。病名・体の部位・発症時期を示すものではありません。",
        ThemeKind.Relationship => "関係が動きやすい年の目安です。婚期・出産の時期を断定するものではありません。",
        ThemeKind.Moving => "住まい・移動の動きが出やすい時期の目安です。インド占星術では方位までは判定しません（方位が出せるのは九星気学です）。",
        _ => "",
    };

    /// <summary>
    /// Levels 1 and 2 count as rising and 3 as take care throughout this class. Any other value,
    /// including 0, is shown as normal.
    /// </summary>
    private static string LabelFor(int level) => level switch
    {
        ThemeScoreCalculator.LevelRising => "やや強まる",
        ThemeScoreCalculator.LevelStrong => "強まる",
        ThemeScoreCalculator.LevelAdjust => "整えたい時期",
        _ => "平常",
    };

    /// <summary>
    /// Exceptions from the delete are swallowed so that cleanup never replaces the save error that
    /// is being reported.
    /// </summary>
    private static void TryDeletePartialFile(string path)
    {
        try
        {
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Returns the gap only when every adjacent pair of sorted years differs by the same amount and
    /// that amount exceeds 1. For example, 2020, 2023 and 2026 give 3, while 2020, 2022 and 2025
    /// give null. Consecutive years give a step of 1 and also return null, as do duplicate years
    /// (step 0) and lists with fewer than two years.
    /// </summary>
    private static int? DetectUniformStep(System.Collections.Generic.IReadOnlyList<int> years)
    {
        if (years.Count < 2)
        {
            return null;
        }
        int step = years[1] - years[0];
        for (int i = 2; i < years.Count; i++)
        {
            if (years[i] - years[i - 1] != step)
            {
                return null;
            }
        }
        if (step <= 1)
        {
            return null;
        }
        return step;
    }

    /// <summary>
    /// Produces an empty string when there is no step, and callers test its length to decide
    /// whether to show the range subtitle.
    /// </summary>
    private static string HeadingSuffix(int? yearStep)
    {
        if (!yearStep.HasValue)
        {
            return "";
        }
        return $"（{yearStep}年刻み）";
    }

    /// <summary>
    /// These are the font files handed to the registration call in Export. They must exist under
    /// resources/fonts.
    /// </summary>
    private static readonly string[] BundledFontFiles = new string[3] { "ShipporiMincho-Medium.ttf", "ShipporiMincho-SemiBold.ttf", "ShipporiMincho-Bold.ttf" };
}
