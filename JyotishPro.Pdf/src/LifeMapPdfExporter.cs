/*
 * Builds a two-page yearly theme outlook PDF for one client and saves it to the requested folder.
 * Export checks the request, registers the bundled fonts and builds a shared report context, then
 * has ThemeScoreCalculator rate every theme for every sorted year, plus an optional compatibility
 * row from two readings. AddCoverPage and AddGridPage both draw from that context and from the
 * year step found by DetectUniformStep. Bad input throws ArgumentException, while render or save
 * failures come back as a result with an empty path and a message.
 */
using FortuneKit.Pdf;
using JyotishPro.Application.Operations;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Services;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace JyotishPro.Pdf;

// テーマ別ライフマップ（総合運・金運・健康体調・恋愛結婚・仕事転職・住まい移動×年）の一覧 PDF。
// 表紙と、テーマ×年の強さを記号（・ / ○ / ◎ / △）で示す一覧表の 2 部構成。
// 強さはプレビューと同じ ThemeScoreCalculator で求め、詳しい根拠はアプリの画面側で確認する。
public sealed class LifeMapPdfExporter : ILifeMapPdfExporter
{
    /// <summary>
    /// Neither field is used here directly; both are passed to ThemeScoreCalculator for the
    /// personal and compatibility scores.
    /// </summary>
    private readonly IJyotishEngine _engine;
    private readonly IJyotishMasterProvider _master;

    /// <summary>
    /// These files are loaded from resources/fonts under the application base directory and
    /// registered under FontName, which the report context then uses for all text.
    /// </summary>
    private static readonly string[] BundledFontFiles =
    {
        "ShipporiMincho-Medium.ttf",
        "ShipporiMincho-SemiBold.ttf",
        "ShipporiMincho-Bold.ttf"
    };
    private const string FontName = "JyotishMincho";
    private const bool IsPremiumBuild = true;

    public LifeMapPdfExporter(IJyotishEngine engine, IJyotishMasterProvider master)
    {
        _engine = engine;
        _master = master;
    }

