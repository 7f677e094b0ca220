/*
 * Scores one-to-one and group compatibility with the Ashtakuta engine, turns a computed reading
 * into labelled report lines for full, period-timeline and lifetime reports, and builds preview
 * pages or a PDF from the same kind of request. Preview and export both choose their content
 * through MapKind and BuildLinesFor, so the preview shows the pages the PDF would contain. The
 * compatibility kind reads LastCompatibility, which only ComputeOneToOneCompatibility sets; every
 * other kind needs LastReading and non-blank PreviewText. Failures are reported through status
 * strings rather than thrown, and a preview call made while one is running returns without
 * rendering.
 */
using CommunityToolkit.Mvvm.Input;
using FortuneKit.Application.Operations;
using FortuneKit.Presentation.ViewModels;
using JyotishPro.Application.Operations;
using JyotishPro.Core.Domain;
using JyotishPro.Presentation.Models;
using JyotishPro.Text.Library;

namespace JyotishPro.Presentation.ViewModels;

public partial class ShellViewModel : FortuneShellViewModelBase
{
    /// <summary>
    /// 相性鑑定（顧客Bを地域DBで解決 → 計算 → アシュタクータ）を同期実行する。成功時 true。
    /// </summary>
    public bool ComputeOneToOneCompatibility()
    {
        // The trial check runs before any calculation, and each early exit sets the summary and
        // the status bar to the same message and returns false, so a caller only needs to test the
        // bool.
        if (IsTrial)
        {
            CompatibilitySummary = "体験版では相性鑑定はご利用いただけません。ライセンス認証で相性鑑定が使えるようになります。";
            StatusMessage = CompatibilitySummary;
            return false;
        }
        // The person's own chart is the reading already computed on the intake screen; it is
        // passed to the engine as the first party.
        var self = LastReading;
        if (self is null)
        {
            CompatibilitySummary = "先に鑑定入力でご本人の命式を計算してください。";
            StatusMessage = CompatibilitySummary;
            return false;
        }
        // The partner is chosen in this order: the explicit selection, then the first customer
        // whose id differs from the selected customer, then the first customer at all. With
        // customers [A, B], A selected and no partner chosen, B is used; with only A registered, A
        // is used.
        var other = SelectedCompatibilityCustomerB ?? Customers.FirstOrDefault(c => c.CustomerId != SelectedCustomer?.CustomerId) ?? Customers.FirstOrDefault();
        if (other is null)
        {
            CompatibilitySummary = "相性鑑定の相手が選択されていません。顧客を登録してください。";
            StatusMessage = CompatibilitySummary;
            return false;
        }

        // A null result means birth data could not be built for the partner, and the message asks
        // for a birthplace in customer management.
        var otherBirth = ResolveBirthDataForCustomer(other);
        if (otherBirth is null)
        {
            CompatibilitySummary = $"「{other.DisplayName}」の出生地が未設定のため計算できません。顧客管理で出生地を登録してください。";
            StatusMessage = CompatibilitySummary;
            return false;
        }

        try
        {
            // The partner's chart is calculated with the settings of the ruleset selected now.
            var settings = BuildChartSettings(CurrentRuleset);
            var bride = _engine.Calculate(otherBirth, settings);
            // Self goes in first and the partner second, so the result's Groom fields describe
            // self and its Bride fields describe the partner, as the summary below assumes.
            var result = _engine.ComputeAshtakuta(self, bride);
            var nameSelf = DisplayNameOrGuest();
            // Assigning LastCompatibility is what makes the compatibility preview and PDF
            // available, because BuildCompatibilityExportContent returns null until it is set.
            LastCompatibility = new CompatibilityView(nameSelf, other.DisplayName, self, bride, result);
            // Rows from the previous pair are cleared first, then one row is added per kuta with
            // its Japanese name, points, maximum and detail.
            KutaRows.Clear();
            foreach (var kuta in result.Kutas)
            {
                KutaRows.Add(new KutaRow(JyotishGlossary.JapaneseName(kuta.Type), kuta.Points, kuta.MaxPoints, kuta.Detail));
            }

            AshtakutaSvg = FortuneChartSvgBuilder.AshtakutaBarSvg(result);
            CompatibilityReadingText = _compatibilityTextGenerator.Generate(result);
            // Manglik counts as present when either the Lagna flag or the Moon flag is set; for
            // example, Lagna false and Moon true shows 該当.
            CompatibilitySummary =
                $"{nameSelf} と {other.DisplayName}　合計 {result.TotalPoints} / {result.MaxPoints}　" +
                $"マンガル・ドーシャ: 本人 {(result.GroomManglik.IsManglikFromLagna || result.GroomManglik.IsManglikFromMoon ? "該当" : "非該当")}／" +
                $"相手 {(result.BrideManglik.IsManglikFromLagna || result.BrideManglik.IsManglikFromMoon ? "該当" : "非該当")}";
            StatusMessage = $"{nameSelf} と {other.DisplayName} の相性を計算しました。";
            return true;
        }
        catch (Exception ex)
        {
            // Failures from calculation, scoring or text generation become a message, and the
            // method returns false instead of throwing.
            CompatibilitySummary = "相性鑑定でエラーが発生しました: " + ex.Message;
            StatusMessage = CompatibilitySummary;
            return false;
        }
    }

