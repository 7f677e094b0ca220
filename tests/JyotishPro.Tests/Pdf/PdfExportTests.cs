/*
 * Every export job of 005 on readings the engine computed: each writes its file, and its result
 * reports the path, the size and the page count. Also the PNG preview, trial versus licensed
 * output, and the failures the exporters report (life map with repeated years, family matrix with
 * too few members).
 */
using System.Text;
using FortuneKit.Application.Operations;
using FortuneKit.Application.Practice;
using FortuneKit.Domain;
using JyotishPro.Application.Learning;
using JyotishPro.Application.Operations;
using JyotishPro.Core.Domain;
using JyotishPro.Pdf;
using JyotishPro.Rulesets;
using JyotishPro.Text;
using SkiaSharp;

namespace JyotishPro.Tests;

/// <summary>
/// Each test builds its request from the shared engine readings and writes into its own temporary
/// folder. It then checks the result against the file on disk. AssertPdf checks every PDF the same
/// way: the reported size must equal the file length, the header must be PDF, and the page count
/// comes from PdfReadings' own regex over the page tree, never from the exporter. Where an exporter
/// reports its own page count, that number must match the page tree too. The two failure tests also
/// check that nothing was left in the folder.
/// </summary>
public sealed class PdfExportTests : IDisposable
{
    /// <summary>
    /// CreateTempSubdirectory gives each test instance a unique folder, so the
    /// Assert.Empty(Directory.GetFiles) checks in the failure tests see only what that test wrote.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("pdf-").FullName;

    /// <summary>
    /// The recursive delete removes every file the test's exporters left, including PDFs the
    /// asserts only read.
    /// </summary>
    public void Dispose() => Directory.Delete(_dir, true);

    /// <summary>The file exists with the reported size, is a PDF, and has at least minPages pages; when pages
    /// is given (the count the exporter reported), the file's page tree has exactly that many.</summary>
    private static void AssertPdf(string path, long bytes, int minPages, int? pages = null)
    {
        // The reported byte count must equal the on-disk length exactly, so a result that counts
        // bytes before a final flush or trailer would fail here.
        Assert.Equal(bytes, new FileInfo(path).Length);
        // Reads the whole file and decodes only its first four bytes; a file shorter than four
        // bytes makes GetString throw instead of failing the assert.
        Assert.Equal("%PDF", Encoding.ASCII.GetString(File.ReadAllBytes(path), 0, 4));
        // The page count is parsed independently of the exporter, so both the minimum and the
        // reported count are checked against the file itself.
        var actualPages = PdfReadings.PageTreeCount(path);
        // Report exports pass no count, so for them only the range below applies.
        if (pages is not null)
            Assert.Equal(actualPages, pages.Value);
        // The range runs from minPages up to a fixed cap of 200; for example, the calendar must
        // have between 14 and 200 pages.
        Assert.InRange(actualPages, minPages, 200);
    }

    /// <summary>
    /// Only the Compatibility kind swaps the standard reading text for an Ashtakuta text. Every
    /// kind gets the same report rows, the same chart SVGs and the same temp folder, and trial
    /// defaults to false.
    /// </summary>
    private ReportExportRequest Report(ReportExportKind kind, bool trial = false) =>
        new("山田 花子", "総合", "標準（ラヒリ）", kind == ReportExportKind.Compatibility ? CompatibilityText() : PdfReadings.Text,
            PdfReadings.Lines, _dir, kind, null, PdfReadings.Svgs, trial);

    /// <summary>
    /// Scores the shared Tokyo reading against a reading for 1988-02-03 and turns the Ashtakuta
    /// result into the text that the compatibility report prints.
    /// </summary>
    private static string CompatibilityText() =>
        new CompatibilityReadingTextGenerator().Generate(TextReadings.Engine.ComputeAshtakuta(PdfReadings.Person, TextReadings.Reading(1988, 2, 3)));