    /// <summary>
    /// The name and folder checks run first; the year check runs only after the folder is created
    /// and the fonts are registered. An exception thrown while the compatibility row is computed
    /// (e.g. a repeated year) or the document is composed or rendered is caught and returned as a
    /// failure result, not thrown.
    /// </summary>
    public LifeMapPdfResult Export(LifeMapPdfRequest request)
    {
        if (string.IsNullOrWhiteSpace(request.CustomerName))
        {
            throw new ArgumentException("Customer name is required.", nameof(request));
        }

        if (string.IsNullOrWhiteSpace(request.OutputDirectory))
        {
            throw new ArgumentException("Output directory is required.", nameof(request));
        }

        // The directory is created before rendering so that the later WriteAllBytes has a target;
        // an existing directory is left as is.
        Directory.CreateDirectory(request.OutputDirectory);
        PdfFonts.EnsureRegistered(
            FontName,
            Path.Combine(AppContext.BaseDirectory, "resources", "fonts"),
            BundledFontFiles);
        // When no profile is given, the default branding profile is used; the two Japanese strings
        // are the trial watermark and the trial title prefix used when IsTrial is set.
        var ctx = new PdfReportContext(
            request.Profile ?? JyotishBranding.DefaultProfile,
            request.IsTrial,
            FontName,
            JyotishPremiumDesignThemes.Resolve(request.DesignThemeId),
            "体験版\u3000SAMPLE",
            "【体験版・SAMPLE】 ");
        var personReading = request.PersonReading;

        if (request.Years == null || request.Years.Count <= 0)
        {
            throw new ArgumentException("Years must contain at least one year.", nameof(request));
        }

        // Sorting makes yearList[0] and yearList[^1] the first and last years shown, and gives
        // DetectUniformStep its differences in ascending order. Duplicate years are kept.
        var yearList = request.Years.OrderBy(y => y).ToList();

        var yearStep = DetectUniformStep(yearList);
        // The grid later finds each cell with First on theme and year, so this list must hold one
        // entry for every theme and year pair.
        var scores = ThemeScoreCalculator.Compute(_engine, _master, personReading, yearList);

        byte[] bytes;
        try
        {
            // 比較対象が読まれている場合のみ「相性」行を 1 行追加する。
            var compatibilityRow = default(IReadOnlyList<ThemeYearScore>);
            var compatibilityRowLabel = default(string);
            // Both readings must be present; a missing display name falls back to 本人 for A or 相手 for
            // B.
            if (request.CompatibilityReadingA != null && request.CompatibilityReadingB != null)
            {
                var nameA = string.IsNullOrWhiteSpace(request.CompatibilityNameA) ? "本人" : request.CompatibilityNameA;
                var nameB = string.IsNullOrWhiteSpace(request.CompatibilityNameB) ? "相手" : request.CompatibilityNameB;
                compatibilityRow = ThemeScoreCalculator.ComputeCompatibilityOverlap(
                    _engine,
                    _master,
                    request.CompatibilityReadingA,
                    nameA,
                    request.CompatibilityReadingB,
                    nameB,
                    yearList);
                // Only the partner's name B goes into the row label.
                compatibilityRowLabel = $"相性（{nameB}様）";
            }

            bytes = Document.Create(container =>
            {
                AddCoverPage(container, ctx, request, yearList, yearStep);
                AddGridPage(container, ctx, request, yearList, scores, compatibilityRow, compatibilityRowLabel, yearStep);
            }).GeneratePdf();
        }
        catch (Exception ex)
        {
            // A failure reports an empty path with zero size and zero pages; the message gives the
            // year count because a table too wide for one page is the failure it suggests.
            return new LifeMapPdfResult("", 0, 0, DateTimeOffset.Now,
                $"テーマ別ライフマップPDFの作成に失敗しました（対象期間が{yearList.Count}点あり、表がページに収まらない可能性があります。年数を減らして再度お試しください）。詳細: {ex.Message}");
        }

        // The local timestamp is precise only to the second, so two exports for the same customer
        // within one second get the same name, and WriteAllBytes overwrites the first file.
        var fileName = PdfReportComponents.MakeSafeFileName(
            $"{request.CustomerName}_{DateTime.Now:yyyyMMdd_HHmmss}_テーマ別ライフマップ.pdf");
        var filePath = Path.Combine(request.OutputDirectory, fileName);
        try
        {
            File.WriteAllBytes(filePath, bytes);
        }
        catch (Exception ex)
        {
            // A partly written file is removed before the failure result is returned;
            // TryDeletePartialFile never throws, so this path always returns.
            TryDeletePartialFile(filePath);
            return new LifeMapPdfResult("", 0, 0, DateTimeOffset.Now,
                $"テーマ別ライフマップPDFの保存に失敗しました。詳細: {ex.Message}");
        }
        // The page count and size are read back from the saved file, not from the bytes in memory.
        var pageCount = PdfPageCounter.Count(filePath);
        var length = new FileInfo(filePath).Length;
        return new LifeMapPdfResult(
            filePath,
            length,
            pageCount,
            DateTimeOffset.Now,
            $"テーマ別ライフマップ（{yearList[0]}〜{yearList[^1]}年）を作成しました。");
    }

    /// <summary>
    /// Best-effort cleanup: every exception, including one from File.Exists or File.Delete, is
    /// swallowed.
    /// </summary>
    private static void TryDeletePartialFile(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch
        {
        }
    }

