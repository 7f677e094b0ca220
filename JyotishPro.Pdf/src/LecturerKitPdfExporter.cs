/*
 * Writes the lecturer kit PDF: a cover with the sample chart's birth date, gender and level, the
 * chart-reading steps (a masked step prints a blank line for the student instead of its answer),
 * the exercise questions, their answer key, and the FAQ. Each section is one page definition that
 * flows onto further pages as needed.
 */
using FortuneKit.Domain;
using FortuneKit.Pdf;
using JyotishPro.Application.Operations;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace JyotishPro.Pdf;

/// <summary>講師キット（読み解き手順・演習問題・解答・FAQ）の PDF 出力。</summary>
public sealed class LecturerKitPdfExporter : ILecturerKitPdfExporter
{
    private const string FontName = "JyotishMincho";

    private static readonly string[] BundledFontFiles =
        ["ShipporiMincho-Medium.ttf", "ShipporiMincho-SemiBold.ttf", "ShipporiMincho-Bold.ttf"];

    /// <summary>
    /// The title and output directory are required. Font registration and context setup run as in
    /// the follow-up exporter, then the method builds a cover page followed by four sections:
    /// steps, questions, answers and FAQ.
    /// </summary>
    public LecturerKitPdfResult Export(LecturerKitPdfRequest request)
    {
        // The title is both the cover heading and the start of the file name, so it is checked
        // first.
        if (string.IsNullOrWhiteSpace(request.Title))
        {
            throw new ArgumentException("Title is required.", nameof(request));
        }

        if (string.IsNullOrWhiteSpace(request.OutputDirectory))
        {
            throw new ArgumentException("Output directory is required.", nameof(request));
        }

        Directory.CreateDirectory(request.OutputDirectory);
        PdfFonts.EnsureRegistered(FontName, Path.Combine(AppContext.BaseDirectory, "resources", "fonts"), BundledFontFiles);
        // Passing null to ReportDesignThemes.Resolve means the theme never comes from the request.
        var ctx = new PdfReportContext(request.Profile ?? JyotishBranding.DefaultProfile, request.IsTrial, FontName,
            ReportDesignThemes.Resolve(null), "体験版　SAMPLE", "【体験版・SAMPLE】 ");
        var p = ctx.Palette;
        // Every level other than Intermediate is labelled 初級.
        var levelLabel = request.Level == LecturerKitLevel.Intermediate ? "中級" : "初級";
        // Any gender value other than Male or Female prints 未設定.
        var genderLabel = request.Gender switch { Gender.Male => "男性", Gender.Female => "女性", _ => "未設定" };

        var document = Document.Create(container =>
        {
            // The cover is built directly with container.Page, so it calls ConfigurePage and
            // AddFooter itself instead of going through AddSectionPage.
            container.Page(page =>
            {
                page.ConfigurePage(ctx);
                page.Content().Column(column =>
                {
                    column.AddHeading(ctx, request.Title, $"{levelLabel}コース　講義・演習用教材");
                    column.Item().PaddingTop(16).Table(table =>
                    {
                        table.ColumnsDefinition(columns =>
                        {
                            columns.ConstantColumn(130);
                            columns.RelativeColumn();
                        });
                        PdfReportComponents.AddKeyValueRow(table, ctx, "レベル", levelLabel);
                        PdfReportComponents.AddKeyValueRow(table, ctx, "教材の命式", $"{request.BirthDate:yyyy年M月d日}生まれ・{genderLabel}");
                        // The parenthesised count is the number of masked steps; for example, 8
                        // steps with 3 masked read 8ステップ（うち穴埋め 3）.
                        PdfReportComponents.AddKeyValueRow(table, ctx, "読み解き手順", $"{request.Steps.Count}ステップ（うち穴埋め {request.Steps.Count(s => s.IsMasked)}）");
                        PdfReportComponents.AddKeyValueRow(table, ctx, "演習問題", $"{request.Exercise.Count}問");
                        PdfReportComponents.AddKeyValueRow(table, ctx, "よくある質問", $"{request.Faq.Count}件");
                        // The creation date is the machine's current local date at export time.
                        PdfReportComponents.AddKeyValueRow(table, ctx, "作成日", DateTime.Now.ToString("yyyy年M月d日"));
                    });
                    column.Item().PaddingTop(16).Background(p.Washi).Border(1).BorderColor(p.Line).Padding(12)
                        .Text("本キットは、実際に算出した一つの命式を教材に、ジョーティッシュの読み解きを順を追って学ぶための講義資料です。穴埋めのステップは受講者が自分で命式を読み、答えを書き込んでください。")
                        .FontSize(10).LineHeight(1.6f);
                });
                page.AddFooter(ctx);
            });

            PdfReportComponents.AddSectionPage(container, ctx, "読み解きの手順", "命式を順に読み進めるステップ", column =>
            {
                // Steps print in list order, and step.No is printed as given, not renumbered.
                foreach (var step in request.Steps)
                {
                    column.Item().PaddingTop(12).Text($"STEP {step.No}　{step.Title}").FontSize(12).SemiBold().FontColor(p.Navy);
                    column.Item().PaddingTop(3).Text(step.Instruction).FontSize(10).LineHeight(1.55f);
                    // A masked step hides step.Answer behind a blank fill line set in SubInk; an
                    // unmasked step prints its answer in Ink.
                    column.Item().PaddingTop(4).Background(p.Washi).Border(0.8f).BorderColor(p.Line).Padding(8)
                        .Text(step.IsMasked ? "答え：＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿＿（受講者が記入）" : "答え：" + step.Answer)
                        .FontSize(10).FontColor(step.IsMasked ? p.SubInk : p.Ink);
                }
            });

            PdfReportComponents.AddSectionPage(container, ctx, "演習問題", "正しいものを一つ選んでください", column =>
            {
                // Questions are numbered by position from 1 and choices from 1, matching the
                // numbering that the answer section derives from AnswerIndex.
                for (var i = 0; i < request.Exercise.Count; i++)
                {
                    column.Item().PaddingTop(12).Text($"問{i + 1}　{request.Exercise[i].Question}").FontSize(10.5f).SemiBold().FontColor(p.Navy);
                    var choices = request.Exercise[i].Choices;
                    for (var j = 0; j < choices.Count; j++)
                    {
                        column.Item().PaddingTop(2).PaddingLeft(14).Text($"（{j + 1}）{choices[j]}").FontSize(10);
                    }
                }
            });

            PdfReportComponents.AddSectionPage(container, ctx, "演習問題の解答と解説", null, column =>
            {
                for (var i = 0; i < request.Exercise.Count; i++)
                {
                    var quiz = request.Exercise[i];
                    // AnswerIndex is zero-based: an index of 2 prints （3） and Choices[2]. It must
                    // lie within Choices.
                    column.Item().PaddingTop(10).Text($"問{i + 1}　正解：（{quiz.AnswerIndex + 1}）{quiz.Choices[quiz.AnswerIndex]}").FontSize(10.5f).SemiBold().FontColor(p.Enji);
                    column.Item().PaddingTop(2).Text(quiz.Explanation).FontSize(9.8f).LineHeight(1.55f);
                }
            });

            PdfReportComponents.AddSectionPage(container, ctx, "よくある質問", "講義で出やすい用語の質問と答え", column =>
            {
                foreach (var faq in request.Faq)
                {
                    column.Item().PaddingTop(10).Text("Q. " + faq.Question).FontSize(10.5f).SemiBold().FontColor(p.Navy);
                    column.Item().PaddingTop(2).Text("A. " + faq.Answer).FontSize(9.8f).LineHeight(1.55f);
                }

                // The disclaimer closes the FAQ section and comes from the resolved profile, so
                // the default profile's text is used when the request has none.
                column.Item().PaddingTop(18).Text(ctx.Profile.Disclaimer).FontSize(8.6f).LineHeight(1.5f).FontColor(p.SubInk);
            });
        });

        // The file name joins the title, the level label and a local timestamp to the second, and
        // MakeSafeFileName is applied to the whole name.
        var path = Path.Combine(request.OutputDirectory, PdfReportComponents.MakeSafeFileName(
            $"{request.Title}_{levelLabel}_{DateTime.Now:yyyyMMdd_HHmmss}.pdf"));
        document.GeneratePdf(path);
        // Read from the written file after GeneratePdf; the result and the status message both
        // report this figure.
        var pageCount = PdfPageCounter.Count(path);
        return new LecturerKitPdfResult(path, new FileInfo(path).Length, pageCount, DateTimeOffset.Now,
            $"講師キットPDF（{levelLabel}・{pageCount}頁）を作成しました。");
    }
}