    /// <summary>
    /// Each row gives a kind, the word expected between "_インド占星術鑑定_" and the next "_" in the file
    /// name, and that kind's minimum page count.
    /// </summary>
    [Theory]
    [InlineData(ReportExportKind.Full, "標準", 12)]
    [InlineData(ReportExportKind.Summary, "要約版", 4)]
    [InlineData(ReportExportKind.DashaTimeline, "ダシャー年表", 6)]
    [InlineData(ReportExportKind.Compatibility, "相性", 5)]
    [InlineData(ReportExportKind.Lifetime, "一生鑑定書", 11)]
    public async Task Reading_report_is_written_in_each_kind(ReportExportKind kind, string suffix, int minPages)
    {
        var result = await new JyotishPdfReportExporter().ExportAsync(Report(kind));

        // Only the file name is matched, so the folder and the parts around the suffix may vary.
        Assert.Contains($"_インド占星術鑑定_{suffix}_", Path.GetFileName(result.OutputPath));
        AssertPdf(result.OutputPath, result.BytesWritten, minPages);
    }

    [Fact]
    public async Task Preview_renders_each_page_of_the_report_as_png_and_trial_pages_carry_the_watermark()
    {
        var exporter = new JyotishPdfReportExporter();
        // Renders the same summary request twice, once licensed and once trial, then exports it as
        // a PDF so the preview can be compared page for page.
        var licensed = await exporter.RenderPagesAsync(Report(ReportExportKind.Summary));
        var trial = await exporter.RenderPagesAsync(Report(ReportExportKind.Summary, trial: true));
        var pdf = await exporter.ExportAsync(Report(ReportExportKind.Summary));

        // One PNG per page: the preview count must equal the page tree count of the exported PDF.
        Assert.Equal(PdfReadings.PageTreeCount(pdf.OutputPath), licensed.Count);
        Assert.Equal(licensed.Count, trial.Count);
        // [^1] is the closing page, which has the same text in both renders, so any pixel
        // difference comes from the watermark.
        using var a = SKBitmap.Decode(licensed[^1]);
        using var b = SKBitmap.Decode(trial[^1]);
        // A4 is 210 mm wide, so at 150 dpi it is 210 / 25.4 × 150 ≈ 1240.2 pixels; the range
        // allows the width to round either way.
        Assert.InRange(a.Width, 1240, 1241); // A4 at 150 dpi
        // The closing page is the same text in both; the trial one has the watermark over its middle.
        var differing = 0;
        // Samples every second row and column across the middle third. At about 1754 pixels high
        // that is roughly 293 rows × 620 columns ≈ 181,000 samples.
        for (var y = a.Height / 3; y < a.Height * 2 / 3; y += 2)
            for (var x = 0; x < a.Width; x += 2)
                differing += a.GetPixel(x, y) != b.GetPixel(x, y) ? 1 : 0;
        // More than 2000 differing samples, about 1% of those checked, is required, so a few stray
        // pixels do not count as a watermark.
        Assert.True(differing > 2000, $"{differing} pixels differ");
    }

    [Fact]
    public void Panchanga_calendar_has_a_cover_twelve_months_and_a_closing_page()
    {
        // A 2026 calendar must have at least 14 pages (cover, twelve months, closing), and the
        // exporter's PageCount must equal the page tree count.
        var r = new PanchangaCalendarPdfExporter(TextReadings.Engine).Export(new PanchangaCalendarPdfRequest(2026, _dir));
        AssertPdf(r.OutputPath, r.BytesWritten, 14, r.PageCount);
    }

    [Fact]
    public void Takujitsu_report_lists_candidate_days()
    {
        // Searches a 60-day window starting 2026-03-01 for the "総合" theme. At least one candidate
        // day must be recommended and no more than 30.
        var r = new TakujitsuReportPdfExporter(TextReadings.Engine).Export(new TakujitsuReportPdfRequest("総合", new DateOnly(2026, 3, 1), 60, _dir, "山田 花子"));
        AssertPdf(r.OutputPath, r.BytesWritten, 3, r.PageCount);
        Assert.InRange(r.RecommendedCount, 1, 30);
    }

    [Fact]
    public void Kaiun_techo_has_sixteen_sections()
    {
        // Sixteen sections means at least sixteen pages for the 2026 notebook.
        var r = new KaiunTechoPdfExporter(TextReadings.Engine).Export(new KaiunTechoPdfRequest("山田 花子", 2026, PdfReadings.Person, _dir));
        AssertPdf(r.OutputPath, r.BytesWritten, 16, r.PageCount);
    }