    /// <summary>
    /// RelayCommand generates a bindable command for this method.
    /// </summary>
    [RelayCommand]
    private void ComputeGroupCompatibility()
    {
        // In trial mode only GroupSummary is set; the status bar is left unchanged.
        if (IsTrial) { GroupSummary = "体験版ではグループ相性はご利用いただけません。"; return; }
        // Only checked members take part, and fewer than two would give no pairs, so the method
        // stops here.
        var selected = GroupMembers.Where(m => m.IsSelected).Select(m => m.Customer).ToList();
        if (selected.Count < 2) { GroupSummary = "メンバーを2名以上選んでください。"; return; }
        try
        {
            var settings = BuildChartSettings(CurrentRuleset);
            // Charts are cached by CustomerId, so each member is calculated once even though they
            // appear in several pairs; four members give six pairs but only four calculations. A
            // member whose birth data cannot be resolved is not cached and is tried again for each
            // of their pairs.
            var readings = new Dictionary<string, JyotishReading>();
            JyotishReading? ReadingOf(CustomerListItem c)
            {
                if (readings.TryGetValue(c.CustomerId, out var cached)) return cached;
                var birth = ResolveBirthDataForCustomer(c);
                if (birth is null) return null;
                var reading = _engine.Calculate(birth, settings);
                readings[c.CustomerId] = reading;
                return reading;
            }

            GroupPairs.Clear();
            var all = new List<double>();
            // The i<j loop visits each unordered pair exactly once, in selection order, with
            // member i passed as the first party.
            for (var i = 0; i < selected.Count; i++)
            {
                for (var j = i + 1; j < selected.Count; j++)
                {
                    var ra = ReadingOf(selected[i]);
                    var rb = ReadingOf(selected[j]);
                    if (ra is null || rb is null)
                    {
                        // A pair with a missing birthplace still gets a row, scored 0 out of 36
                        // with a note, but its score is not added to all, so it does not pull the
                        // average down.
                        GroupPairs.Add(new GroupPairRow(selected[i].DisplayName, selected[j].DisplayName, 0, 36, "出生地未設定"));
                        continue;
                    }
                    var res = _engine.ComputeAshtakuta(ra, rb);
                    all.Add(res.TotalPoints);
                    GroupPairs.Add(new GroupPairRow(selected[i].DisplayName, selected[j].DisplayName, res.TotalPoints, res.MaxPoints, GradeOf(res.TotalPoints, res.MaxPoints)));
                }
            }
            // The chart is built from a snapshot of all rows, including the zero-score placeholder
            // rows.
            GroupCompatibilitySvg = FortuneChartSvgBuilder.GroupCompatibilityBarSvg(GroupPairs.ToList());
            // The average covers scored pairs only and is 0 when none could be scored. Scores of
            // 24 and 18 plus one unscored pair give 21.0, even though the summary reports three
            // pairs; the "/ 36" in the text is fixed.
            var avg = all.Count == 0 ? 0 : all.Average();
            GroupSummary = $"{selected.Count} 名・{GroupPairs.Count} 組の相性を計算しました（平均 {avg:0.0} / 36）。";
            StatusMessage = $"{selected.Count} 名のグループ相性を計算しました。";
        }
        catch (Exception ex) { GroupSummary = "計算でエラーが発生しました: " + ex.Message; }
    }