    private static void AddCoverPage(
        IDocumentContainer container, PdfReportContext ctx, LifeMapPdfRequest request, IReadOnlyList<int> years, int? yearStep)
    {
        var p = ctx.Palette;
        var suffix = HeadingSuffix(yearStep);
        // Example: years 2026, 2028 and 2030 give step 2 and the text （3点・2年刻み）. Years 2026 to
        // 2029 give a null step, so the text is （4年間） and the suffix is empty.
        var periodDetail = yearStep != null
            ? $"（{years.Count}点・{yearStep}年刻み）"
            : $"（{years.Count}年間）";
        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, "テーマ別ライフマップ", $"{years[0]}〜{years[^1]}年{suffix}　総合運・金運・健康体調・恋愛結婚・仕事転職・住まい移動の一覧");
                column.Item().PaddingTop(20).AlignCenter().Text(request.CustomerName + "　様")
                    .FontSize(20).Bold().FontColor(p.Navy);
                column.Item().PaddingTop(20).AlignCenter().Width(220).LineHorizontal(0.8f).LineColor(p.Gold);
                column.Item().PaddingTop(18).Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        // The key column is fixed at 160 points and the value column takes the
                        // remaining width.
                        columns.ConstantColumn(160);
                        columns.RelativeColumn();
                    });
                    PdfReportComponents.AddKeyValueRow(table, ctx, "対象期間", $"{years[0]}〜{years[^1]}年{periodDetail}");
                    PdfReportComponents.AddKeyValueRow(table, ctx, "掲載テーマ", "総合運・金運・健康体調・恋愛結婚・仕事転職・住まい移動");
                    PdfReportComponents.AddKeyValueRow(table, ctx, "記号の見方", "・平常　○やや強まる　◎強まる　△整えたい時期");
                    // The creation date comes from the local clock at render time, separately from
                    // the timestamp in the file name.
                    PdfReportComponents.AddKeyValueRow(table, ctx, "作成日", DateTime.Now.ToString("yyyy年M月d日"));
                });
                column.Item().PaddingTop(16).Background(p.Washi).Border(1).BorderColor(p.Line).Padding(12)
                    .Text("この一覧は、マハーダシャー・アンタルダシャーの支配星がテーマごとの室（バーヴァ）と結びついているか、ゴーチャラ・サデサティが重なっているかどうかだけから作った、年ごとの目安です。流れの目安であり、出来事を断定するものではありません。")
                    .FontSize(9.6f).LineHeight(1.65f);
            });
            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// Draws one fixed 76-point label column plus one equal relative column per year, so each added
    /// year narrows every cell. The subtitle appears only when the years have a uniform step above
    /// one.
    /// </summary>
    private static void AddGridPage(
        IDocumentContainer container,
        PdfReportContext ctx,
        LifeMapPdfRequest request,
        IReadOnlyList<int> years,
        IReadOnlyList<ThemeYearScore> scores,
        IReadOnlyList<ThemeYearScore>? compatibilityRow,
        string? compatibilityRowLabel,
        int? yearStep)
    {
        var p = ctx.Palette;
        var suffix = HeadingSuffix(yearStep);
        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, "テーマ×年の一覧表",
                    suffix.Length > 0 ? $"{years[0]}〜{years[^1]}年{suffix}" : null);

                // The table handler sets this flag while the column is being built, and the note
                // at the end reads it afterwards, so the note must stay below the table.
                var hasAnyAllNormalRow = false;
                // ShowEntire keeps the whole table on one page; if too many rows or years make it
                // too tall, layout fails and Export returns its failure message.
                column.Item().PaddingTop(8).ShowEntire().Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        columns.ConstantColumn(76);
                        foreach (var _ in years)
                        {
                            columns.RelativeColumn();
                        }
                    });

                    table.Header(header =>
                    {
                        header.Cell().Background(p.Navy).Padding(3)
                            .Text("テーマ").FontSize(7.6f).FontColor(QuestPDF.Helpers.Colors.White).SemiBold();
                        foreach (var year in years)
                        {
                            header.Cell().Background(p.Navy).Padding(3).AlignCenter()
                                .Text($"{year}年").FontSize(7.4f).FontColor(QuestPDF.Helpers.Colors.White);
                        }
                    });

                    foreach (var (theme, rowIndex) in ThemeScoreCalculator.AllThemes.Select((t, i) => (t, i)))
                    {
                        // Stripes alternate by theme index, so the first row is white and every
                        // second row is washi.
                        var background = rowIndex % 2 == 1 ? p.Washi : "#FFFFFF";
                        var label = ThemeScoreCalculator.DisplayName(theme);
                        // Collected in sorted year order only to decide the ※ mark; First throws
                        // when a pair is missing, and Export catches that.
                        var rowScores = years.Select(y => scores.First(s => s.Theme == theme && s.Year == y)).ToList();
                        var isAllNormal = ThemeScoreCalculator.IsAllNormal(rowScores);
                        if (isAllNormal)
                        {
                            hasAnyAllNormalRow = true;
                        }
                        // 平常だけの行は末尾に「※」（表の下の注記で意味を説明する）。
                        table.Cell()
                            .Background(background)
                            .BorderBottom(0.6f)
                            .BorderColor(p.Line)
                            .Padding(4)
                            .Text(isAllNormal ? label + "※" : label)
                            .FontSize(8)
                            .SemiBold()
                            .FontColor(p.Navy);

                        foreach (var year in years)
                        {
                            // Each cell searches the whole score list again, so the work grows
                            // with themes times years times the number of scores.
                            var score = scores.First(s => s.Theme == theme && s.Year == year);
                            table.Cell()
                                .Background(background)
                                .BorderBottom(0.6f)
                                .BorderColor(p.Line)
                                .Padding(3)
                                .AlignCenter()
                                .Text(SymbolFor(score.Level))
                                .FontSize(10)
                                .Bold()
                                .FontColor(score.Level == ThemeScoreCalculator.LevelAdjust ? p.Enji : p.Navy);
                        }
                    }

                    // 相性行（相性が読まれている場合のみ。最下行に上罫線で区切って置く）。
                    if (compatibilityRow != null && compatibilityRow.Count > 0 && compatibilityRowLabel != null)
                    {
                        // ToDictionary needs unique years; a duplicate year throws
                        // ArgumentException, which Export reports as a failure.
                        var byYear = compatibilityRow.ToDictionary(s => s.Year);
                        // This row sits at index AllThemes.Count, so the stripe pattern continues:
                        // with six themes the index is 6, which is even, so the row is white.
                        var background = ThemeScoreCalculator.AllThemes.Count % 2 == 1 ? p.Washi : "#FFFFFF";
                        table.Cell()
                            .Background(background)
                            .BorderTop(1.2f)
                            .BorderBottom(0.6f)
                            .BorderColor(p.Line)
                            .Padding(4)
                            .Text(compatibilityRowLabel)
                            .FontSize(7.6f)
                            .SemiBold()
                            .FontColor(p.Navy);

                        foreach (var year in years)
                        {
                            // A year with no compatibility score shows the normal dot in navy.
                            var hasScore = byYear.TryGetValue(year, out var score);
                            table.Cell()
                                .Background(background)
                                .BorderTop(1.2f)
                                .BorderBottom(0.6f)
                                .BorderColor(p.Line)
                                .Padding(3)
                                .AlignCenter()
                                .Text(hasScore ? SymbolFor(score!.Level) : "・")
                                .FontSize(10)
                                .Bold()
                                .FontColor(hasScore && score!.Level == ThemeScoreCalculator.LevelAdjust ? p.Enji : p.Navy);
                        }
                    }
                });

                column.Item().PaddingTop(10).Text("各セルの詳しい根拠は、本アプリの「テーマ別ライフマップ」画面でセルを選ぶとご覧いただけます。")
                    .FontSize(8.4f).FontColor(p.SubInk);
                if (hasAnyAllNormalRow)
                {
                    column.Item().PaddingTop(4).Text("※ 印のテーマは、この期間に大きな動きが見られません。")
                        .FontSize(8.4f).FontColor(p.SubInk);
                }
                column.Item().PaddingTop(6).Text("流れの目安であり、出来事を断定するものではありません。")
                    .FontSize(8.4f).Italic().FontColor(p.SubInk);
            });
            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// Level 0, a negative value or anything above 3 falls to the normal dot.
    /// </summary>
    private static string SymbolFor(int level)
    {
        return level switch
        {
            ThemeScoreCalculator.LevelRising => "○",
            ThemeScoreCalculator.LevelStrong => "◎",
            ThemeScoreCalculator.LevelAdjust => "△",
            _ => "・"
        };
    }

    // 年の並びが 2 年以上の等間隔なら、その間隔を返す。等間隔でない並びは null。
    private static int? DetectUniformStep(IReadOnlyList<int> years)
    {
        // A single year has no step, so the cover shows （1年間） and no suffix.
        if (years.Count < 2)
        {
            return null;
        }

        // The first gap sets the step and every later gap must match it. For example, 2026, 2029,
        // 2032 returns 3, while 2026, 2027, 2030 fails at the third year and returns null.
        // Repeated years give a step of 0, which the final check turns into null.
        var step = years[1] - years[0];
        for (var i = 2; i < years.Count; i++)
        {
            if (years[i] - years[i - 1] != step)
            {
                return null;
            }
        }

        // 連続した年（例: 2026/2027/2028/2029）は見出しに添えない。
        return step > 1 ? step : null;
    }

    /// <summary>
    /// This is empty for consecutive or irregular years, which is what AddGridPage checks before
    /// adding a subtitle.
    /// </summary>
    private static string HeadingSuffix(int? yearStep)
    {
        return yearStep == null ? "" : $"（{yearStep}年刻み）";
    }
}