    [Fact]
    public void Diff_report_lists_changes_since_the_last_reading_and_ahead()
    {
        var asOf = TextReadings.AsOf;
        // The "since" timeline covers the two years up to AsOf, and the "ahead" timeline the six
        // months after it.
        var since = JyotishChangeTimelineBuilder.Build(TextReadings.Engine, PdfReadings.Person, asOf.AddYears(-2), asOf);
        var ahead = JyotishChangeTimelineBuilder.Build(TextReadings.Engine, PdfReadings.Person, asOf, asOf.AddMonths(6));
        // The same two-year start date is passed as the last reading date. The `!` asserts that a
        // current dasha exists at AsOf, since the request needs a summary.
        var r = new DiffReportPdfExporter().Export(new DiffReportPdfRequest("山田 花子", asOf.AddYears(-2), asOf, true, since, ahead,
            CurrentDashaSummary.Describe(PdfReadings.Person.VimshottariTimeline, asOf)!, _dir));
        AssertPdf(r.OutputPath, r.BytesWritten, 4, r.PageCount);
        // The message must give the combined number of changes; for example, 7 past and 3 ahead
        // must read "10 件".
        Assert.Contains($"{since.Count + ahead.Count} 件", r.Message);
    }

    [Fact]
    public void Monthly_deep_report_has_a_page_per_month()
    {
        // "indo-shu" selects a design theme by id; ShellTests shows the same id labelled 朱金 in the
        // preview status.
        var r = new MonthlyDeepReportPdfExporter(TextReadings.Engine, TextReadings.Master)
            .Export(new MonthlyDeepReportPdfRequest("山田 花子", 2026, PdfReadings.Person, _dir, DesignThemeId: "indo-shu"));
        AssertPdf(r.OutputPath, r.BytesWritten, 15, r.PageCount);
    }

    /// <summary>
    /// Two summary rows: the "命式" group must appear in the output, and the "ヨーガ" group's value
    /// "載らない" must not. The "{1}" in the value checks that braces come out as literal text.
    /// </summary>
    private TextReportExportResult TextReport(TextReportFormat format) =>
        new TextReportExporter().Export(new TextReportExportRequest("山田 花子", "総合", "標準（ラヒリ）", PdfReadings.Text,
            [new("命式", "ラグナ", "乙女座{1}", ""), new("ヨーガ", "除外", "載らない", "")], _dir, format));

    [Fact]
    public void Text_report_as_plain_text_is_utf8_with_bom_and_keeps_the_relevant_summary_groups()
    {
        var r = TextReport(TextReportFormat.PlainText);
        var bytes = File.ReadAllBytes(r.OutputPath);
        var text = Encoding.UTF8.GetString(bytes);

        // Extension and byte count are compared together as one tuple: ".txt", and the reported
        // size equals the bytes read.
        Assert.Equal((".txt", bytes.LongLength), (Path.GetExtension(r.OutputPath), r.BytesWritten));
        // The first three bytes must be the UTF-8 byte order mark EF BB BF.
        Assert.Equal([0xEF, 0xBB, 0xBF], bytes[..3]);
        // The first line of the reading text, trimmed of the '\r' that Split('\n') leaves, must
        // appear in the output.
        Assert.Contains(PdfReadings.Text.Split('\n')[0].Trim(), text);
        // A group prints as a "■" heading line and each row as "・label：value", both ending in
        // CRLF, with "{1}" left as it is.
        Assert.Contains("■命式\r\n・ラグナ：乙女座{1}\r\n", text);
        Assert.DoesNotContain("載らない", text);
        Assert.Contains(TextReportSections.MessagePlaceholderHeading, text);
    }

