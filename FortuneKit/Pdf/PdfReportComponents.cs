/*
 * The shared building blocks of every report PDF: page setup (A4, margins, paper colour, default
 * font, trial watermark), the footer (brand and page n / total), the heading block, key-value rows,
 * safe file names, and whole pages built from reading data: a grouped table page, the narrative
 * pages of a reading text split on its 【見出し】 lines, the closing page and the classic cover.
 * In trial documents the heading and footer carry the trial prefix and every page the watermark.
 */
using FortuneKit.Application.Operations;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace FortuneKit.Pdf;

/// <summary>帳票の共通部品（頁設定・見出し・表・表紙・結び）。</summary>
public static class PdfReportComponents
{
    /// <summary>表紙の文言。</summary>
    public sealed record ClassicCoverContent(string MainTitle, string Tagline, string DeityLine, string Subtitle, string FooterMessage);

    /// <summary>
    /// Each page builder calls this first for every page it creates, so all pages share the same
    /// size, margins, paper colour, default text style and, in trial documents, the watermark. Body
    /// text is 10 pt in the design's ink colour unless a caller overrides it.
    /// </summary>
    public static void ConfigurePage(this PageDescriptor page, PdfReportContext ctx)
    {
        page.Size(PageSizes.A4);
        page.MarginHorizontal(42);
        page.MarginVertical(36);
        page.PageColor(ctx.Theme.PageBackgroundHex);
        page.DefaultTextStyle(x => x.FontFamily(ctx.FontName).FontSize(10).FontColor(ctx.Palette.Ink));
        if (ctx.IsTrial)
        {
            // QuestPDF reads an eight-digit colour as #AARRGGBB, so the "38" prefix sets alpha to
            // 0x38 (56 of 255, about 22% opacity). With the default Enji "#8A2433" the result is
            // "#388A2433". This needs Enji to be a six-digit "#RRGGBB" value.
            page.Foreground().AlignCenter().AlignMiddle().Text(ctx.SampleWatermarkText)
                .FontSize(60).Bold().FontColor("#38" + ctx.Palette.Enji.TrimStart('#'));
        }
    }

    /// <summary>
    /// The footer has a thin rule above it, the brand on the left (with the trial prefix in trial
    /// documents) and "current / total" page numbers on the right. QuestPDF fills in the total only
    /// after layout, so it also counts continuation pages.
    /// </summary>
    public static void AddFooter(this PageDescriptor page, PdfReportContext ctx)
    {
        var p = ctx.Palette;
        page.Footer().PaddingTop(6).BorderTop(0.6f).BorderColor(p.Line).PaddingTop(4).Row(row =>
        {
            row.RelativeItem().Text((ctx.IsTrial ? ctx.TrialPrefix : "") + ctx.Profile.Brand).FontSize(8).FontColor(p.SubInk);
            row.AutoItem().Text(text =>
            {
                text.CurrentPageNumber().FontSize(8).FontColor(p.SubInk);
                text.Span(" / ").FontSize(8).FontColor(p.SubInk);
                text.TotalPages().FontSize(8).FontColor(p.SubInk);
            });
        });
    }

    /// <summary>
    /// The title gets the trial prefix in trial documents. A null or whitespace subtitle adds no
    /// row. The gold rule always closes the block, so the heading looks the same with or without a
    /// subtitle.
    /// </summary>
    public static void AddHeading(this ColumnDescriptor column, PdfReportContext ctx, string title, string? subtitle = null)
    {
        var p = ctx.Palette;
        column.Item().Text((ctx.IsTrial ? ctx.TrialPrefix : "") + title).FontSize(17).Bold().FontColor(p.Navy);
        if (!string.IsNullOrWhiteSpace(subtitle))
        {
            column.Item().PaddingTop(3).Text(subtitle).FontSize(9.8f).FontColor(p.SubInk);
        }

        column.Item().PaddingTop(6).LineHorizontal(1.2f).LineColor(p.Gold);
    }

    /// <summary>2列の表に「項目｜内容」の1行を足す。</summary>
    public static void AddKeyValueRow(TableDescriptor table, PdfReportContext ctx, string key, string value)
    {
        // Each call adds exactly two cells, and QuestPDF fills cells left to right. The table must
        // therefore define two columns, or the keys and values will drift into the wrong columns.
        var p = ctx.Palette;
        table.Cell().Background(p.Washi).BorderBottom(0.8f).BorderColor(p.Line).Padding(6).Text(key).FontSize(9.8f).SemiBold().FontColor(p.Navy);
        table.Cell().BorderBottom(0.8f).BorderColor(p.Line).Padding(6).Text(value).FontSize(9.8f).LineHeight(1.4f);
    }