    /// <summary>
    /// Grades by the ratio of points to maximum: 27/36 = 0.75 gives 良好, 18/36 = 0.5 gives 普通, 11/36
    /// ≈ 0.31 gives 要工夫, and 10/36 ≈ 0.28 gives 要配慮. A zero or negative maximum counts as ratio 0,
    /// which gives 要配慮.
    /// </summary>
    private static string GradeOf(double points, double max)
    {
        var r = max <= 0 ? 0 : points / max;
        return r >= 0.75 ? "良好" : r >= 0.5 ? "普通" : r >= 0.3 ? "要工夫" : "要配慮";
    }

    private bool _previewRefreshPending;

    [RelayCommand]
    private async Task RefreshPreviewAsync(string? kind = null)
    {
        // This guard makes a second refresh while one is rendering return immediately; a theme
        // change during rendering is queued and re-rendered once the current render finishes.
        if (IsPreviewBusy)
        {
            return;
        }

        // A blank kind keeps the previously shown kind, which lets a theme change re-render the
        // same report.
        _previewKind = string.IsNullOrWhiteSpace(kind) ? _previewKind : kind;
        var request = BuildPreviewRequest(_previewKind);
        // No request means the chosen kind has no content yet; the busy flag is never set on this
        // path.
        if (request is null)
        {
            PreviewStatus = "プレビューは命式計算後に表示できます。";
            return;
        }

        IsPreviewBusy = true;
        PreviewStatus = "プレビューを生成中…";
        try
        {
            // 重い再レンダリングは UI スレッドから外す。
            var pages = await Task.Run(() => _previewer.RenderPagesAsync(request));
            // Old pages are replaced only after rendering succeeds, so on an exception the
            // previous pages stay visible.
            PreviewPages.Clear();
            foreach (var page in pages)
            {
                PreviewPages.Add(page);
            }

            // Falls back to 既定 when the selected theme id matches no option.
            var selectedDesign = PdfDesignThemeOptions.FirstOrDefault(t => t.Id == SelectedDesignThemeId)?.DisplayName
                                 ?? "既定";
            PreviewStatus = $"全{pages.Count}ページ ／ デザイン: {selectedDesign}（出力と同じ実ページ）";
        }
        catch (Exception ex)
        {
            PreviewStatus = "プレビュー生成でエラー: " + ex.Message;
        }
        finally
        {
            // Clearing the flag in finally, on success and failure alike, keeps later refreshes
            // from being blocked.
            IsPreviewBusy = false;
        }

        if (_previewRefreshPending)
        {
            _previewRefreshPending = false;
            await RefreshPreviewAsync(_previewKind);
        }
    }

    /// <summary>
    /// Re-renders only when a preview is already shown or is being rendered, and reuses the last
    /// kind. The task is discarded because RefreshPreviewAsync catches its own exceptions.
    /// </summary>
    protected override void OnDesignThemeChanged()
    {
        if (IsPreviewBusy)
        {
            _previewRefreshPending = true;
        }
        else if (PreviewPages.Count > 0)
        {
            _ = RefreshPreviewAsync(_previewKind);
        }
    }

    /// <summary>
    /// Matching ignores case for the ASCII names and also accepts Japanese names for the lifetime
    /// report; null, empty or unknown input maps to Full. For example, "Dasha" maps to DashaTimeline and ""
    /// maps to Full.
    /// </summary>
    private static ReportExportKind MapKind(string? kind) => (kind ?? "").ToLowerInvariant() switch
    {
        "summary" => ReportExportKind.Summary,
        "dasha" => ReportExportKind.DashaTimeline,
        "compatibility" => ReportExportKind.Compatibility,
        "lifetime" or "一生" or "一生鑑定書" => ReportExportKind.Lifetime,
        _ => ReportExportKind.Full
    };

