/*
 * Builds a family compatibility PDF by running the pairwise Ashtakuta computation once for every
 * unordered pair of three to six members and writing the results to a timestamped file. Export
 * validates the request, registers the bundled fonts, builds the shared report context and the
 * pair list, and then composes four page sections in a fixed order: cover, matrix, pair details
 * and closing. The pair list is computed once and shared by the summary average, the matrix grid
 * and the detail blocks, so every section shows the same scores. After QuestPDF writes the file,
 * the page count and file size are read back from disk for the result.
 */
using FortuneKit.Pdf;
using JyotishPro.Application.Operations;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Services;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

// 家族（3〜6名）の相性を一覧する「家族相性マトリクス鑑定書」を書き出すエクスポータ。
//
// 既存の1対1相性鑑定（アシュタクータ・グナミラン36点法）を、人数分（n名なら n(n-1)/2 組）まとめて行い、
// (1) マトリクス表（◎○▲の目安記号）(2) ペア別の詳しい所見 (3) 結びと免責 を1冊にまとめる。
// 伝統的な「家族に順位や優劣を付けない」価値に沿い、優劣表現は用いない。
namespace JyotishPro.Pdf;

// IFamilyMatrixPdfExporter の QuestPDF 実装。
public sealed class FamilyMatrixPdfExporter : IFamilyMatrixPdfExporter
{
    // 同梱フォントのファイル名。
    private static readonly string[] BundledFontFiles =
        { "ShipporiMincho-Medium.ttf", "ShipporiMincho-SemiBold.ttf", "ShipporiMincho-Bold.ttf" };
    /// <summary>
    /// Font family name under which the bundled files are registered and which the report context
    /// passes to every page.
    /// </summary>
    private const string FontName = "JyotishMincho";
    private const bool IsPremiumBuild = true;
    /// <summary>
    /// Upper bound on detailed pair blocks; n members give n(n-1)/2 pairs, so six members give
    /// exactly 15.
    /// </summary>
    private const int MaxPairDetails = 15;

    /// <summary>
    /// Engine used only by BuildPairs, once per pair.
    /// </summary>
    private readonly IJyotishEngine _engine;

    public FamilyMatrixPdfExporter(IJyotishEngine engine) => _engine = engine;

    public FamilyMatrixPdfResult Export(FamilyMatrixPdfRequest request)
    {
        // Validation runs before any directory or font work, so a bad request leaves nothing on
        // disk.
        if (string.IsNullOrWhiteSpace(request.FamilyName))
            throw new ArgumentException("Family name is required.", nameof(request));
        if (string.IsNullOrWhiteSpace(request.OutputDirectory))
            throw new ArgumentException("Output directory is required.", nameof(request));
        // The member count is range-checked with a relational pattern; 2 or 7 members throw before
        // any scoring happens.
        if (request.Members.Count is < 3 or > 6)
            throw new ArgumentOutOfRangeException(nameof(request),
                $"家族相性マトリクスは3〜6名に対応しています（{request.Members.Count}名が指定されました）。");

        // Creating the output directory does nothing if it already exists, so repeated exports
        // into one folder are fine.
        Directory.CreateDirectory(request.OutputDirectory);

        // 同梱フォントを登録する。
        PdfFonts.EnsureRegistered(FontName, Path.Combine(AppContext.BaseDirectory, "resources", "fonts"), BundledFontFiles);
        // A null profile falls back to the default branding; the trial flag and the two SAMPLE
        // strings are handed to the shared page helpers with the resolved theme.
        var ctx = new PdfReportContext(
            request.Profile ?? JyotishBranding.DefaultProfile,
            request.IsTrial,
            FontName,
            JyotishPremiumDesignThemes.Resolve(request.DesignThemeId),
            "体験版　SAMPLE",
            "【体験版・SAMPLE】 ");
        var members = request.Members;
        // Scores are computed here once, before layout, so that the page builders only read
        // results.
        var pairs = BuildPairs(members);

        // 全体の平均を、表紙の総括に添える。優劣表現は用いず、総合の目安として提示する。
        double average = pairs.Count == 0 ? 0 : pairs.Average(pr => pr.Result.TotalPoints);
        string summary = $"{members.Count}名・{pairs.Count}組の平均は {average:0.0} / 36 点でした。数値は伝統的な指標の紹介であり、優劣を示すものではありません。";

        // Section order inside the lambda sets the page order of the output document.
        var doc = Document.Create(container =>
        {
            AddCoverPage(container, ctx, request.FamilyName, members, summary);
            AddMatrixPage(container, ctx, members, pairs);
            AddPairDetailPages(container, ctx, pairs);
            AddClosingPage(container, ctx, request.FamilyName);
        });

        // The timestamp goes to the second, so exports for one family in separate seconds get
        // distinct names.
        string fileName = PdfReportComponents.MakeSafeFileName($"{request.FamilyName}_{DateTime.Now:yyyyMMdd_HHmmss}_家族相性マトリクス.pdf");
        string filePath = Path.Combine(request.OutputDirectory, fileName);
        doc.GeneratePdf(filePath);
        // The page count comes from the written file, because the detail section can spill across
        // a variable number of pages.
        int pageCount = PdfPageCounter.Count(filePath);
        long fileSize = new FileInfo(filePath).Length;

        return new FamilyMatrixPdfResult(filePath, fileSize, pageCount, pairs.Count, DateTimeOffset.Now,
            $"家族相性マトリクスPDF（{members.Count}名・{pairs.Count}組）を作成しました。");
    }

