/*
 * Turns a reading-report request into either a PDF file on disk or a list of PNG page images, and
 * both come from the same QuestPDF document. ExportAsync and RenderPagesAsync each validate the
 * request, register the bundled fonts and build a PdfReportContext, then call BuildDocument, which
 * picks one edition builder by request.Kind. The Standard and Lifetime editions build a list of
 * chapter descriptors, reorder or drop them using the optional layout store's settings, and add a
 * custom message page. The other editions use a fixed page sequence. Page builders pick rows out
 * of request.SummaryLines by their Group string and chart images out of request.ChartSvgs by fixed
 * index, and they skip a page when its SVG slot is absent or blank.
 */
using FortuneKit.Application.Operations;
using FortuneKit.Pdf;
using JyotishPro.Application.Operations;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace JyotishPro.Pdf;

/// <summary>
/// Implements both the exporter and the previewer over the same document builders, so a preview
/// shows the same pages the PDF would contain, apart from values read from the clock.
/// </summary>
public sealed class JyotishPdfReportExporter : IReadingReportExporter, IReadingReportPreviewer
{
    /// <summary>
    /// Optional. When it is null, LoadLayoutSettings returns null and every edition keeps its
    /// built-in chapter order with no custom chapter.
    /// </summary>
    private readonly IReportLayoutStore? _layoutStore;

    public JyotishPdfReportExporter(IReportLayoutStore? layoutStore = null)
    {
        _layoutStore = layoutStore;
    }

    /// <summary>
    /// Runs entirely synchronously and returns a task that is already complete. The token is
    /// checked only once, before the output directory is created, so cancelling after that point
    /// does not stop generation.
    /// </summary>
    public Task<ReportExportResultDto> ExportAsync(
        ReportExportRequest request,
        CancellationToken cancellationToken = default)
    {
        // Validation happens before any filesystem change, so a rejected request never creates the
        // output directory.
        if (string.IsNullOrWhiteSpace(request.CustomerName))
        {
            throw new ArgumentException("Customer name is required.", nameof(request));
        }

        if (string.IsNullOrWhiteSpace(request.OutputDirectory))
        {
            throw new ArgumentException("Output directory is required.", nameof(request));
        }

        cancellationToken.ThrowIfCancellationRequested();

        // The discard arm below maps Standard and any unlisted kind to the standard label, which
        // matches the default arm in BuildDocument, so the file name and message always agree with
        // the edition actually built.
        ReportExportKind requestedKind = request.Kind;

        // CreateDirectory does nothing when the directory already exists and creates any missing
        // parent directories otherwise.
        Directory.CreateDirectory(request.OutputDirectory);

        (string formLabel, string fileSuffix) = requestedKind switch
        {
            ReportExportKind.Summary => ("要約鑑定書", "要約版"),
            ReportExportKind.DashaTimeline => ("ダシャー年表鑑定書", "ダシャー年表"),
            ReportExportKind.Compatibility => ("相性鑑定書", "相性"),
            ReportExportKind.Lifetime => ("一生鑑定書", "一生鑑定書"),
            _ => ("標準鑑定書", "標準"),
        };
        // The name joins the customer name, a fixed label, the edition suffix and the local time
        // to the second. For example, a Summary export at 14:05:09 ends in
        // _要約版_yyyyMMdd_140509.pdf. Two exports for the same customer and kind within the same
        // second produce the same path.
        string fileName = PdfReportComponents.MakeSafeFileName(
            $"{request.CustomerName}_インド占星術鑑定_{fileSuffix}_{DateTime.Now:yyyyMMdd_HHmmss}.pdf");
        string filePath = Path.Combine(request.OutputDirectory, fileName);

        // Fonts are looked up under resources/fonts next to the application binaries, so the
        // bundled files must be deployed there. Registration comes before the document is built
        // because the pages refer to FontName through the context.
        PdfFonts.EnsureRegistered(
            FontName,
            Path.Combine(AppContext.BaseDirectory, "resources", "fonts"),
            BundledFontFiles);

        // A null profile falls back to the default branding profile. The two trailing strings are
        // the trial labels passed to the shared components along with IsTrial.
        PdfReportContext ctx = new(
            request.Profile ?? JyotishBranding.DefaultProfile,
            request.IsTrial,
            FontName,
            JyotishPremiumDesignThemes.Resolve(request.DesignThemeId),
            "体験版　SAMPLE",
            "【体験版・SAMPLE】 ");
        // Layout settings are read from the store on every call, so a changed chapter order takes
        // effect on the next export.
        Document doc = BuildDocument(request, ctx, LoadLayoutSettings());

        // The whole PDF is written to filePath in this single call.
        doc.GeneratePdf(filePath);

        // The reported size is read back from the file just written, and the message appends a PDF
        // note to the edition label chosen above.
        FileInfo info = new(filePath);
        return Task.FromResult(new ReportExportResultDto(
            filePath,
            info.Length,
            DateTimeOffset.Now,
            formLabel + "（PDF）を作成しました。"));
    }

    /// <summary>
    /// Null either when no store was supplied or when the store returns null. Both cases mean the
    /// default layout.
    /// </summary>
    private ReportLayoutSettings? LoadLayoutSettings()
    {
        return _layoutStore?.Load();
    }