    /// <summary>
    /// Lines come out in report order: five chart header lines, graha positions, notable dignities,
    /// the period active now, formed yogas, Sade Sati, and finally the V2 chapter lines.
    /// </summary>
    public IReadOnlyList<ReadingLineDto> BuildReportLines(JyotishReading reading)
    {
        var lines = new List<ReadingLineDto>
        {
            new("命式", "氏名", DisplayNameOrGuest(), ""),
            new("命式", "出生日時", $"{reading.Chart.BirthData.Year}/{reading.Chart.BirthData.Month:00}/{reading.Chart.BirthData.Day:00} {reading.Chart.BirthData.Hour:00}:{reading.Chart.BirthData.Minute:00}", ""),
            new("命式", "出生地", reading.Chart.BirthData.PlaceName, ""),
            new("命式", "流派", CurrentRuleset.DisplayName, CurrentRuleset.Description),
            new("命式", "ラグナ", $"{JyotishGlossary.JapaneseName(reading.Chart.AscendantRashi)} {DegText(reading.Chart.AscendantDegreeInRashi)}", ""),
        };
        // Grahas are sorted by their enum value, so their order follows the enum declaration and
        // not the order of the reading's list.
        foreach (var position in reading.Positions.OrderBy(p => (int)p.Graha))
        {
            lines.Add(new ReadingLineDto("グラハ", JyotishGlossary.JapaneseName(position.Graha), $"{JyotishGlossary.JapaneseName(position.Rashi)} {DegText(position.DegreeInRashi)}", $"第{position.Nakshatra.Number}宿 {position.Nakshatra.JapaneseKana} 第{position.Nakshatra.Pada}パダ{(position.IsRetrograde ? "／逆行" : "")}{(position.IsCombust ? "／コンバスト" : "")}"));
        }
        // Only these four dignity statuses produce a line; a graha with any other status is left
        // out of the dignity section.
        foreach (var dignity in reading.Dignities.OrderBy(d => (int)d.Graha).Where(d => d.Status is DignityStatus.Exalted or DignityStatus.Moolatrikona or DignityStatus.OwnSign or DignityStatus.Debilitated))
        {
            lines.Add(new ReadingLineDto("品位", JyotishGlossary.JapaneseName(dignity.Graha), JyotishGlossary.JapaneseName(dignity.Status), dignity.Notes));
        }
        // 現在時刻で特定したダシャー
        var active = JyotishPro.Core.Dasha.VimshottariCalculator.FindActive(reading.VimshottariTimeline, DateTimeOffset.UtcNow);
        // The active period depends on the moment the lines are built, and when no period contains
        // that moment no present-period lines are added.
        if (active is { } a)
        {
            lines.Add(new ReadingLineDto("ダシャー現況", "マハーダシャー", JyotishGlossary.JapaneseName(a.Maha.Lord), $"{Dt(a.Maha.StartUtc)} - {Dt(a.Maha.EndUtc)}"));
            if (a.Antar is not null)
            {
                lines.Add(new ReadingLineDto("ダシャー現況", "アンタルダシャー", JyotishGlossary.JapaneseName(a.Antar.Lord), $"{Dt(a.Antar.StartUtc)} - {Dt(a.Antar.EndUtc)}"));
            }
        }
        foreach (var yoga in reading.Yogas.Where(y => y.IsFormed))
        {
            lines.Add(new ReadingLineDto("ヨーガ", yoga.Name, yoga.Category, yoga.ConditionSummary));
        }
        // The phase is named only when Sade Sati is active; otherwise the value is 非該当.
        lines.Add(new ReadingLineDto("サデサティ", "判定", reading.SadeSati.IsActive ? JyotishGlossary.JapaneseName(reading.SadeSati.Phase) : "非該当", ""));
        lines.AddRange(BuildV2ChapterLines(reading));
        return lines;
    }