    // 全メンバーの上三角ペア（i < j）を構築し、ペアごとにアシュタクータ相性を計算する。
    private sealed record MemberPair(int IndexA, int IndexB, FamilyMatrixMember A, FamilyMatrixMember B, AshtakutaResult Result);

    /// <summary>
    /// Only the upper triangle i &lt; j is built, so each pair is scored once with the
    /// lower-indexed member as A; for 4 members this gives (0,1),(0,2),(0,3),(1,2),(1,3),(2,3).
    /// </summary>
    private List<MemberPair> BuildPairs(IReadOnlyList<FamilyMatrixMember> members)
    {
        var pairs = new List<MemberPair>();
        for (int i = 0; i < members.Count; i++)
            for (int j = i + 1; j < members.Count; j++)
                pairs.Add(new MemberPair(i, j, members[i], members[j], _engine.ComputeAshtakuta(members[i].Reading, members[j].Reading)));
        return pairs;
    }

    // 相性記号（合計点の比率による3段階の目安。優劣を示すものではない）。
    private static string GradeSymbol(double totalPoints, double maxPoints)
    {
        // A non-positive maximum maps to ratio 0 (▲) instead of dividing by zero.
        double ratio = maxPoints <= 0 ? 0 : totalPoints / maxPoints;
        // Thresholds compare the ratio, not raw points; with max 36, 22 gives 0.61 (◎), 15 gives
        // 0.42 (○) and 12 gives 0.33 (▲).
        return ratio >= 0.6 ? "◎" : ratio >= 0.4 ? "○" : "▲";
    }

