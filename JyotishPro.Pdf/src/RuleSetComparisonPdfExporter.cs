/*
 * Builds a multi-page PDF that compares one customer's results across several rule-set entries,
 * always measured against the first entry as the baseline. Export checks the request, makes sure
 * the output folder and the bundled font exist, and builds one PdfReportContext that every page
 * shares. It then composes the cover, comparison, explanation and closing sections in a fixed
 * order, writes the file, and reads back its page count and size. Each page builder follows the
 * same pattern: ConfigurePage, a content column with a heading, a table with a navy header and
 * zebra-striped rows, then a footer. A difference is found by ordinal string comparison with the
 * baseline's label and is shown with the DiffHighlight background and Enji text.
 */
using FortuneKit.Pdf;
using JyotishPro.Application.Operations;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace JyotishPro.Pdf;

/// <summary>
/// 計算軸ルールセット（流派）比較レポートを PDF で出力する（<see cref="IRuleSetComparisonPdfExporter"/> の実装）。
/// </summary>
public sealed class RuleSetComparisonPdfExporter : IRuleSetComparisonPdfExporter
{
    /// <summary>
    /// Family name under which PdfFonts registers the bundled files; the same name goes into the
    /// context, so registration and text styling must use this one constant.
    /// </summary>
    private const string FontName = "JyotishMincho";
    private const bool IsPremiumBuild = true;
    /// <summary>
    /// Background that replaces the zebra stripe wherever a value differs from the baseline, so a
    /// differing row or cell loses its alternating colour.
    /// </summary>
    private const string DiffHighlight = "#F6DE9E";
    private static readonly string[] BundledFontFiles =
    [
        "ShipporiMincho-Medium.ttf",
        "ShipporiMincho-SemiBold.ttf",
        "ShipporiMincho-Bold.ttf"
    ];

    /// <summary>
    /// Throws ArgumentException for a blank customer name, a blank output directory or an empty
    /// entry list, checked in that order. On success, returns the written file's path, size in
    /// bytes, page count, creation time and a summary message.
    /// </summary>
    public RuleSetComparisonPdfResult Export(RuleSetComparisonPdfRequest request)
    {
        if (string.IsNullOrWhiteSpace(request.CustomerName))
        {
            throw new ArgumentException("Customer name is required.", nameof(request));
        }

        if (string.IsNullOrWhiteSpace(request.OutputDirectory))
        {
            throw new ArgumentException("Output directory is required.", nameof(request));
        }

        // Every page reads entries[0] as the baseline, so this check is what keeps that index
        // valid.
        if (request.Entries.Count == 0)
        {
            throw new ArgumentException("At least one ruleset entry is required.", nameof(request));
        }

        // Succeeds without change when the folder already exists and creates missing parent
        // folders, so the later write has a target.
        Directory.CreateDirectory(request.OutputDirectory);
        // Must run before the document is generated, because every page's text style names
        // FontName; the font files are looked up under resources/fonts beside the application's
        // base directory.
        PdfFonts.EnsureRegistered(
            FontName,
            Path.Combine(AppContext.BaseDirectory, "resources", "fonts"),
            BundledFontFiles);

        // A null profile falls back to the default branding; its Disclaimer is what the closing
        // page prints.
        var profile = request.Profile ?? JyotishBranding.DefaultProfile;
        var theme = JyotishPremiumDesignThemes.Resolve(request.DesignThemeId);
        // One context is shared by all pages, so palette, font, theme and trial settings stay the
        // same throughout the document.
        var ctx = new PdfReportContext(
            profile,
            request.IsTrial,
            FontName,
            theme,
            sampleWatermarkText: "体験版　SAMPLE",
            trialPrefix: "【体験版・SAMPLE】 ");

        // The first entry is the baseline for every comparison, so its own row never highlights,
        // because it always equals itself.
        IReadOnlyList<RuleSetComparisonBuilder.Entry> entries = request.Entries;
        RuleSetComparisonBuilder.Entry baseline = entries[0];

        // The order of these calls is the page order. Each call adds one page section, and a long
        // table can flow onto further physical pages.
        var doc = Document.Create(container =>
        {
            AddCoverPage(container, ctx, request, baseline);
            AddLagnaMoonSunPage(container, ctx, entries, baseline);
            AddPlanetGridPage(container, ctx, entries, baseline);
            AddDashaPage(container, ctx, entries, baseline);
            AddExplanationPage(container, ctx, entries, baseline);
            AddClosingPage(container, ctx, request);
        });

        // The timestamp is only second-precise, so two exports for the same customer within the
        // same second produce the same file name.
        var fileName = PdfReportComponents.MakeSafeFileName(
            $"{request.CustomerName}_{DateTime.Now:yyyyMMdd_HHmmss}_流派比較レポート.pdf");

        var path = Path.Combine(request.OutputDirectory, fileName);
        doc.GeneratePdf(path);

        // Counted from the written file, not assumed to be six, because any section can span
        // several physical pages.
        int pageCount = PdfPageCounter.Count(path);
        long size = new FileInfo(path).Length;

        // The creation time is read again here, after generation, so it can differ slightly from
        // the timestamp in the file name.
        return new RuleSetComparisonPdfResult(
            path,
            size,
            pageCount,
            DateTimeOffset.Now,
            $"流派比較レポート（{entries.Count}流派）を作成しました。");
    }