    /// <summary>
    /// Builds the period-timeline report: the same five header lines as the full report, the period
    /// active now, then every maha period followed by its antar periods.
    /// </summary>
    private IReadOnlyList<ReadingLineDto> BuildDashaReportLines(JyotishReading reading)
    {
        var lines = new List<ReadingLineDto>
        {
            new("命式", "氏名", DisplayNameOrGuest(), ""),
            new("命式", "出生日時", $"{reading.Chart.BirthData.Year}/{reading.Chart.BirthData.Month:00}/{reading.Chart.BirthData.Day:00} {reading.Chart.BirthData.Hour:00}:{reading.Chart.BirthData.Minute:00}", ""),
            new("命式", "出生地", reading.Chart.BirthData.PlaceName, ""),
            new("命式", "流派", CurrentRuleset.DisplayName, CurrentRuleset.Description),
            new("命式", "ラグナ", $"{JyotishGlossary.JapaneseName(reading.Chart.AscendantRashi)} {DegText(reading.Chart.AscendantDegreeInRashi)}", ""),
        };

        var active = JyotishPro.Core.Dasha.VimshottariCalculator.FindActive(
            reading.VimshottariTimeline, DateTimeOffset.UtcNow);
        if (active is { } a)
        {
            lines.Add(new ReadingLineDto("ダシャー現況", "マハーダシャー", JyotishGlossary.JapaneseName(a.Maha.Lord), $"{Dt(a.Maha.StartUtc)} - {Dt(a.Maha.EndUtc)}"));
            if (a.Antar is not null)
            {
                lines.Add(new ReadingLineDto("ダシャー現況", "アンタルダシャー", JyotishGlossary.JapaneseName(a.Antar.Lord), $"{Dt(a.Antar.StartUtc)} - {Dt(a.Antar.EndUtc)}"));
            }
        }

        foreach (var maha in reading.VimshottariTimeline.MahaDashaPeriods)
        {
            // The fourth column gives each period's length from YearsText; antar rows below are
            // indented with a full-width space and a branch mark so they sit under their maha row.
            lines.Add(new ReadingLineDto("ダシャー全期", $"マハーダシャー：{JyotishGlossary.JapaneseName(maha.Lord)}", $"{Dt(maha.StartUtc)} - {Dt(maha.EndUtc)}", YearsText(maha.StartUtc, maha.EndUtc)));
            foreach (var antar in maha.Children)
            {
                lines.Add(new ReadingLineDto("ダシャー全期", $"　└アンタル：{JyotishGlossary.JapaneseName(antar.Lord)}", $"{Dt(antar.StartUtc)} - {Dt(antar.EndUtc)}", YearsText(antar.StartUtc, antar.EndUtc)));
            }
        }

        return lines;
    }

    /// <summary>
    /// Builds the compatibility content shared by the preview and the PDF from LastCompatibility,
    /// returning null when no pair has been scored. The tuple carries the joined pair name, the
    /// full reading text and the report lines.
    /// </summary>
    private (string PairName, string FullText, IReadOnlyList<ReadingLineDto> Lines)? BuildCompatibilityExportContent()
    {
        var c = LastCompatibility;
        if (c is null) return null;
        var names = $"{c.NameA}＆{c.NameB}";
        var lines = new List<ReadingLineDto>
        {
            new("相性", "お相手A", c.NameA, ""),
            new("相性", "お相手B", c.NameB, ""),
            new("相性", "合計得点", $"{c.Result.TotalPoints} / {c.Result.MaxPoints}", ""),
        };
        foreach (var k in c.Result.Kutas)
            lines.Add(new ReadingLineDto("クータ", JyotishGlossary.JapaneseName(k.Type), $"{k.Points} / {k.MaxPoints}", k.Detail));
        lines.Add(new ReadingLineDto("相性", "マンガル・ドーシャ（お相手A）",
            c.Result.GroomManglik.IsManglikFromLagna || c.Result.GroomManglik.IsManglikFromMoon ? "該当" : "非該当",
            string.Join("、", c.Result.GroomManglik.CancellationReasons)));
        lines.Add(new ReadingLineDto("相性", "マンガル・ドーシャ（お相手B）",
            c.Result.BrideManglik.IsManglikFromLagna || c.Result.BrideManglik.IsManglikFromMoon ? "該当" : "非該当",
            string.Join("、", c.Result.BrideManglik.CancellationReasons)));
        // The full text is generated again from the stored result and does not use
        // CompatibilityReadingText.
        var full = _compatibilityTextGenerator.Generate(c.Result);
        return (names, full, lines);
    }