    /// <summary>
    /// Builds the same document as ExportAsync but returns one PNG byte array per page instead of
    /// writing a file. Only the customer name is required here, because no output directory is used
    /// or created.
    /// </summary>
    public Task<IReadOnlyList<byte[]>> RenderPagesAsync(
        ReportExportRequest request,
        CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(request.CustomerName))
        {
            throw new ArgumentException("Customer name is required.", nameof(request));
        }

        cancellationToken.ThrowIfCancellationRequested();

        PdfFonts.EnsureRegistered(
            FontName,
            Path.Combine(AppContext.BaseDirectory, "resources", "fonts"),
            BundledFontFiles);

        PdfReportContext ctx = new(
            request.Profile ?? JyotishBranding.DefaultProfile,
            request.IsTrial,
            FontName,
            JyotishPremiumDesignThemes.Resolve(request.DesignThemeId),
            "体験版　SAMPLE",
            "【体験版・SAMPLE】 ");
        Document doc = BuildDocument(request, ctx, LoadLayoutSettings());

        // At 150 DPI each point of page size becomes 150/72 pixels, so a 595-point-wide page
        // renders about 1240 pixels wide.
        ImageGenerationSettings settings = new()
        {
            RasterDpi = 150,
            ImageFormat = ImageFormat.Png,
            ImageCompressionQuality = ImageCompressionQuality.High,
        };