    /// <summary>
    /// Cover section: a key/value summary of the customer, entry count, baseline and creation date,
    /// then a numbered table listing every entry's axis summary and description.
    /// </summary>
    private static void AddCoverPage(
        IDocumentContainer container,
        PdfReportContext ctx,
        RuleSetComparisonPdfRequest request,
        RuleSetComparisonBuilder.Entry baseline)
    {
        var p = ctx.Palette;

        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);

            page.Content().Column(column =>
            {
                // request.Entries is the same list Export passes to the other pages as entries, so
                // the counts shown always agree.
                PdfReportComponents.AddHeading(column, ctx, "流派比較レポート", $"{request.CustomerName} 様　同一の出生日時・出生地を{request.Entries.Count}流派で計算した監査資料");

                column.Item().PaddingTop(16).Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        columns.ConstantColumn(120);
                        columns.RelativeColumn();
                    });

                    PdfReportComponents.AddKeyValueRow(table, ctx, "お名前", request.CustomerName + " 様");
                    PdfReportComponents.AddKeyValueRow(table, ctx, "比較する流派の数", $"{request.Entries.Count} 流派");
                    PdfReportComponents.AddKeyValueRow(table, ctx, "比較の基準", baseline.DisplayName);
                    // A separate DateTime.Now call from the file-name timestamp, so the two can
                    // fall on different days if generation runs across midnight.
                    PdfReportComponents.AddKeyValueRow(table, ctx, "作成日", DateTime.Now.ToString("yyyy年M月d日"));
                });

                column.Item().PaddingTop(10).Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        // A fixed 28-point number column; the other three columns share the
                        // remaining width in the ratio 1.1 : 1.5 : 2.2.
                        columns.ConstantColumn(28);   // No
                        columns.RelativeColumn(1.1f); // 流派名
                        columns.RelativeColumn(1.5f); // 計算条件
                        columns.RelativeColumn(2.2f); // 特徴
                    });

                    table.Header(header =>
                    {
                        foreach (string cell in new[] { "No", "流派名", "計算条件", "特徴" })
                        {
                            header.Cell().Background(p.Navy).Padding(5)
                                .Text(cell).FontColor(Colors.White).FontSize(8.8f).SemiBold();
                        }
                    });

                    for (int index = 0; index < request.Entries.Count; index++)
                    {
                        RuleSetComparisonBuilder.Entry entry = request.Entries[index];
                        // Zebra striping: odd indexes get Washi and even ones white, so the first
                        // row (the baseline) is white, the second Washi, and so on.
                        string bg = index % 2 == 1 ? p.Washi : "#FFFFFF";

                        // Numbering is one-based, so index 0 prints "1".
                        table.Cell().Background(bg).BorderBottom(0.7f).BorderColor(p.Line).Padding(4)
                            .Text((index + 1).ToString()).FontSize(8.6f);

                        table.Cell().Background(bg).BorderBottom(0.7f).BorderColor(p.Line).Padding(4)
                            .Text(entry.DisplayName).FontSize(9f).SemiBold().FontColor(p.Navy);

                        table.Cell().Background(bg).BorderBottom(0.7f).BorderColor(p.Line).Padding(4)
                            .Text(entry.AxisSummary).FontSize(7.8f).FontColor(p.SubInk);

                        table.Cell().Background(bg).BorderBottom(0.7f).BorderColor(p.Line).Padding(4)
                            .Text(entry.Description).FontSize(7.8f).FontColor(p.SubInk);
                    }
                });

                column.Item().PaddingTop(14).Background(p.Washi).Border(1).BorderColor(p.Line).Padding(12)
                    .Text(
                        "本レポートは、同じ出生日時・出生地を複数の流派（アヤナームシャ・チャート様式等の計算条件のプリセット）で計算し、" +
                        "結果の違いを比べるための監査資料です。どの流派が優れているかを示すものではなく、各流派が前提とする計算条件の違いを" +
                        "ご確認いただくためのものです。")
                    .FontSize(9.6f).LineHeight(1.6f);
            });

            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// Lagna, moon and sun section: each of the three value cells is compared with the baseline on
    /// its own, so one row can mix highlighted and plain cells.
    /// </summary>
    private static void AddLagnaMoonSunPage(
        IDocumentContainer container,
        PdfReportContext ctx,
        IReadOnlyList<RuleSetComparisonBuilder.Entry> entries,
        RuleSetComparisonBuilder.Entry baseline)
    {
        var p = ctx.Palette;

        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);

            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, "比較表　ラグナ・月・太陽", $"基準＝{baseline.DisplayName}。基準と異なるセルを淡色でハイライトしています");

                column.Item().PaddingTop(10).DefaultTextStyle(x => x.LineHeight(1.3f)).Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        columns.RelativeColumn(1.2f); // 流派
                        columns.RelativeColumn(1.3f); // ラグナ
                        columns.RelativeColumn(1.5f); // 月
                        columns.RelativeColumn(1.5f); // 太陽
                    });

                    table.Header(header =>
                    {
                        foreach (string cell in new[] { "流派", "ラグナ", "月", "太陽" })
                        {
                            header.Cell().Background(p.Navy).Padding(5)
                                .Text(cell).FontColor(Colors.White).FontSize(8.6f).SemiBold();
                        }
                    });

                    for (int index = 0; index < entries.Count; index++)
                    {
                        RuleSetComparisonBuilder.Entry entry = entries[index];
                        string bg = index % 2 == 1 ? p.Washi : "#FFFFFF";

                        table.Cell().Background(bg).BorderBottom(0.7f).BorderColor(p.Line).Padding(5)
                            .Text(entry.DisplayName).FontSize(9f).SemiBold().FontColor(p.Navy);

                        // Ordinal string inequality, so any difference in the label text,
                        // including wording or spacing, counts as a difference.
                        Cell(table, p, bg, entry.LagnaLabel, isDiff: entry.LagnaLabel != baseline.LagnaLabel);
                        Cell(table, p, bg, entry.MoonLabel, isDiff: entry.MoonLabel != baseline.MoonLabel);
                        Cell(table, p, bg, entry.SunLabel, isDiff: entry.SunLabel != baseline.SunLabel);
                    }
                });

                // Explanatory note placed under the table.
                column.Item().PaddingTop(10).Text(
                        "※ アヤナームシャ（ラーヒリ/ラーマン/KP）の違いが、ラグナ・惑星のサイデリアル黄経のずれとして現れます。" +
                        "チャート様式（北インド式/南インド式）の違いは表示形式のみで、計算結果自体は変わりません。")
                    .FontSize(8.4f).FontColor(p.SubInk);
            });

            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// Planet section: all nine placements come as one combined label per entry, so a change in a
    /// single planet highlights that whole row, name cell included.
    /// </summary>
    private static void AddPlanetGridPage(
        IDocumentContainer container,
        PdfReportContext ctx,
        IReadOnlyList<RuleSetComparisonBuilder.Entry> entries,
        RuleSetComparisonBuilder.Entry baseline)
    {
        var p = ctx.Palette;

        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);

            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, "比較表　9惑星の在住ラーシ一覧", $"基準＝{baseline.DisplayName}。基準と異なる流派の行を淡色でハイライトしています");

                column.Item().PaddingTop(10).Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        columns.RelativeColumn(1.1f); // 流派
                        columns.RelativeColumn(3.4f); // 太陽／月／…
                    });

                    table.Header(header =>
                    {
                        foreach (string cell in new[] { "流派", "太陽／月／火星／水星／木星／金星／土星／ラーフ／ケートゥ" })
                        {
                            header.Cell().Background(p.Navy).Padding(5)
                                .Text(cell).FontColor(Colors.White).FontSize(8.4f).SemiBold();
                        }
                    });

                    for (int index = 0; index < entries.Count; index++)
                    {
                        RuleSetComparisonBuilder.Entry entry = entries[index];
                        // Whole-row comparison, unlike the per-cell Cell helper used on the other
                        // comparison pages.
                        bool isDiff = entry.PlanetGridLabel != baseline.PlanetGridLabel;
                        // For example, a differing entry at index 1 gets DiffHighlight instead of
                        // Washi, and a matching entry at index 2 stays white.
                        string bg = isDiff ? DiffHighlight : (index % 2 == 1 ? p.Washi : "#FFFFFF");

                        table.Cell().Background(bg).BorderBottom(0.7f).BorderColor(p.Line).Padding(5)
                            .Text(entry.DisplayName).FontSize(8.8f).SemiBold().FontColor(p.Navy);

                        table.Cell().Background(bg).BorderBottom(0.7f).BorderColor(p.Line).Padding(5)
                            .Text(entry.PlanetGridLabel).FontSize(7.6f).FontColor(isDiff ? p.Enji : p.Ink);
                    }
                });
            });

            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// Dasha section: only the first maha-dasha label is compared with the baseline; the current
    /// period and the difference memo are always printed without highlighting.
    /// </summary>
    private static void AddDashaPage(
        IDocumentContainer container,
        PdfReportContext ctx,
        IReadOnlyList<RuleSetComparisonBuilder.Entry> entries,
        RuleSetComparisonBuilder.Entry baseline)
    {
        var p = ctx.Palette;

        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);

            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, "比較表　ダシャー開始・差分メモ", $"基準＝{baseline.DisplayName}");

                column.Item().PaddingTop(10).DefaultTextStyle(x => x.LineHeight(1.3f)).Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        columns.RelativeColumn(1.1f); // 流派
                        columns.RelativeColumn(1.6f); // 最初のマハーダシャー
                        columns.RelativeColumn(1.1f); // 現行マハーダシャー
                        columns.RelativeColumn(2.0f); // 差分メモ
                    });

                    table.Header(header =>
                    {
                        foreach (string cell in new[] { "流派", "最初のマハーダシャー", "現行マハーダシャー", "差分メモ" })
                        {
                            header.Cell().Background(p.Navy).Padding(5)
                                .Text(cell).FontColor(Colors.White).FontSize(8.6f).SemiBold();
                        }
                    });

                    for (int index = 0; index < entries.Count; index++)
                    {
                        RuleSetComparisonBuilder.Entry entry = entries[index];
                        string bg = index % 2 == 1 ? p.Washi : "#FFFFFF";

                        table.Cell().Background(bg).BorderBottom(0.7f).BorderColor(p.Line).Padding(5)
                            .Text(entry.DisplayName).FontSize(8.8f).SemiBold().FontColor(p.Navy);

                        // Goes through Cell with a difference flag; fontSize 8 overrides Cell's
                        // 8.6 default for this column only.
                        Cell(table, p, bg, entry.FirstMahaDashaLabel, isDiff: entry.FirstMahaDashaLabel != baseline.FirstMahaDashaLabel, fontSize: 8f);

                        table.Cell().Background(bg).BorderBottom(0.7f).BorderColor(p.Line).Padding(5)
                            .Text(entry.CurrentMahaDashaLabel).FontSize(8.4f);

                        table.Cell().Background(bg).BorderBottom(0.7f).BorderColor(p.Line).Padding(5)
                            .Text(entry.DifferenceMemo).FontSize(7.8f).FontColor(p.SubInk);
                    }
                });

                column.Item().PaddingTop(10).Text(
                        "※ 最初のマハーダシャーの支配星・開始日は、月のナクシャトラ（アヤナームシャの影響を受ける）から決まるため、" +
                        "流派によって支配星そのものが変わることがあります。")
                    .FontSize(8.2f).FontColor(p.SubInk);
            });

            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// Explanation section: the baseline's description appears once, followed by one titled block
    /// for each other entry with its axis summary, description and difference memo.
    /// </summary>
    private static void AddExplanationPage(
        IDocumentContainer container,
        PdfReportContext ctx,
        IReadOnlyList<RuleSetComparisonBuilder.Entry> entries,
        RuleSetComparisonBuilder.Entry baseline)
    {
        var p = ctx.Palette;
        // Filters by RulesetId, not by position, so a later entry that shares the baseline's id is
        // left out too; if every entry shares it, only the baseline paragraph appears.
        var others = entries.Where(entry => entry.RulesetId != baseline.RulesetId).ToList();

        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);

            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, "流派差の解説", "どの計算条件の違いが、それぞれの流派の結果の違いを生んでいるか");

                column.Item().PaddingTop(4).Text($"基準（{baseline.DisplayName}）：{baseline.Description}")
                    .FontSize(9.4f).FontColor(p.SubInk).LineHeight(1.6f);

                foreach (RuleSetComparisonBuilder.Entry entry in others)
                {
                    // ShowEntire keeps each entry's block together, moving it to the next page
                    // rather than splitting it when it doesn't fit the remaining space.
                    column.Item().PaddingTop(12).ShowEntire().Column(block =>
                    {
                        block.Item().Row(row =>
                        {
                            // A 5-point coloured bar and an 8-point gap set the title off as a
                            // marker line.
                            row.ConstantItem(5).Background(p.Enji);
                            row.ConstantItem(8);
                            row.RelativeItem().Text($"{entry.DisplayName}（{entry.AxisSummary}）")
                                .FontSize(10.5f).Bold().FontColor(p.Navy);
                        });

                        block.Item().PaddingTop(4).Text(entry.Description)
                            .FontSize(9.2f).FontColor(p.Ink).LineHeight(1.6f);

                        block.Item().PaddingTop(3).Text($"基準との差分　{entry.DifferenceMemo}")
                            .FontSize(8.6f).FontColor(p.SubInk);
                    });
                }

                column.Item().PaddingTop(16).Background(p.Washi).Border(1).BorderColor(p.Line).Padding(10)
                    .Text(
                        "上記の説明は、各流派が採用している計算条件（アヤナームシャ・ノード方式・ハウス方式・チャート様式・ダシャー表示深度・マンガル・ドーシャ採否）の違いに基づくものです。" +
                        "設定軸そのものはすべての流派で共通しており、選ぶ値が異なるために結果が変わります。")
                    .FontSize(8.8f).LineHeight(1.6f);
            });

            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// Closing section: a statement naming the customer, then the profile's disclaimer with a fixed
    /// sentence about copying appended on a new line.
    /// </summary>
    private static void AddClosingPage(
        IDocumentContainer container,
        PdfReportContext ctx,
        RuleSetComparisonPdfRequest request)
    {
        var p = ctx.Palette;

        container.Page(page =>
        {
            PdfReportComponents.ConfigurePage(page, ctx);

            page.Content().Column(column =>
            {
                PdfReportComponents.AddHeading(column, ctx, "免責事項・ご利用にあたって");

                column.Item().PaddingTop(12).Text(
                        $"本レポートは、{request.CustomerName} 様の同一の出生日時・出生地を複数の流派（計算条件のプリセット）で計算し、" +
                        "違いが生じる項目を並べただけの監査資料です。流派の優劣を判定・保証するものではなく、" +
                        "前提の違いをご確認いただくための資料です。")
                    .FontSize(10.5f).LineHeight(1.65f);

                column.Item().PaddingTop(18).Text("免責事項").FontSize(11).SemiBold().FontColor(p.Enji);
                // Profile is the request's profile or the default chosen in Export, so this text
                // varies with branding.
                column.Item().PaddingTop(4).Text(ctx.Profile.Disclaimer + "\n・本書の内容を許可なく複製・転載することはご遠慮ください。")
                    .FontSize(9.5f).LineHeight(1.6f);
            });

            PdfReportComponents.AddFooter(page, ctx);
        });
    }

    /// <summary>
    /// Shared renderer for one comparable value: when isDiff is true it uses the DiffHighlight
    /// background and Enji text, otherwise the passed zebra colour and Ink text. Its border and
    /// padding match the hand-written cells beside it, so rows line up.
    /// </summary>
    private static void Cell(TableDescriptor table, PdfPalette p, string zebraBg, string value, bool isDiff, float fontSize = 8.6f)
    {
        string background = isDiff ? DiffHighlight : zebraBg;

        table.Cell().Background(background).BorderBottom(0.7f).BorderColor(p.Line).Padding(5)
            .Text(value).FontSize(fontSize).FontColor(isDiff ? p.Enji : p.Ink);
    }
}