    [Fact]
    public void Text_report_as_rtf_is_ascii_with_unicode_escapes_and_bold_headings()
    {
        static string U(string s) => string.Concat(s.Select(c => $@"\u{(short)c}?"));
        var r = TextReport(TextReportFormat.Rtf);
        var bytes = File.ReadAllBytes(r.OutputPath);
        var rtf = Encoding.ASCII.GetString(bytes);

        Assert.Equal(".rtf", Path.GetExtension(r.OutputPath));
        Assert.True(bytes.All(b => b < 0x80));
        Assert.StartsWith(@"{\rtf1", rtf);
        Assert.EndsWith("}", rtf);
        // Headings are bold at \fs24, which is 12 pt because RTF counts font size in half-points.
        Assert.Contains(@"{\b\fs24 " + U("■命式") + @"}\par", rtf);
        // Only the Japanese part goes through U; the ASCII braces of "{1}" must be escaped as \{
        // and \} so RTF does not read them as a group.
        Assert.Contains("{" + U("・ラグナ：乙女座") + @"\{1\}}\par", rtf);
    }

    [Fact]
    public void Ics_calendar_holds_the_appointments_of_the_window_as_rfc5545_events()
    {
        // Every appointment starts at +09:00, and its menu text holds a comma and a semicolon,
        // which RFC 5545 TEXT values must escape.
        static AppointmentDto At(string id, int month, int day, int hour, string memo = "") =>
            new(id, "山田 花子", new DateTimeOffset(2026, month, day, hour, 0, 0, TimeSpan.FromHours(9)), 5000, "仕事, 転職; 相談", "予約", memo);
        // The window is 2026-03-01 plus 7 days. "before" (Feb 28 23:00) and "after" (Mar 8 09:00)
        // fall just outside it, while "first" (Mar 1 00:00) and "last" (Mar 7 23:00) sit on its
        // two edges. The memo of "last" has a newline and 40 '長' characters (120 UTF-8 bytes),
        // which forces line folding.
        var r = new IcsExporter().Export(new IcsExportRequest(
            [At("before", 2, 28, 23), At("first", 3, 1, 0), At("last", 3, 7, 23, "初回\n" + new string('長', 40)), At("after", 3, 8, 9)],
            new DateOnly(2026, 3, 1), 7, _dir));

        var raw = File.ReadAllText(r.OutputPath);
        // Undoes RFC 5545 folding, which continues a long line after CRLF plus one space, so
        // content checks can match whole properties.
        var text = raw.Replace("\r\n ", "");
        Assert.Equal((2, new FileInfo(r.OutputPath).Length), (r.EventCount, r.BytesWritten));
        // Each physical line may be at most 75 octets, as RFC 5545 requires, counted in UTF-8
        // bytes and not in characters.
        Assert.All(raw.Split("\r\n"), line => Assert.InRange(Encoding.UTF8.GetByteCount(line), 0, 75));
        // Once the CRLFs are removed, no bare LF may remain; the memo's newline must appear only
        // as an escaped \n.
        Assert.DoesNotContain('\n', raw.Replace("\r\n", ""));
        Assert.StartsWith("BEGIN:VCALENDAR\r\nVERSION:2.0\r\n", raw);
        Assert.EndsWith("END:VCALENDAR\r\n", raw);
        // Only the two in-window appointments appear, in order, with UIDs of the form
        // id@jyotishpro.
        Assert.Equal(["UID:first@jyotishpro", "UID:last@jyotishpro"], text.Split("\r\n").Where(l => l.StartsWith("UID:")));
        // Start times are written in UTC: 2026-03-01 00:00 at +09:00 is 2026-02-28 15:00Z.
        Assert.Contains("DTSTART:20260228T150000Z\r\n", text);
        Assert.Contains("SUMMARY:鑑定：山田 花子 様（仕事\\, 転職\\; 相談）\r\n", text);
        // The description starts with the status and joins the memo's lines with an escaped \n;
        // the 40-character line must come through unfolding intact.
        Assert.Contains($"DESCRIPTION:状態：予約\\n初回\\n{new string('長', 40)}\r\n", text);
    }

    [Fact]
    public void Life_map_has_a_cover_and_the_theme_by_year_grid()
    {
        // Five consecutive years with no compatibility readings give exactly two pages, a cover
        // and one grid page.
        var r = new LifeMapPdfExporter(TextReadings.Engine, TextReadings.Master)
            .Export(new LifeMapPdfRequest("山田 花子", PdfReadings.Person, [2026, 2027, 2028, 2029, 2030], _dir));
        AssertPdf(r.OutputPath, r.BytesWritten, 2, r.PageCount);
        Assert.Equal(2, r.PageCount);
    }