    /// <summary>Windows でもファイル名に使えない文字を「_」に置き換える。</summary>
    public static string MakeSafeFileName(string fileName)
    {
        // On non-Windows systems GetInvalidFileNameChars lists few characters, so the
        // Windows-forbidden set is added by hand to make a name valid everywhere. The length is
        // kept, one character for one: "A/B:C" becomes "A_B_C".
        var invalid = Path.GetInvalidFileNameChars().Concat("\\/:*?\"<>|").ToHashSet();
        return string.Concat(fileName.Select(ch => invalid.Contains(ch) ? '_' : ch));
    }

    /// <summary>見出し（title・subtitle）と本文 body の1頁（溢れれば続き頁）を足す。</summary>
    public static void AddSectionPage(IDocumentContainer container, PdfReportContext ctx, string title, string? subtitle,
        Action<ColumnDescriptor> body)
    {
        // A single page descriptor is used, so when content runs past one sheet QuestPDF continues
        // it on further pages. Those pages get the same setup and footer, but the heading appears
        // only on the first.
        container.Page(page =>
        {
            page.ConfigurePage(ctx);
            page.Content().Column(column =>
            {
                column.AddHeading(ctx, title, subtitle);
                body(column);
            });
            page.AddFooter(ctx);
        });
    }

    /// <summary>Group が groups のいずれかに一致する行を「項目・内容・補足」の表1頁（溢れれば続き頁）にする。</summary>
    public static void AddGroupTablePage(IDocumentContainer container, PdfReportContext ctx, string title, string subtitle,
        IReadOnlyList<ReadingLineDto> lines, params string[] groups)
    {
        var p = ctx.Palette;
        // Rows keep their order from lines, and a row is kept when its Group equals one of groups
        // exactly. An empty groups array therefore yields no rows and shows the placeholder.
        var rows = lines.Where(l => groups.Contains(l.Group)).ToList();
        AddSectionPage(container, ctx, title, subtitle, column =>
        {
            column.Item().PaddingTop(12).Table(table =>
            {
                table.ColumnsDefinition(columns =>
                {
                    // The label column is fixed at 120 pt; the rest of the width is split 1.5 : 1
                    // between value and note.
                    columns.ConstantColumn(120);
                    columns.RelativeColumn(1.5f);
                    columns.RelativeColumn();
                });
                // QuestPDF repeats a table header on every page the table spans, so continuation
                // pages keep the column titles.
                table.Header(header =>
                {
                    foreach (var head in new[] { "項目", "内容", "補足" })
                    {
                        header.Cell().Background(p.Navy).Padding(5).Text(head).FontSize(9.5f).SemiBold().FontColor(Colors.White);
                    }
                });
                // The placeholder spans all three columns, so the table still has a complete row
                // when nothing matches.
                if (rows.Count == 0)
                {
                    table.Cell().ColumnSpan(3).BorderBottom(1).BorderColor(p.Line).Padding(6)
                        .Text("該当データなし（鑑定実行後に出力されます）").FontSize(9.5f);
                }

                for (var i = 0; i < rows.Count; i++)
                {
                    // Striping applies only to premium designs, on odd indexes: i = 1, 3, 5… (the
                    // 2nd, 4th, 6th rows) get the paper tint. The default design is not premium,
                    // so all of its rows are white.
                    var background = ctx.PremiumInnerPages && i % 2 == 1 ? p.Washi : "#FFFFFF";
                    table.Cell().Background(background).BorderBottom(0.8f).BorderColor(p.Line).Padding(5).Text(rows[i].Label).FontSize(9.3f).SemiBold();
                    table.Cell().Background(background).BorderBottom(0.8f).BorderColor(p.Line).Padding(5).Text(rows[i].Value).FontSize(9.3f).LineHeight(1.45f);
                    table.Cell().Background(background).BorderBottom(0.8f).BorderColor(p.Line).Padding(5).Text(rows[i].Note).FontSize(8.8f).LineHeight(1.45f).FontColor(p.Navy);
                }
            });
        });
    }