        // ToList renders every page before returning, so the caller receives a fully materialised
        // list rather than a lazy sequence.
        IReadOnlyList<byte[]> pages = doc.GenerateImages(settings).ToList();
        return Task.FromResult(pages);
    }

    /// <summary>
    /// Only Standard and Lifetime receive the layout settings. Summary, DashaTimeline and
    /// Compatibility always use a fixed page order and never get the custom message page.
    /// </summary>
    private static Document BuildDocument(ReportExportRequest request, PdfReportContext ctx, ReportLayoutSettings? layoutSettings)
    {
        return request.Kind switch
        {
            ReportExportKind.Summary => BuildSummary(request, ctx),
            ReportExportKind.DashaTimeline => BuildDashaTimeline(request, ctx),
            ReportExportKind.Compatibility => BuildCompatibility(request, ctx),
            ReportExportKind.Lifetime => BuildLifetime(request, ctx, layoutSettings),
            _ => BuildStandard(request, ctx, layoutSettings),
        };
    }

    /// <summary>
    /// Returns all unchanged when there are no settings. Otherwise the settings decide the order:
    /// the first entry per key wins, disabled keys are dropped, unknown keys are ignored, and
    /// chapters never mentioned are appended in default order. Example: all = [a, b, c] and
    /// settings = [c on, a off, c off, x on] gives [c, b]. Here c is placed, a is marked seen and
    /// dropped, the second c is a duplicate, x matches nothing, and then b is appended.
    /// </summary>
    private static List<ChapterDescriptor> ApplyChapterLayout(
        List<ChapterDescriptor> all,
        IReadOnlyList<ReportChapterSetting>? settings)
    {
        if (settings is null || settings.Count == 0)
        {
            return all;
        }

        // ToDictionary throws on duplicate keys, so each descriptor list must keep its keys
        // unique.
        Dictionary<string, ChapterDescriptor> byKey = all.ToDictionary(static d => d.Key);
        HashSet<string> seen = new();
        List<ChapterDescriptor> ordered = new();

        foreach (ReportChapterSetting setting in settings)
        {
            // Add returns false for a key already seen, so a later duplicate entry has no effect,
            // even with a different Enabled value.
            if (!seen.Add(setting.Key))
            {
                continue;
            }

            // The key was already recorded in seen above. That is what stops a disabled chapter
            // from being re-added by the fallback loop below.
            if (!setting.Enabled)
            {
                continue;
            }

            if (byKey.TryGetValue(setting.Key, out ChapterDescriptor? descriptor))
            {
                ordered.Add(descriptor);
            }
        }

        // Any descriptor whose key never appears in the settings still appears, after the
        // configured ones, in the default list's order.
        foreach (ChapterDescriptor descriptor in all)
        {
            if (seen.Add(descriptor.Key))
            {
                ordered.Add(descriptor);
            }
        }

        return ordered;
    }

    /// <summary>
    /// The message page is added only when both the title and the body are non-blank after
    /// trimming; if either is empty, the page is skipped.
    /// </summary>
    private static void AppendCustomChapterIfPresent(IDocumentContainer container, PdfReportContext ctx, ReportLayoutSettings? layoutSettings)
    {
        if (layoutSettings is null)
        {
            return;
        }

        string title = (layoutSettings.CustomChapterTitle ?? "").Trim();
        string body = (layoutSettings.CustomChapterBody ?? "").Trim();
        if (title.Length == 0 || body.Length == 0)
        {
            return;
        }

        AddCustomChapterPage(container, ctx, title, body);
    }

    /// <summary>
    /// Page order is cover, then the reordered chapters, then the optional custom message page,
    /// then the closing page. The layout settings only move chapters between the cover and the
    /// closing page.
    /// </summary>
    private static Document BuildStandard(ReportExportRequest request, PdfReportContext ctx, ReportLayoutSettings? layoutSettings)
    {
        List<ChapterDescriptor> chapters = BuildStandardChapterDescriptors(request, ctx);
        List<ChapterDescriptor> ordered = ApplyChapterLayout(chapters, layoutSettings?.StandardChapters);

        return Document.Create(container =>
        {
            AddCoverPage(container, request, ctx, "標　準　鑑　定　書");
            // A chapter can add no page at all: the chart-based builders return early without
            // calling Page when their SVG slot is missing or blank.
            foreach (ChapterDescriptor descriptor in ordered)
            {
                descriptor.Render(container);
            }

            AppendCustomChapterIfPresent(container, ctx, layoutSettings);

            // The closing page receives the full reading text and the label for the overall
            // section.
            PdfReportComponents.AddClosingPage(container, ctx, request.ReadingText, "総論");
        });
    }

    /// <summary>
    /// Each descriptor captures request, ctx and the line list so rendering can wait until the
    /// container exists. A null SummaryLines becomes an empty array, so table chapters receive no
    /// rows rather than null.
    /// </summary>
    private static List<ChapterDescriptor> BuildStandardChapterDescriptors(ReportExportRequest request, PdfReportContext ctx)
    {
        IReadOnlyList<ReadingLineDto> lines = request.SummaryLines ?? Array.Empty<ReadingLineDto>();

        return new List<ChapterDescriptor>
        {
            new("overview", c => AddOverviewPage(c, request, ctx)),
            new("chart", c => AddChartPage(c, request, ctx, "命式盤", "命式（D1 ラーシ）とナヴァームシャ（D9）の併置")),
            new("graha", c => PdfReportComponents.AddGroupTablePage(c, ctx, "グラハ配置", "9グラハの在住ラーシ・度数・ナクシャトラ", lines, GrahaGroup)),
            new("dignity", c => PdfReportComponents.AddGroupTablePage(c, ctx, "品位（ディグニティ）", "高揚・定座・友好敵対などが示す星の強さ", lines, DignityGroup)),
            new("dasha-sadesati", c => PdfReportComponents.AddGroupTablePage(c, ctx, "ダシャーとサデサティ", "今の時期を支配する星と、土星の試練期の該当状況", lines, DashaStatusGroup, SadeSatiGroup)),
            new("dasha-gochara-overlay", c => AddDashaGocharaOverlayPage(c, request, ctx)),
            new("dasha-guide", c => PdfReportComponents.AddGroupTablePage(c, ctx, "ダシャー完全ガイド", "ヴィムショッタリ9惑星それぞれの標準期間・時期テーマと、6分野の深読み", lines, "ダシャー完全ガイド")),
            new("yoga", c => PdfReportComponents.AddGroupTablePage(c, ctx, "成立している主要ヨーガ", "命式に成立が認められた吉凶の組み合わせ", lines, YogaGroup)),
            new("yoga-guide", c => PdfReportComponents.AddGroupTablePage(c, ctx, "ヨーガ完全ガイド", "検出対象24種すべての成立条件と読み解き", lines, "ヨーガ完全ガイド")),
            new("domain-reading", c => PdfReportComponents.AddGroupTablePage(c, ctx, "領域リーディング", "12バーヴァ（ハウス）を人生領域へ整理した読み解き", lines, "領域リーディング")),
            new("narrative", c => PdfReportComponents.AddReadingNarrativePages(c, ctx, request.ReadingText, "鑑定本文", "九惑星とナクシャトラが照らす、あなたへの言葉", null)),
        };
    }

    /// <summary>
    /// Follows the same assembly pattern as BuildStandard, but uses the lifetime chapter set and
    /// its own LifetimeChapters setting list. Keys shared with the standard edition are therefore
    /// configured separately for each edition.
    /// </summary>
    private static Document BuildLifetime(ReportExportRequest request, PdfReportContext ctx, ReportLayoutSettings? layoutSettings)
    {
        List<ChapterDescriptor> chapters = BuildLifetimeChapterDescriptors(request, ctx);
        List<ChapterDescriptor> ordered = ApplyChapterLayout(chapters, layoutSettings?.LifetimeChapters);

        return Document.Create(container =>
        {
            AddCoverPage(container, request, ctx, "一生鑑定書　ダシャー生涯総展開");
            foreach (ChapterDescriptor descriptor in ordered)
            {
                descriptor.Render(container);
            }

            AppendCustomChapterIfPresent(container, ctx, layoutSettings);

            PdfReportComponents.AddClosingPage(container, ctx, request.ReadingText, "総論");
        });
    }

    /// <summary>
    /// Several keys here, such as dasha-guide and domain-reading, repeat standard-edition keys with
    /// identical pages. Key uniqueness only has to hold within this one list.
    /// </summary>
    private static List<ChapterDescriptor> BuildLifetimeChapterDescriptors(ReportExportRequest request, PdfReportContext ctx)
    {
        IReadOnlyList<ReadingLineDto> lines = request.SummaryLines ?? Array.Empty<ReadingLineDto>();

        return new List<ChapterDescriptor>
        {
            new("lifetime-overview", c => AddLifetimeOverviewPage(c, ctx, lines)),
            new("dasha-overview", c => PdfReportComponents.AddGroupTablePage(c, ctx, "ダシャー総覧", "出生から120歳までのマハーダシャー9期の年表", lines, "一生ダシャー総覧")),
            new("dasha-periods", c => AddLifetimeDashaPeriodsPage(c, ctx, lines)),
            new("dasha-deepdive", c => PdfReportComponents.AddGroupTablePage(c, ctx, "マハーダシャー期深読み", "各期の支配星が6分野に及ぼす傾向と、実際のMD-AD組み合わせの深読み", lines, "一生ダシャー期深読み")),
            new("sadesati-lifetime", c => PdfReportComponents.AddGroupTablePage(c, ctx, "サデサティ生涯一覧", "出生から100年間で該当するサデサティ期間の一覧（誕生日基準の年単位サンプリング）", lines, "一生サデサティ")),
            new("dasha-gochara-overlay", c => AddDashaGocharaOverlayPage(c, request, ctx)),
            new("dasha-guide", c => PdfReportComponents.AddGroupTablePage(c, ctx, "ダシャー完全ガイド", "ヴィムショッタリ9惑星それぞれの標準期間・時期テーマと、6分野の深読み", lines, "ダシャー完全ガイド")),
            new("yoga-guide", c => PdfReportComponents.AddGroupTablePage(c, ctx, "ヨーガ完全ガイド", "検出対象24種すべての成立条件と読み解き", lines, "ヨーガ完全ガイド")),
            new("domain-reading", c => PdfReportComponents.AddGroupTablePage(c, ctx, "領域リーディング", "12バーヴァ（ハウス）を人生領域へ整理した読み解き", lines, "領域リーディング")),
        };
    }

    /// <summary>
    /// Rendered through AddFactTable, so the page still appears with a placeholder row when no line
    /// has the lifetime-overview group.
    /// </summary>
    private static void AddLifetimeOverviewPage(IDocumentContainer container, PdfReportContext ctx, IReadOnlyList<ReadingLineDto> lines)
    {
        // The group is compared with ==, which is an exact ordinal string match.
        List<ReadingLineDto> rows = lines.Where(static l => l.Group == "一生見取り図").ToList();
        PdfPalette palette = ctx.Palette;

        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, "一生の見取り図", "ラグナ・月のナクシャトラ・主要ヨーガの要約");

                column.Item().PaddingTop(12).Element(e => AddFactTable(e, ctx, rows));

                column.Item()
                    .PaddingTop(18)
                    .Background(palette.Washi)
                    .Border(1)
                    .BorderColor(palette.Line)
                    .Padding(12)
                    .Text("この章は一生鑑定書全体の入口です。以降の「ダシャー総覧」「マハーダシャー各期」「サデサティ生涯一覧」で、出生から120歳（サデサティは100年間）までの時期区分を詳しく読み解きます。")
                    .FontSize(10.5f)
                    .LineHeight(1.5f);
            });

            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// Unlike most page builders, this returns without adding a page when no period rows exist.
    /// </summary>
    private static void AddLifetimeDashaPeriodsPage(IDocumentContainer container, PdfReportContext ctx, IReadOnlyList<ReadingLineDto> lines)
    {
        List<ReadingLineDto> periodLines = lines.Where(static l => l.Group == "一生ダシャー各期").ToList();
        if (periodLines.Count == 0)
        {
            return;
        }

        // Label に ':' を含まない行を新しい期間の開始とみなし、以降を同一期間の行として区切る
        List<List<ReadingLineDto>> periods = new();
        // Rows before the first label without a colon have no period yet. Because current is still
        // null, they are dropped. Example: labels [x:AD, P, P:配置, P:AD, Q] group as [[P, P:配置,
        // P:AD], [Q]]. Only the ASCII colon counts, so a full-width colon does not mark a sub-row.
        List<ReadingLineDto>? current = null;
        foreach (ReadingLineDto row in periodLines)
        {
            if (!row.Label.Contains(':'))
            {
                current = new List<ReadingLineDto>();
                periods.Add(current);
            }

            current?.Add(row);
        }

        PdfPalette palette = ctx.Palette;

        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, "マハーダシャー各期（全9期）", "各期の支配星の在住・品位・時期テーマ・アンタルダシャー内訳・関連ヨーガ");

                // All periods flow into one page definition's column, so QuestPDF continues onto
                // further physical pages as the boxes fill each page.
                foreach (List<ReadingLineDto> period in periods)
                {
                    if (period.Count == 0)
                    {
                        continue;
                    }

                    // The first row of each period is the one without a colon. It supplies the
                    // period title in Value and the subline in Note.
                    ReadingLineDto header = period[0];
                    // Sub-rows are matched by label suffix using ordinal comparison. Only the
                    // first placement, theme and yoga row is used, while every AD row becomes a
                    // table line.
                    ReadingLineDto? placement = period.FirstOrDefault(static r => r.Label.EndsWith(":配置", StringComparison.Ordinal));
                    ReadingLineDto? theme = period.FirstOrDefault(static r => r.Label.EndsWith(":テーマ", StringComparison.Ordinal));
                    List<ReadingLineDto> adRows = period.Where(static r => r.Label.EndsWith(":AD", StringComparison.Ordinal)).ToList();
                    ReadingLineDto? yogaRow = period.FirstOrDefault(static r => r.Label.EndsWith(":ヨーガ", StringComparison.Ordinal));

                    column.Item()
                        .PaddingTop(16)
                        .Background(palette.Washi)
                        .Border(1)
                        .BorderColor(palette.Line)
                        .Padding(12)
                        .Column(inner =>
                        {
                            inner.Item().Text(header.Value).FontSize(12.5f).SemiBold().FontColor(palette.Enji);
                            inner.Item().PaddingTop(2).Text(header.Note).FontSize(9.5f).FontColor(palette.Navy);

                            // The placement row is shown whenever it exists, even with a blank
                            // value, whereas the theme below also needs a non-blank value.
                            if (placement is not null)
                            {
                                inner.Item().PaddingTop(8).Row(row =>
                                {
                                    row.RelativeItem().Text("在住: " + placement.Value).FontSize(9.8f);
                                    row.RelativeItem().Text(placement.Note).FontSize(9.8f);
                                });
                            }

                            if (theme is not null && !string.IsNullOrWhiteSpace(theme.Value))
                            {
                                inner.Item().PaddingTop(6).Text(theme.Value).FontSize(9.8f).LineHeight(1.55f).FontColor(palette.Ink);
                            }

                            if (adRows.Count > 0)
                            {
                                inner.Item().PaddingTop(8).Text("アンタルダシャー内訳").FontSize(9.5f).SemiBold().FontColor(palette.Navy);
                                inner.Item().PaddingTop(2).Table(table =>
                                {
                                    table.ColumnsDefinition(columns =>
                                    {
                                        // A 60-point fixed column holds the AD value, and the note
                                        // fills the remaining width.
                                        columns.ConstantColumn(60);
                                        columns.RelativeColumn();
                                    });

                                    foreach (ReadingLineDto adRow in adRows)
                                    {
                                        table.Cell().BorderBottom(0.6f).BorderColor(palette.Line).Padding(3).Text(adRow.Value).FontSize(9);
                                        table.Cell().BorderBottom(0.6f).BorderColor(palette.Line).Padding(3).Text(adRow.Note).FontSize(9).FontColor(palette.Navy);
                                    }
                                });
                            }

                            if (yogaRow is not null)
                            {
                                inner.Item().PaddingTop(8).Text("関連ヨーガ").FontSize(9.5f).SemiBold().FontColor(palette.Navy);
                                inner.Item().PaddingTop(2).Text(yogaRow.Value).FontSize(9.5f).LineHeight(1.5f);
                            }
                        });
                }
            });

            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// The only caller passes a body that is already trimmed and non-blank.
    /// </summary>
    private static void AddCustomChapterPage(IDocumentContainer container, PdfReportContext ctx, string title, string body)
    {
        PdfPalette palette = ctx.Palette;

        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, title, "鑑定士からのメッセージ");

                // CRLF is normalised to LF first so Windows line breaks split into separate
                // paragraphs. Blank lines vanish and each remaining line is trimmed, so "A\r\n\r\n
                // B" yields two paragraphs, A and B, each with 14 points of space above it.
                string[] paragraphs = body.Replace("\r\n", "\n").Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                // Falls back to printing the body as a single block when splitting leaves no
                // paragraphs.
                if (paragraphs.Length == 0)
                {
                    column.Item()
                        .PaddingTop(14)
                        .Text(body)
                        .FontSize(10.2f)
                        .LineHeight(1.62f)
                        .FontColor(palette.Ink);
                }
                else
                {
                    foreach (string paragraph in paragraphs)
                    {
                        column.Item()
                            .PaddingTop(14)
                            .Text(paragraph)
                            .FontSize(10.2f)
                            .LineHeight(1.62f)
                            .FontColor(palette.Ink);
                    }
                }
            });

            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// Fixed order with no layout settings: cover, chart page (skipped without a D1 SVG), narrative
    /// with deep-dive sections removed and limited to the summary heading set, then closing. The
    /// closing page still receives the unfiltered reading text.
    /// </summary>
    private static Document BuildSummary(ReportExportRequest request, PdfReportContext ctx)
    {
        return Document.Create(container =>
        {
            AddCoverPage(container, request, ctx, "要　約　鑑　定　書");
            AddChartPage(container, request, ctx, "命式盤", "命式（D1 ラーシ）とナヴァームシャ（D9）の併置");
            PdfReportComponents.AddReadingNarrativePages(container, ctx, DeepDiveNarrativeFilter.RemoveDeepDiveSections(request.ReadingText), "占いの要点", "いま大切にしたい視点", PdfHeadingContract.SummaryOnlyHeadings);
            PdfReportComponents.AddClosingPage(container, ctx, request.ReadingText, "総論");
        });
    }

    /// <summary>
    /// The two table pages filter the same SummaryLines by different groups; the first combines
    /// basic facts and current-dasha rows on one page. The timeline chart page uses SVG slot 2 and
    /// is skipped without it.
    /// </summary>
    private static Document BuildDashaTimeline(ReportExportRequest request, PdfReportContext ctx)
    {
        return Document.Create(container =>
        {
            AddCoverPage(container, request, ctx, "ダ　シ　ャ　ー　人　生　年　表");
            PdfReportComponents.AddGroupTablePage(container, ctx, "命式とダシャーの概要", "ラグナ・月のナクシャトラと現在の支配星", request.SummaryLines ?? Array.Empty<ReadingLineDto>(), BasicFactsGroup, DashaStatusGroup);
            AddDashaTimelineChartPage(container, request, ctx);
            PdfReportComponents.AddGroupTablePage(container, ctx, "ダシャー全期間一覧", "出生から120歳までのマハーダシャー（必要に応じアンタルダシャー）", request.SummaryLines ?? Array.Empty<ReadingLineDto>(), DashaFullListGroup);
            PdfReportComponents.AddReadingNarrativePages(container, ctx, request.ReadingText, "鑑定本文", "いつ、何が来るのかを一望する", null);
            PdfReportComponents.AddClosingPage(container, ctx, request.ReadingText, "総論");
        });
    }

    /// <summary>
    /// The compatibility chart uses SVG slot 3. The closing page uses its own overall-findings
    /// label instead of the one the other editions share.
    /// </summary>
    private static Document BuildCompatibility(ReportExportRequest request, PdfReportContext ctx)
    {
        return Document.Create(container =>
        {
            AddCoverPage(container, request, ctx, "相　性　鑑　定　書");
            AddCompatibilityOverviewPage(container, request, ctx);
            PdfReportComponents.AddGroupTablePage(container, ctx, "アシュタクータ得点表", "グナ・ミラン36点法　8クータの内訳", request.SummaryLines ?? Array.Empty<ReadingLineDto>(), KutaGroup);
            AddCompatibilityChartPage(container, request, ctx);
            PdfReportComponents.AddReadingNarrativePages(container, ctx, request.ReadingText, "相性の読み解き", "お二人の命式が示す関係の傾向", null);
            PdfReportComponents.AddClosingPage(container, ctx, request.ReadingText, "総合所見");
        });
    }

    /// <summary>
    /// Every edition shares the same cover wording and differs only in the subtitle. The final null
    /// argument is passed through to the shared cover builder unchanged.
    /// </summary>
    private static void AddCoverPage(IDocumentContainer container, ReportExportRequest request, PdfReportContext ctx, string subtitle)
    {
        PdfReportComponents.AddClassicCoverPage(container, ctx,
            request.CustomerName,
            request.Theme,
            request.RuleSetName,
            new PdfReportComponents.ClassicCoverContent(
                MainTitle: "イ　ン　ド　占　星　術　鑑　定　書",
                Tagline: "―　九惑星とナクシャトラが照らす、いのちの物語　―",
                DeityLine: "梵",
                Subtitle: subtitle,
                FooterMessage: "本書はパラーシャラ系インド占星術（ジョーティッシュ）の伝統的な指標に基づく鑑定の参考資料です。"),
            null);
    }

    /// <summary>
    /// Mirrors the compatibility overview but lists the customer's details and basic-facts rows.
    /// </summary>
    private static void AddOverviewPage(IDocumentContainer container, ReportExportRequest request, PdfReportContext ctx)
    {
        PdfPalette palette = ctx.Palette;
        // A null SummaryLines makes Count null, so the pattern fails and an empty list is used.
        // AddFactTable then shows its placeholder row.
        List<ReadingLineDto> factRows = request.SummaryLines?.Count is > 0
            ? request.SummaryLines.Where(static l => string.Equals(l.Group, BasicFactsGroup, StringComparison.Ordinal)).ToList()
            : new List<ReadingLineDto>();

        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, "鑑定の概要", "出生データと採用流派");

                column.Item().PaddingTop(14).Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        columns.ConstantColumn(120);
                        columns.RelativeColumn();
                    });

                    PdfReportComponents.AddKeyValueRow(table, ctx, "お名前", request.CustomerName + " 様");
                    // A blank theme is replaced by a not-set marker so the row is never empty.
                    PdfReportComponents.AddKeyValueRow(table, ctx, "鑑定テーマ",
                        string.IsNullOrWhiteSpace(request.Theme) ? "（未設定）" : request.Theme);
                    PdfReportComponents.AddKeyValueRow(table, ctx, "採用流派", request.RuleSetName);
                    // The creation date comes from the local clock with no zero padding, so the
                    // fifth day of the third month prints as 3月5日.
                    PdfReportComponents.AddKeyValueRow(table, ctx, "作成日",
                        DateTime.Now.ToString("yyyy年M月d日"));
                });

                column.Item().PaddingTop(18).Text("命式の基本事実")
                    .FontSize(12).SemiBold().FontColor(palette.Navy);
                column.Item().PaddingTop(6).Element(e => AddFactTable(e, ctx, factRows));

                column.Item()
                    .PaddingTop(18)
                    .Background(palette.Washi)
                    .Border(1)
                    .BorderColor(palette.Line)
                    .Padding(12)
                    .Text("ジョーティッシュ（パラーシャラ系インド占星術）は、出生時の惑星配置をサイデリアル黄道帯で読み解く伝統的な占術です。ラグナ（上昇宮）とナクシャトラ（27宿）を基点に、ヴィムショッタリ・ダシャーによる人生の時期区分、分割図（ヴァルガ）による多面的な読み、品位や主要ヨーガの成立を重ね合わせて、命式全体の傾向を描き出します。本書では、実際に算出した命式データと採用した流派をそのまま掲載し、鑑定文とあわせてご確認いただけます。")
                    .FontSize(10.5f)
                    .LineHeight(1.5f);
            });

            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// Renders a three-column label/value/note table into an existing container. The overview,
    /// lifetime overview and compatibility overview pages all use it.
    /// </summary>
    private static void AddFactTable(IContainer container, PdfReportContext ctx, IReadOnlyList<ReadingLineDto> rows)
    {
        PdfPalette palette = ctx.Palette;

        container.Table(table =>
        {
            table.ColumnsDefinition(columns =>
            {
                // A 140-point label column; the value and note columns split the remaining width
                // equally.
                columns.ConstantColumn(140);
                columns.RelativeColumn();
                columns.RelativeColumn();
            });

            table.Header(header =>
            {
                foreach (string head in new[] { "項目", "結果", "補足" })
                {
                    header.Cell()
                        .Background(palette.Navy)
                        .Padding(5)
                        .Text(head)
                        .FontSize(9.5f)
                        .SemiBold()
                        .FontColor("#FFFFFF");
                }
            });

            // With no rows, a single cell spanning all three columns shows a placeholder, and
            // return leaves the table lambda before the data loop.
            if (rows.Count == 0)
            {
                table.Cell()
                    .ColumnSpan(3)
                    .BorderBottom(1)
                    .BorderColor(palette.Line)
                    .Padding(6)
                    .Text("該当データなし（鑑定実行後に出力されます）")
                    .FontSize(9.5f);
                return;
            }

            int zebraIndex = 0;
            foreach (ReadingLineDto row in rows)
            {
                // Striping applies only when the context enables premium inner pages. Rows 0, 2
                // and 4 stay white while rows 1, 3 and 5 get the washi colour; otherwise every row
                // is white.
                string background = ctx.PremiumInnerPages && zebraIndex % 2 == 1 ? palette.Washi : "#FFFFFF";
                table.Cell().Background(background).BorderBottom(1).BorderColor(palette.Line)
                    .Padding(5).Text(row.Label).FontSize(9.5f).SemiBold();
                table.Cell().Background(background).BorderBottom(1).BorderColor(palette.Line)
                    .Padding(5).Text(row.Value).FontSize(9.5f);
                table.Cell().Background(background).BorderBottom(1).BorderColor(palette.Line)
                    .Padding(5).Text(row.Note).FontSize(9).FontColor(palette.Navy);
                zebraIndex++;
            }
        });
    }

    /// <summary>
    /// Slot 0 (D1) must be non-blank or no page is added. Slot 1 (D9) is optional and, when
    /// present, sits beside it with a 12-point gap.
    /// </summary>
    private static void AddChartPage(IDocumentContainer container, ReportExportRequest request, PdfReportContext ctx, string heading, string subtitle)
    {
        IReadOnlyList<string>? svgs = request.ChartSvgs;
        if (svgs is null || svgs.Count == 0 || string.IsNullOrWhiteSpace(svgs[0]))
        {
            return;
        }

        PdfPalette palette = ctx.Palette;
        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, heading, subtitle);

                column.Item().PaddingTop(10).Row(row =>
                {
                    row.RelativeItem().Column(col =>
                    {
                        col.Item().Text("命式盤（D1 ラーシ）").FontSize(11).SemiBold().FontColor(palette.Navy);
                        col.Item().PaddingTop(4)
                            .Background(palette.Washi)
                            .Border(1)
                            .BorderColor(palette.Line)
                            .Padding(8)
                            .Svg(svgs[0]);
                    });

                    // When D9 is missing, the D1 chart alone takes the full row width because it
                    // is the only relative item.
                    if (svgs.Count > 1 && !string.IsNullOrWhiteSpace(svgs[1]))
                    {
                        row.ConstantItem(12);
                        row.RelativeItem().Column(col =>
                        {
                            col.Item().Text("ナヴァームシャ（D9）").FontSize(11).SemiBold().FontColor(palette.Navy);
                            col.Item().PaddingTop(4)
                                .Background(palette.Washi)
                                .Border(1)
                                .BorderColor(palette.Line)
                                .Padding(8)
                                .Svg(svgs[1]);
                        });
                    }
                });

                column.Item().PaddingTop(10).Text("※ 数字はハウス番号、略号は在住するグラハを示します（Su=太陽 Mo=月 Ma=火星 Me=水星 Ju=木星 Ve=金星 Sa=土星 Ra=ラーフ Ke=ケートゥ）。")
                    .FontSize(9).FontColor(palette.Navy);
            });

            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// Slot 2 holds the timeline SVG. Count &lt;= 2 means index 2 does not exist, so the check
    /// guards the index as well as blank content.
    /// </summary>
    private static void AddDashaTimelineChartPage(IDocumentContainer container, ReportExportRequest request, PdfReportContext ctx)
    {
        IReadOnlyList<string>? svgs = request.ChartSvgs;
        if (svgs is null || svgs.Count <= 2 || string.IsNullOrWhiteSpace(svgs[2]))
        {
            return;
        }

        PdfPalette palette = ctx.Palette;
        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, "ダシャー人生年表", "出生から120歳までのマハーダシャー・アンタルダシャーを一望する年表");

                // The image box is 480 points wide and centred within the column.
                column.Item().PaddingTop(10)
                    .Background(palette.Washi)
                    .Border(1)
                    .BorderColor(palette.Line)
                    .Padding(10)
                    .AlignCenter()
                    .Width(480)
                    .Svg(svgs[2]);

                column.Item().PaddingTop(10).Text("※ 現在の位置を示すマーカーの左右がこれまでとこれからの時期です。各区間はその期間を支配する星（マハーダシャー）を示します。")
                    .FontSize(9).FontColor(palette.Navy);
            });

            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// Slot 4 holds the overlay SVG. Without it the page is skipped even if supplementary rows
    /// exist. The page is reachable from both the Standard and Lifetime chapter lists under the
    /// same key.
    /// </summary>
    private static void AddDashaGocharaOverlayPage(IDocumentContainer container, ReportExportRequest request, PdfReportContext ctx)
    {
        IReadOnlyList<string>? svgs = request.ChartSvgs;
        if (svgs is null || svgs.Count <= 4 || string.IsNullOrWhiteSpace(svgs[4]))
        {
            return;
        }

        PdfPalette palette = ctx.Palette;
        // Rows are selected by an inline group name, compared with == as an exact ordinal match.
        List<ReadingLineDto> rows = (request.SummaryLines ?? Array.Empty<ReadingLineDto>()).Where(static l => l.Group == "ダシャーゴーチャラ重ね年表").ToList();

        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, "ダシャー×ゴーチャラ重ね年表", "マハーダシャーの帯に、サデサティ期間と土星ゴーチャラの傾向を重ねた独自の可視化");

                column.Item().PaddingTop(10)
                    .Background(palette.Washi)
                    .Border(1)
                    .BorderColor(palette.Line)
                    .Padding(10)
                    .AlignCenter()
                    .Width(480)
                    .Svg(svgs[4]);

                // The supplementary table is omitted when no rows match. It prints only Label and
                // Value, never Note, and stripes rows by the same premium rule as AddFactTable.
                if (rows.Count > 0)
                {
                    column.Item().PaddingTop(16).Text("補足").FontSize(11).SemiBold().FontColor(palette.Navy);
                    column.Item().PaddingTop(6).Table(table =>
                    {
                        table.ColumnsDefinition(columns =>
                        {
                            columns.ConstantColumn(150);
                            columns.RelativeColumn();
                        });

                        int zebraIndex = 0;
                        foreach (ReadingLineDto row in rows)
                        {
                            string background = ctx.PremiumInnerPages && zebraIndex % 2 == 1 ? palette.Washi : "#FFFFFF";
                            table.Cell().Background(background).BorderBottom(1).BorderColor(palette.Line)
                                .Padding(5).Text(row.Label).FontSize(9.5f).SemiBold();
                            table.Cell().Background(background).BorderBottom(1).BorderColor(palette.Line)
                                .Padding(5).Text(row.Value).FontSize(9.5f);
                            zebraIndex++;
                        }
                    });
                }
            });

            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// Mirrors AddOverviewPage but takes its rows from CompatibilityGroup and shows only the fact
    /// table and an explanatory note.
    /// </summary>
    private static void AddCompatibilityOverviewPage(IDocumentContainer container, ReportExportRequest request, PdfReportContext ctx)
    {
        PdfPalette palette = ctx.Palette;
        List<ReadingLineDto> factRows = request.SummaryLines?.Count is > 0
            ? request.SummaryLines.Where(static l => string.Equals(l.Group, CompatibilityGroup, StringComparison.Ordinal)).ToList()
            : new List<ReadingLineDto>();

        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, "相性鑑定の概要", "お二人の命式から読むアシュタクータ（グナ・ミラン）");

                column.Item().PaddingTop(14).Element(e => AddFactTable(e, ctx, factRows));

                column.Item()
                    .PaddingTop(18)
                    .Background(palette.Washi)
                    .Border(1)
                    .BorderColor(palette.Line)
                    .Padding(12)
                    .Text("アシュタクータ（グナ・ミラン36点法）は、お二人の月のナクシャトラ・ラーシなどをもとに8つの観点から相性の傾向を数値化する、インド占星術の伝統的な指標です。マンガル・ドーシャ（火星の障り）の該当有無もあわせて紹介します。優劣や結婚の可否を断定するものではなく、対話や理解を深めるための参考としてお使いください。")
                    .FontSize(10.5f)
                    .LineHeight(1.5f);
            });

            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// Slot 3 holds the compatibility SVG, drawn centred at 440 points wide. Without it, no page is
    /// added.
    /// </summary>
    private static void AddCompatibilityChartPage(IDocumentContainer container, ReportExportRequest request, PdfReportContext ctx)
    {
        IReadOnlyList<string>? svgs = request.ChartSvgs;
        if (svgs is null || svgs.Count <= 3 || string.IsNullOrWhiteSpace(svgs[3]))
        {
            return;
        }

        PdfPalette palette = ctx.Palette;
        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);
            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, "相性図", "8クータの得点比率と合計点");

                column.Item().PaddingTop(10)
                    .Background(palette.Washi)
                    .Border(1)
                    .BorderColor(palette.Line)
                    .Padding(10)
                    .AlignCenter()
                    .Width(440)
                    .Svg(svgs[3]);
            });

            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// The family name under which the bundled files are registered. The context passes it on to
    /// every page.
    /// </summary>
    private const string FontName = "JyotishMincho";
    private const bool IsPremiumBuild = true;

    /// <summary>
    /// Group names are compared exactly against ReadingLineDto.Group, so they must match the Group
    /// strings in SummaryLines character for character. Several other group names are written
    /// inline where they are used.
    /// </summary>
    private const string BasicFactsGroup = "命式";
    private const string GrahaGroup = "グラハ";
    private const string DignityGroup = "品位";
    private const string DashaStatusGroup = "ダシャー現況";
    private const string SadeSatiGroup = "サデサティ";
    private const string YogaGroup = "ヨーガ";
    private const string DashaFullListGroup = "ダシャー全期";
    private const string CompatibilityGroup = "相性";
    private const string KutaGroup = "クータ";

    /// <summary>
    /// Files expected in resources/fonts under the application base directory, all registered
    /// together under FontName.
    /// </summary>
    private static readonly string[] BundledFontFiles =
    {
        "ShipporiMincho-Medium.ttf",
        "ShipporiMincho-SemiBold.ttf",
        "ShipporiMincho-Bold.ttf",
    };

    /// <summary>
    /// Pairs a key, matched against ReportChapterSetting.Key, with a deferred render action. This
    /// lets a chapter list be built, reordered and filtered before any page is added to the
    /// container.
    /// </summary>
    private sealed record ChapterDescriptor(string Key, Action<IDocumentContainer> Render);
}