    [Fact]
    public void Life_map_with_a_repeated_year_and_a_compatibility_row_returns_a_failure()
    {
        // The year 2026 appears twice, and compatibility readings A and B are also given.
        var r = new LifeMapPdfExporter(TextReadings.Engine, TextReadings.Master).Export(new LifeMapPdfRequest(
            "山田 花子", PdfReadings.Person, [2026, 2027, 2026], _dir,
            CompatibilityReadingA: PdfReadings.Person, CompatibilityReadingB: TextReadings.Reading(1988, 2, 3)));

        // A failed export returns an empty path with zero bytes and zero pages, reports the error
        // in its message, and leaves no file in the folder.
        Assert.Equal(("", 0L, 0), (r.OutputPath, r.BytesWritten, r.PageCount));
        Assert.Contains("作成に失敗しました", r.Message);
        Assert.Empty(Directory.GetFiles(_dir));
    }

    [Fact]
    public void Theme_detail_has_two_pages()
    {
        // The Health theme over three non-consecutive years must fit on exactly two pages.
        var r = new ThemeDetailPdfExporter(TextReadings.Engine, TextReadings.Master)
            .Export(new ThemeDetailPdfRequest("山田 花子", PdfReadings.Person, ThemeKind.Health, [2026, 2028, 2030], _dir));
        AssertPdf(r.OutputPath, r.BytesWritten, 2, r.PageCount);
        Assert.Equal(2, r.PageCount);
    }

    [Fact]
    public void Rule_set_comparison_covers_every_catalog_rule_set()
    {
        // Computes the comparison for every rule set of the default catalog, using the default
        // birth data at AsOf; the message must carry that count followed by "流派".
        var entries = RuleSetComparisonBuilder.Compare(TextReadings.Engine, new DefaultRulesetCatalog(), TextReadings.Birth(), TextReadings.AsOf);
        var r = new RuleSetComparisonPdfExporter().Export(new RuleSetComparisonPdfRequest("山田 花子", entries, _dir));
        AssertPdf(r.OutputPath, r.BytesWritten, 6, r.PageCount);
        Assert.Contains($"{entries.Count}流派", r.Message);
    }

    [Fact]
    public void Family_matrix_scores_every_pair_and_refuses_fewer_than_three_members()
    {
        // Three members give 3 × 2 / 2 = 3 pairs, the smallest matrix the exporter accepts.
        FamilyMatrixMember[] members =
        [
            new("山田 花子", PdfReadings.Person), new("山田 太郎", TextReadings.Reading(1988, 2, 3)), new("山田 一郎", TextReadings.Reading(2015, 9, 20)),
        ];
        var exporter = new FamilyMatrixPdfExporter(TextReadings.Engine);
        var r = exporter.Export(new FamilyMatrixPdfRequest("山田家", members, _dir, IsTrial: true));
        AssertPdf(r.OutputPath, r.BytesWritten, 4, r.PageCount);
        Assert.Equal(3, r.PairCount);

        // Removes the first PDF so that the emptiness check below covers only the refused export.
        File.Delete(r.OutputPath);
        // Two members make Export throw ArgumentOutOfRangeException before any file is written.
        Assert.Throws<ArgumentOutOfRangeException>(() => exporter.Export(new FamilyMatrixPdfRequest("山田家", members[..2], _dir)));
        Assert.Empty(Directory.GetFiles(_dir));
    }

    [Fact]
    public void Mail_reading_prints_the_draft_sections()
    {
        var category = MailDraftBuilder.Categories[0];
        // Builds the draft from the first mail category with a target of 1600; the same number
        // goes into the request.
        var draft = MailDraftBuilder.Build(PdfReadings.Text, category.Id, 1600);
        var r = new MailReadingPdfExporter().Export(new MailReadingPdfRequest("山田 花子", category.Label, 1600, draft.Text,
            "山田 花子様\nこのたびはご依頼ありがとうございます。", "今後ともよろしくお願いいたします。", "本鑑定は傾向の整理です。", _dir));
        AssertPdf(r.OutputPath, r.BytesWritten, 1, r.PageCount);
        // CharCount must equal the length of the draft text in UTF-16 units, not the page text
        // around it.
        Assert.Equal(draft.Text.Length, r.CharCount);
    }