    /// <summary>鑑定文の各節（【見出し】＋本文）を続き頁で載せる。headings があれば、その語で始まる見出しの節だけ。</summary>
    public static void AddReadingNarrativePages(IDocumentContainer container, PdfReportContext ctx, string readingText, string title,
        string subtitle, IReadOnlyList<string>? headings)
    {
        var p = ctx.Palette;
        // A null headings list keeps every section, including the unlabeled text before the first
        // heading. With a list, a section is kept when its label starts with any entry; an empty
        // list keeps none, and an empty-string entry matches every label.
        var sections = SplitReadingTextOrdered(readingText)
            .Where(s => headings is null || headings.Any(h => s.Label.StartsWith(h, StringComparison.Ordinal)))
            .ToList();
        AddSectionPage(container, ctx, title, subtitle, column =>
        {
            if (sections.Count == 0)
            {
                column.Item().PaddingTop(14).Text("鑑定文がありません（鑑定実行後に出力されます）。").FontSize(10.2f).FontColor(p.SubInk);
            }

            foreach (var (label, content) in sections)
            {
                // The section built from text before the first heading has an empty label, so it
                // is printed with no 【】 line.
                if (label.Length > 0)
                {
                    column.Item().PaddingTop(14).Text($"【{label}】").FontSize(12).SemiBold().FontColor(p.Enji);
                }

                // Each non-blank line becomes its own padded paragraph; blank lines are dropped,
                // so spacing comes only from the padding.
                foreach (var paragraph in content.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                {
                    column.Item().PaddingTop(4).Text(paragraph).FontSize(10.2f).LineHeight(1.62f).FontColor(p.Ink);
                }
            }
        });
    }

    /// <summary>結びの頁：summaryHeading で始まる節のふりかえり、鑑定者、免責事項。</summary>
    public static void AddClosingPage(IDocumentContainer container, PdfReportContext ctx, string readingText, string summaryHeading)
    {
        var p = ctx.Palette;
        // Only the first matching section is used. When none matches, FirstOrDefault gives a
        // default tuple whose Content is null, and the whitespace check below then skips the
        // review block.
        var summary = SplitReadingTextOrdered(readingText).FirstOrDefault(s => s.Label.StartsWith(summaryHeading, StringComparison.Ordinal)).Content;
        AddSectionPage(container, ctx, "結びに", "本書のまとめと、これからに向けて", column =>
        {
            if (!string.IsNullOrWhiteSpace(summary))
            {
                column.Item().PaddingTop(14).Text($"【{summaryHeading}のふりかえり】").FontSize(11.5f).SemiBold().FontColor(p.Enji);
                column.Item().PaddingTop(4).Background(p.Washi).Border(1).BorderColor(p.Line).Padding(12)
                    .Text(summary).FontSize(10.2f).LineHeight(1.62f);
            }

            column.Item().PaddingTop(18).Text("鑑定者").FontSize(11).SemiBold().FontColor(p.Navy);
            // Blank profile values are left out, so a profile without a name or email shows no
            // empty lines.
            foreach (var value in new[] { ctx.Profile.Brand, ctx.Profile.PractitionerName, ctx.Profile.ContactEmail }.Where(v => !string.IsNullOrWhiteSpace(v)))
            {
                column.Item().PaddingTop(3).Text(value).FontSize(10);
            }

            column.Item().PaddingTop(18).Text("免責事項").FontSize(11).SemiBold().FontColor(p.Enji);
            // The fixed reproduction notice always follows the profile's disclaimer, on its own
            // line, even when the disclaimer is empty.
            column.Item().PaddingTop(4).Text(ctx.Profile.Disclaimer + "\n・本書の内容を許可なく複製・転載することはご遠慮ください。")
                .FontSize(9.5f).LineHeight(1.6f);
        });
    }

    /// <summary>額装風の表紙。ornamentSvg（SVG 文字列）があれば副題の下に飾りとして置く。</summary>
    public static void AddClassicCoverPage(IDocumentContainer container, PdfReportContext ctx, string customerName, string theme,
        string ruleSetName, ClassicCoverContent content, string? ornamentSvg)
    {
        var p = ctx.Palette;
        // The cover builds its page directly instead of going through AddSectionPage, so it has no
        // heading or gold rule. It gets a double gold frame instead: an outer 1.4 pt border, a 5
        // pt gap, then an inner 0.6 pt border around the tinted panel.
        container.Page(page =>
        {
            page.ConfigurePage(ctx);
            page.Content().PaddingTop(10).Border(1.4f).BorderColor(p.Gold).Padding(5).Border(0.6f).BorderColor(p.Gold)
                .Background(p.Washi).Padding(30).Column(column =>
                {
                    column.Item().AlignCenter().Text(content.DeityLine).FontSize(44).FontColor(p.Gold);
                    column.Item().PaddingTop(16).AlignCenter().Text(content.MainTitle).FontSize(21).Bold().FontColor(p.Navy);
                    column.Item().PaddingTop(8).AlignCenter().Text(content.Tagline).FontSize(10.5f).FontColor(p.SubInk);
                    column.Item().PaddingTop(20).AlignCenter().Width(220).LineHorizontal(0.8f).LineColor(p.Gold);
                    // Only the subtitle carries the trial prefix on the cover; the main title and
                    // tagline are printed as given.
                    column.Item().PaddingTop(20).AlignCenter().Text((ctx.IsTrial ? ctx.TrialPrefix : "") + content.Subtitle).FontSize(16).SemiBold().FontColor(p.Enji);
                    if (!string.IsNullOrWhiteSpace(ornamentSvg))
                    {
                        // QuestPDF parses the string as SVG markup, scaled to a width of 160 pt.
                        column.Item().PaddingTop(14).AlignCenter().Width(160).Svg(ornamentSvg);
                    }

                    // A full-width space separates the name from the honorific, matching Japanese
                    // typesetting.
                    column.Item().PaddingTop(40).AlignCenter().Text(customerName + "　様").FontSize(24).Bold().FontColor(p.Navy);
                    column.Item().PaddingTop(28).Table(table =>
                    {
                        table.ColumnsDefinition(columns =>
                        {
                            columns.ConstantColumn(110);
                            columns.RelativeColumn();
                        });
                        AddKeyValueRow(table, ctx, "鑑定テーマ", string.IsNullOrWhiteSpace(theme) ? "（未設定）" : theme);
                        AddKeyValueRow(table, ctx, "採用流派", ruleSetName);
                        // The local clock is read when the page is built, and the format drops
                        // leading zeros from month and day.
                        AddKeyValueRow(table, ctx, "作成日", DateTime.Now.ToString("yyyy年M月d日"));
                        AddKeyValueRow(table, ctx, "鑑定", ctx.Profile.Brand);
                    });
                    column.Item().PaddingTop(30).Text(content.FooterMessage).FontSize(9).LineHeight(1.6f).FontColor(p.SubInk);
                });
            page.AddFooter(ctx);
        });
    }

    /// <summary>
    /// 【見出し】だけの行で鑑定文を節に分け、出現順に（見出し, 本文）で返す。最初の見出しより前の文は見出し "" の節になる。
    /// </summary>
    public static IReadOnlyList<(string Label, string Content)> SplitReadingTextOrdered(string text)
    {
        // The sections list and the current label and body are captured by Flush, which closes the
        // section being built.
        var sections = new List<(string Label, string Content)>();
        string label = "";
        var body = new List<string>();
        // A section with neither a label nor content is dropped, so blank text before the first
        // heading adds nothing. A heading with an empty body is still kept, with Content "".
        void Flush()
        {
            var content = string.Join("\n", body).Trim();
            if (label.Length > 0 || content.Length > 0)
            {
                sections.Add((label, content));
            }
        }

        // Null text is treated as empty and gives an empty list. CRLF is normalised so Windows
        // line breaks leave no trailing '\r' in the lines.
        foreach (var line in (text ?? "").Replace("\r\n", "\n").Split('\n'))
        {
            var t = line.Trim();
            // Any trimmed line that starts with 【 and ends with 】 counts as a heading: "【総合運】"
            // gives the label "総合運". The length must exceed 2, so "【】" stays body text.
            if (t.Length > 2 && t.StartsWith('【') && t.EndsWith('】'))
            {
                Flush();
                label = t[1..^1];
                body.Clear();
            }
            else
            {
                // Lines are kept untrimmed so indentation inside the body survives; Flush trims
                // only the joined ends.
                body.Add(line);
            }
        }

        // The loop flushes only when it meets a heading, so this final call is needed to add the
        // last section.
        Flush();
        return sections;
    }
}