    [RelayCommand]
    private async Task ExportPdfReportAsync(string? kind = null)
    {
        var exportKind = MapKind(kind);

        (string PairName, string FullText, IReadOnlyList<ReadingLineDto> Lines)? compatibility = null;
        // The compatibility kind needs only a scored pair; every other kind needs a computed
        // reading and non-blank preview text.
        if (exportKind == ReportExportKind.Compatibility)
        {
            compatibility = BuildCompatibilityExportContent();
            if (compatibility is null)
            {
                PdfStatusMessage = "相性鑑定書は「相性鑑定」画面で相性を計算してから作成できます。";
                return;
            }
        }
        else if (LastReading is null || string.IsNullOrWhiteSpace(PreviewText))
        {
            PdfStatusMessage = "PDFは命式計算後に作成できます。";
            return;
        }
        // 保存先：毎回確認する設定なら選ばせる／固定なら聞かない
        var folder = PdfSaveFolderDisplay;
        if (AskPdfLocationEachTime)
        {
            var picked = SaveLocationPicker.PickFolder("PDF鑑定書の保存先を選択", folder);
            if (picked is null)
            {
                PdfStatusMessage = "PDF作成をキャンセルしました（保存先が選択されていません）。";
                return;
            }
            folder = picked;
        }
        // The chosen folder is stored in the property and in AppState before the export runs, so
        // it is kept even when the export then fails.
        PdfSaveFolder = folder;
        AppState.SetLastPdfFolder(folder);
        try
        {
            ReportExportRequest request;
            if (compatibility is { } content)
            {
                // The Ashtakuta bar chart fills the fourth chart slot and the first three are
                // empty strings; the chart is the one drawn by the last one-to-one computation.
                request = new ReportExportRequest(
                    CustomerName: content.PairName,
                    Theme: "相性鑑定",
                    RuleSetName: CompatibilityRuleSetLabel,
                    ReadingText: content.FullText,
                    SummaryLines: content.Lines,
                    OutputDirectory: folder,
                    Kind: exportKind,
                    Profile: CurrentProfile(),
                    ChartSvgs: new[] { "", "", "", AshtakutaSvg },
                    IsTrial: IsTrial,
                    DesignThemeId: SelectedDesignThemeId);
            }
            else
            {
                // Cannot be null here, because non-compatibility kinds already returned when
                // LastReading was null.
                var reading = LastReading!;
                var reportLines = BuildLinesFor(exportKind, reading);
                // The editor text wins whenever it is not null; the empty string is used only when
                // both the editor text and the preview text are null.
                request = new ReportExportRequest(
                    CustomerName: DisplayNameOrGuest(),
                    Theme: IntakeThemeText,
                    RuleSetName: CurrentRuleset.DisplayName,
                    ReadingText: ReadingEditorText ?? PreviewText ?? "",
                    SummaryLines: reportLines,
                    OutputDirectory: folder,
                    Kind: exportKind,
                    Profile: CurrentProfile(),
                    ChartSvgs: BuildPersonalChartSvgs(reading),
                    IsTrial: IsTrial,
                    DesignThemeId: SelectedDesignThemeId);
            }
            // The result message and the output path are shown on separate lines.
            var result = await _exportPdf.ExecuteAsync(request);
            PdfStatusMessage = result.Message + "\n" + result.OutputPath;
            StatusMessage = result.Message;
        }
        catch (Exception ex)
        {
            PdfStatusMessage = "PDF作成でエラーが発生しました: " + ex.Message;
        }
    }