    // 表紙（家族名／メンバー名簿／平均・全体の総括）。
    private static void AddCoverPage(IDocumentContainer container, PdfReportContext ctx, string familyName,
        IReadOnlyList<FamilyMatrixMember> members, string summary)
    {
        var p = ctx.Palette;
        container.Page(page =>
        {
            page.ConfigurePage(ctx);
            page.Content().Column(column =>
            {
                column.AddHeading(ctx, "家族相性マトリクス鑑定書", $"{familyName} 様　ご家族・親しいご関係にある{members.Count}名の相性を一覧できる鑑定書");
                column.Item().PaddingTop(20).Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        // Fixed number and date columns leave all remaining width to the name
                        // column.
                        columns.ConstantColumn(30);
                        columns.RelativeColumn();
                        columns.ConstantColumn(120);
                    });
                    table.Header(header =>
                    {
                        foreach (var label in new[] { "No", "お名前", "生年月日" })
                            header.Cell().Background(p.Navy).Padding(6).Text(label).FontSize(9.5f).SemiBold().FontColor(Colors.White);
                    });
                    for (int i = 0; i < members.Count; i++)
                    {
                        var member = members[i];
                        // Odd-indexed rows get the washi tint and even rows white, giving
                        // alternating stripes starting with white.
                        string rowBg = i % 2 == 1 ? p.Washi : "#FFFFFF";
                        table.Cell().Background(rowBg).BorderBottom(0.8f).BorderColor(p.Line).Padding(6).Text((i + 1).ToString()).FontSize(10);
                        table.Cell().Background(rowBg).BorderBottom(0.8f).BorderColor(p.Line).Padding(6).Text(member.DisplayName).FontSize(11).FontColor(p.Navy).SemiBold();
                        // The birth date is taken from the chart inside each member's reading, not
                        // from a separate field on the member.
                        var birth = member.Reading.Chart.BirthData;
                        table.Cell().Background(rowBg).BorderBottom(0.8f).BorderColor(p.Line).Padding(6).Text($"{birth.Year}年{birth.Month}月{birth.Day}日").FontSize(10);
                    }
                });
                column.Item().PaddingTop(16).Text("総括").FontSize(11).SemiBold().FontColor(p.Navy);
                column.Item().PaddingTop(4).Background(p.Washi).Border(1).BorderColor(p.Line).Padding(10)
                    .Text(summary).FontSize(10).LineHeight(1.6f);
                column.Item().PaddingTop(16).Background(p.Washi).Border(1).BorderColor(p.Line).Padding(12)
                    .Text("本書は、ご家族や親しいご関係にある皆さまの間柄を、インド占星術（ジョーティッシュ）のアシュタクータ（グナ・ミラン36点法）鑑定でまとめてご覧いただくための資料です。どなたかを評価したり比較したりするものではなく、お互いの持ち味を知り、日々の関わり方を見つめ直すヒントとしてご活用ください。")
                    .FontSize(9.8f).LineHeight(1.6f);
                // The creation date uses local time at render, matching the timestamp in the file
                // name.
                column.Item().PaddingTop(12).Text($"作成日　{DateTime.Now:yyyy年M月d日}").FontSize(10).FontColor(p.SubInk);
            });
            // Each section adds its own footer, because footers are configured per page
            // descriptor.
            page.AddFooter(ctx);
        });
    }

    // 相性マトリクス（名前×名前 のグリッド表。対角線は「―」、各セルは記号のみ）。
    private static void AddMatrixPage(IDocumentContainer container, PdfReportContext ctx, IReadOnlyList<FamilyMatrixMember> members,
        IReadOnlyList<MemberPair> pairs)
    {
        var p = ctx.Palette;
        container.Page(page =>
        {
            page.ConfigurePage(ctx);
            page.Content().Column(column =>
            {
                column.AddHeading(ctx, "相性マトリクス", "アシュタクータ合計点　◎21点以上（60%以上）・○14点以上（40%以上）・▲それ未満（対角線は該当なしの―）");
                column.Item().PaddingTop(12).Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        columns.ConstantColumn(78);
                        // One fixed label column plus one relative column per member, so the
                        // header and every row must emit members.Count + 1 cells.
                        foreach (var _ in members) columns.RelativeColumn();
                    });
                    table.Header(header =>
                    {
                        // The empty corner cell keeps the member names in the header aligned over
                        // their columns.
                        header.Cell().Background(p.Navy).Padding(5).Text("").FontSize(8.6f).FontColor(Colors.White);
                        foreach (var member in members)
                            header.Cell().Background(p.Navy).Padding(4).AlignCenter().Text(member.DisplayName).FontSize(8).SemiBold().FontColor(Colors.White);
                    });
                    // QuestPDF fills table cells left to right in order, so each row emits its
                    // label cell and then exactly members.Count cells.
                    for (int i = 0; i < members.Count; i++)
                    {
                        string rowBg = i % 2 == 1 ? p.Washi : "#FFFFFF";
                        table.Cell().Background(rowBg).BorderBottom(0.8f).BorderColor(p.Line).Padding(5).Text(members[i].DisplayName).FontSize(9).SemiBold().FontColor(p.Navy);
                        for (int j = 0; j < members.Count; j++)
                        {
                            // The diagonal has no pair, so it gets a dash and skips the lookup
                            // that would otherwise find nothing.
                            if (i == j)
                            {
                                table.Cell().Background(rowBg).BorderBottom(0.8f).BorderColor(p.Line).Padding(5).AlignCenter().Text("―").FontSize(11).FontColor(p.SubInk);
                                continue;
                            }
                            // Pairs are stored only with IndexA < IndexB, so the lookup accepts
                            // either orientation and the grid comes out symmetric; a match always
                            // exists because every off-diagonal pair was built.
                            var pair = pairs.First(pr => (pr.IndexA == i && pr.IndexB == j) || (pr.IndexA == j && pr.IndexB == i));
                            table.Cell().Background(rowBg).BorderBottom(0.8f).BorderColor(p.Line).Padding(5).AlignCenter()
                                .Text(GradeSymbol(pair.Result.TotalPoints, pair.Result.MaxPoints)).FontSize(13).Bold().FontColor(p.Navy);
                        }
                    }
                });
                column.Item().PaddingTop(10).Text("※ 評価記号は既存の1対1相性鑑定（アシュタクータ・グナミラン36点法）の合計点をそのまま用いています。優劣ではなく、関わり方の目安としてご覧ください。")
                    .FontSize(8.6f).FontColor(p.SubInk);
            });
            page.AddFooter(ctx);
        });
    }

    // ペア別の詳しい所見（8クータの得点内訳表＋マンガル・ドーシャの状況。家族集計用のコンパクト版）。
    private static void AddPairDetailPages(IDocumentContainer container, PdfReportContext ctx, IReadOnlyList<MemberPair> pairs)
    {
        var p = ctx.Palette;
        // Pairs keep their BuildPairs order, so truncation would drop the pairs of the
        // highest-indexed members first.
        var shown = pairs.Take(MaxPairDetails).ToList();

        // All detail blocks share one page descriptor and QuestPDF breaks the column onto as many
        // physical pages as needed.
        container.Page(page =>
        {
            page.ConfigurePage(ctx);
            page.Content().Column(column =>
            {
                column.AddHeading(ctx, "ペア別　相性の詳しい所見", $"{shown.Count}組・8クータ別得点／マンガル・ドーシャの目安");

                foreach (var pair in shown)
                {
                    // ShowEntire moves a pair block to the next page whole rather than splitting
                    // its header, table and note across a page break.
                    column.Item().PaddingTop(14).ShowEntire().Column(block =>
                    {
                        // The 0.# format drops a trailing .0, so 24.5 shows as 24.5 and 24 as 24.
                        string totalLabel = $"{pair.Result.TotalPoints:0.#} / {pair.Result.MaxPoints:0.#}点";
                        block.Item().Background(p.Washi).Border(0.8f).BorderColor(p.Line).Padding(8).Row(row =>
                        {
                            row.RelativeItem().Text(pair.A.DisplayName + "　×　" + pair.B.DisplayName).FontSize(12).Bold().FontColor(p.Navy);
                            row.AutoItem().Text(GradeSymbol(pair.Result.TotalPoints, pair.Result.MaxPoints) + "　" + totalLabel).FontSize(12).Bold().FontColor(p.Enji);
                        });
                        block.Item().PaddingTop(6).Table(table =>
                        {
                            table.ColumnsDefinition(columns =>
                            {
                                columns.ConstantColumn(90);
                                columns.ConstantColumn(60);
                                columns.RelativeColumn();
                            });
                            // One row per kuta as returned by the engine; the row count follows
                            // the result rather than being fixed here.
                            foreach (var kuta in pair.Result.Kutas)
                            {
                                table.Cell().BorderBottom(0.5f).BorderColor(p.Line).Padding(3).Text(JyotishGlossary.JapaneseName(kuta.Type)).FontSize(8.6f).SemiBold();
                                table.Cell().BorderBottom(0.5f).BorderColor(p.Line).Padding(3).AlignCenter().Text($"{kuta.Points:0.#}/{kuta.MaxPoints:0.#}").FontSize(8.2f).FontColor(p.Navy);
                                table.Cell().BorderBottom(0.5f).BorderColor(p.Line).Padding(3).Text(kuta.Detail).FontSize(8.2f).FontColor(p.SubInk);
                            }
                        });
                        // A member counts as affected if either the lagna-based or the moon-based
                        // check is true.
                        bool groomManglik = pair.Result.GroomManglik.IsManglikFromLagna || pair.Result.GroomManglik.IsManglikFromMoon;
                        // The bride-side fields describe member B, the second reading passed to
                        // the engine in BuildPairs.
                        bool brideManglik = pair.Result.BrideManglik.IsManglikFromLagna || pair.Result.BrideManglik.IsManglikFromMoon;
                        block.Item().PaddingTop(6).Text($"マンガル・ドーシャの目安　{pair.A.DisplayName}: {(groomManglik ? "該当" : "非該当")}／{pair.B.DisplayName}: {(brideManglik ? "該当" : "非該当")}")
                            .FontSize(8.4f).LineHeight(1.5f).FontColor(p.SubInk);
                    });
                }

                // The note is tied to the full pair count, so it appears only when truncation
                // actually dropped blocks.
                if (pairs.Count > MaxPairDetails)
                {
                    column.Item().PaddingTop(12).Text($"※ 組み合わせが多いため、ペア詳細は{MaxPairDetails}組まで掲載しています。全体のご関係は前ページの相性マトリクスをご覧ください。")
                        .FontSize(8.4f).FontColor(p.SubInk);
                }
            });
            page.AddFooter(ctx);
        });
    }

    // 結びと免責（価値思想の一文付き）。
    private static void AddClosingPage(IDocumentContainer container, PdfReportContext ctx, string familyName)
    {
        var p = ctx.Palette;
        container.Page(page =>
        {
            page.ConfigurePage(ctx);
            page.Content().Column(column =>
            {
                // Passing null for the subtitle leaves the shared heading helper to render the
                // title alone.
                column.AddHeading(ctx, "結び・ご利用にあたって", null);
                column.Item().PaddingTop(12).Text(familyName + " 様のご家族・親しいご関係にある皆さまが、それぞれの持ち味を知り、日々の関わり方を見つめ直すきっかけになれば幸いです。本書の評価は優劣を示すものではなく、お互いを理解し合うためのヒントとしてご活用ください。")
                    .FontSize(10.5f).LineHeight(1.65f);
                column.Item().PaddingTop(18).Text("免責事項").FontSize(11).SemiBold().FontColor(p.Enji);
                // The profile's own disclaimer comes first, and the reproduction notice is
                // appended on a new line.
                column.Item().PaddingTop(4).Text(ctx.Profile.Disclaimer + "\n・本書の内容を許可なく複製・転載することはご遠慮ください。")
                    .FontSize(9.5f).LineHeight(1.6f);
            });
            page.AddFooter(ctx);
        });
    }
}