    [Fact]
    public void Lecturer_kit_has_cover_steps_exercises_answers_and_faq()
    {
        // The steps and the quiz are both built from the shared reading at the same level. One FAQ
        // entry is enough to need its own page, so at least five pages are expected.
        var level = LecturerKitLevel.Intermediate;
        var r = new LecturerKitPdfExporter().Export(new LecturerKitPdfRequest("インド占星術 講師キット", new DateOnly(1985, 6, 15), Gender.Female, level,
            LecturerKitContentBuilder.BuildSteps(PdfReadings.Person, level), [new("ラグナとは？", "上昇宮のこと。")],
            LecturerKitContentBuilder.BuildQuiz(PdfReadings.Person, TextReadings.Master, level), _dir));
        AssertPdf(r.OutputPath, r.BytesWritten, 5, r.PageCount);
    }

    [Fact]
    public void Follow_up_letters_have_a_summary_a_letter_per_customer_and_the_disclaimer()
    {
        var today = new DateOnly(2026, 3, 1);
        var birth = TextReadings.Birth(1985, 4, 10);
        // Detects follow-up events for customer "c1", born 1985-04-10, from 2026-03-01. The
        // Birthday assertion below requires April 10 to fall inside the window the detector
        // searches.
        var events = JyotishFollowUpDetector.Detect(TextReadings.Engine, TextReadings.Settings, "c1", "山田 花子", birth, new DateOnly(1985, 4, 10), today, 3);
        var dasha = CurrentDashaSummary.Describe(TextReadings.Engine.Calculate(birth, TextReadings.Settings).VimshottariTimeline, TextReadings.AsOf)!;
        FollowUpLetterInput[] letters = [new("c1", "山田 花子", dasha, events, "山田 花子様\nお元気でお過ごしでしょうか。", "またお目にかかれますように。")];

        // The period runs from today to three months later, and one letter is passed. The second
        // name list and the disclaimer are passed too; at least three pages are expected.
        var r = new FollowUpCenterPdfExporter().Export(new FollowUpCenterPdfRequest(today, today.AddMonths(3), 3, 2, letters, ["鈴木 太郎"], "本便りは目安です。", _dir));
        AssertPdf(r.OutputPath, r.BytesWritten, 3, r.PageCount);
        Assert.Contains(events, e => e.Kind == JyotishFollowUpKinds.Birthday);
        // One customer letter is expected, and the event count must equal the number of events
        // detected above.
        Assert.Equal((1, events.Count), (r.CustomerCount, r.EventCount));
    }

    [Fact]
    public void Prep_sheet_has_a_page_per_appointment()
    {
        var date = new DateOnly(2026, 3, 1);
        // First() takes the first Tokyo city, so the birth place string reads "東京都 <city>".
        var city = BirthPlaceGazetteer.CitiesIn("東京都").First();
        AppointmentDto Appointment(string name, int hour) => new("a" + hour, name, new DateTimeOffset(2026, 3, 1, hour, 0, 0, TimeSpan.FromHours(9)), 5000, "総合", "予約", "");
        // One appointment has a registered customer and full birth data; the other has a null
        // customer. The test requires at least one page for each, including the customer without a
        // chart.
        PrepSheetAppointmentInput[] inputs =
        [
            PrepSheetContentBuilder.Build(TextReadings.Engine, TextReadings.Settings, Appointment("山田 花子", 10),
                new("c1", "山田 花子", new DateOnly(1985, 6, 15), new TimeOnly(12, 0), Gender.Female, $"東京都 {city}"), date, null, null),
            PrepSheetContentBuilder.Build(TextReadings.Engine, TextReadings.Settings, Appointment("未登録 客", 14), null, date, null, null),
        ];
        var r = new PrepSheetPdfExporter().Export(new PrepSheetPdfRequest(date, inputs, _dir));
        AssertPdf(r.OutputPath, r.BytesWritten, 2, r.PageCount);
    }
}