    /// <summary>レンダ対象ごとのリクエストを組み立てる（PDF と同一ロジック）。</summary>
    private ReportExportRequest? BuildPreviewRequest(string? kind)
    {
        // Builds the same request as the export but writes to the temp folder and never asks for a
        // save location; null means there is nothing to preview for this kind.
        var exportKind = MapKind(kind);
        if (exportKind == ReportExportKind.Compatibility)
        {
            var c = BuildCompatibilityExportContent();
            if (c is null) return null;
            return new ReportExportRequest(
                CustomerName: c.Value.PairName,
                Theme: "相性鑑定",
                RuleSetName: CompatibilityRuleSetLabel,
                ReadingText: c.Value.FullText,
                SummaryLines: c.Value.Lines,
                OutputDirectory: Path.GetTempPath(),
                Kind: exportKind,
                Profile: CurrentProfile(),
                ChartSvgs: new[] { "", "", "", AshtakutaSvg },
                IsTrial: IsTrial,
                DesignThemeId: SelectedDesignThemeId);
        }

        // Non-compatibility kinds need the same conditions as the export, so a preview is never
        // offered where a PDF could not be made.
        if (LastReading is null || string.IsNullOrWhiteSpace(PreviewText)) return null;
        var reading = LastReading;
        var lines = BuildLinesFor(exportKind, reading);
        return new ReportExportRequest(
            CustomerName: DisplayNameOrGuest(),
            Theme: IntakeThemeText,
            RuleSetName: CurrentRuleset.DisplayName,
            ReadingText: ReadingEditorText ?? PreviewText ?? "",
            SummaryLines: lines,
            OutputDirectory: Path.GetTempPath(),
            Kind: exportKind,
            Profile: CurrentProfile(),
            ChartSvgs: BuildPersonalChartSvgs(reading),
            IsTrial: IsTrial,
            DesignThemeId: SelectedDesignThemeId);
    }

    /// <summary>
    /// Dasha and Lifetime get their own lines, while Full and Summary both get the full-report
    /// lines; the compatibility kind is handled by the callers before they reach here.
    /// </summary>
    private IReadOnlyList<ReadingLineDto> BuildLinesFor(ReportExportKind exportKind, JyotishReading reading)
    {
        if (exportKind == ReportExportKind.DashaTimeline)
        {
            return BuildDashaReportLines(reading);
        }

        if (exportKind == ReportExportKind.Lifetime)
        {
            // 一生テンプレ → 一生向け深読み → V2 章 の順。
            return LifetimeReportLineBuilder.BuildAll(reading, _master, _engine, DisplayNameOrGuest(), CurrentRuleset.DisplayName)
                .Concat(BuildLifetimeDeepDiveLines(reading))
                .Concat(BuildV2ChapterLines(reading))
                .ToList();
        }

        return BuildReportLines(reading);
    }

    /// <summary>
    /// 一生鑑定書の<b>一生ダシャー期深読み</b>。マハーダシャーごとに星×分野と
    /// マハー期×アンタル期の読みを 1 要素＝1 行で出す。
    /// 出力ゲート：<see cref="PremiumReadingLibrary.Enabled"/> が真の時のみ非空
    /// （偽の間は一行も出さない）。
    /// </summary>
    public static IReadOnlyList<ReadingLineDto> BuildLifetimeDeepDiveLines(JyotishReading reading)
    {
        // Returns an empty list when PremiumReadingLibrary.Enabled is false.
        var lines = new List<ReadingLineDto>();
        if (!PremiumReadingLibrary.Enabled) return lines;   // ゲートの間は一行も出さない

        // n numbers the maha periods from 1 in timeline order to form the MD1, MD2 labels; it
        // increases even for a period that yields no lines, so each label matches the period's
        // position.
        var n = 0;
        foreach (var md in reading.VimshottariTimeline.MahaDashaPeriods)
        {
            n++;

            // 星×（人生領域の）分野
            foreach (var key in DashaLordDomainLibrary.DomainKeys)
            {
                // A lord and domain pair with no library entry is skipped without a line.
                var entry = DashaLordDomainLibrary.Find(md.Lord, key);
                if (entry is null) continue;
                lines.Add(new ReadingLineDto("一生ダシャー期深読み", $"MD{n}分野:{DashaLordDomainLibrary.DomainLabel(key)}", entry.Title, entry.Body));
            }
            // マハー期×アンター期の副運
            foreach (var antar in md.Children)
            {
                // Lookup is by maha lord and antar lord together, and a pair with no library entry
                // adds no line.
                var pair = MdAdPairLibrary.Find(md.Lord, antar.Lord);
                if (pair is null) continue;
                lines.Add(new ReadingLineDto("一生ダシャー期深読み", $"MD{n}副運:{JyotishGlossary.JapaneseName(antar.Lord)}", pair.Title, pair.Body));
            }
        }
        return lines;
    }
}
