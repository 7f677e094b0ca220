/*
 * Backs the premium-only mail reading screen. SetChart receives the confirmed reading and
 * customer. GenerateDraft turns that reading into long text for the chosen topic and has
 * MailDraftBuilder fit it to the target length. ExportPdf fills placeholders in the templates and
 * passes everything to the PDF exporter. Templates are read once in the constructor and written
 * only by SaveTemplates, and failures are reported through Status instead of being thrown.
 */
using System.Collections.Generic;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FortuneKit.Application.Operations;
using JyotishPro.Application.Operations;
using JyotishPro.Application.Readings;
using JyotishPro.Core.Domain;
using JyotishPro.Presentation.Navigation;

namespace JyotishPro.Presentation.ViewModels;

/// <summary>
/// メール鑑定パック（プロプレミアム専用）の生成・出力画面。
/// 対象者を選ぶ→鑑定を実行→「メール本文ドラフトを生成」→手直し→「PDF」
/// </summary>
public sealed partial class MailReadingPackViewModel : ObservableObject
{
    private readonly IJyotishReadingTextGenerator _readingTextGenerator;
    private readonly IMailTemplateStore _templateStore;
    private readonly IMailReadingPdfExporter _pdfExporter;
    private readonly IPractitionerProfileStore _profileStore;

    /// <summary>
    /// Stays null outside the premium edition or before a reading is set, which disables draft
    /// generation.
    /// </summary>
    private JyotishReading? _reading;
    /// <summary>
    /// Starts as an empty string, so a first call with a null customer id still counts as a switch
    /// under the ordinal comparison below.
    /// </summary>
    private string? _customerId = "";
    [ObservableProperty]
    private int _charCount;
    [ObservableProperty]
    private string _greetingTemplate;
    [ObservableProperty]
    private string _closingTemplate;
    [ObservableProperty]
    private string _disclaimerTemplate;
    [ObservableProperty]
    private string _templateStatus;
    /// <summary>
    /// Remembers the last name filled in automatically, so SetChart can tell an auto-filled
    /// addressee from one the practitioner typed.
    /// </summary>
    private string? _autoFilledAddressee;
    private string? _draftCategoryId;

    public MailReadingPackViewModel(
        IJyotishReadingTextGenerator readingTextGenerator,
        IMailTemplateStore templateStore,
        IMailReadingPdfExporter pdfExporter,
        IPractitionerProfileStore profileStore)
    {
        _readingTextGenerator = readingTextGenerator;
        _templateStore = templateStore;
        _pdfExporter = pdfExporter;
        _profileStore = profileStore;
        // The saved set is copied into the backing fields directly, so no change notifications
        // fire during construction.
        var saved = _templateStore.Load();
        _greetingTemplate = saved.Greeting;
        _closingTemplate = saved.Closing;
        _disclaimerTemplate = saved.Disclaimer;
    }

    public IReadOnlyList<MailDraftBuilder.CategoryOption> Categories => MailDraftBuilder.Categories;
    public IReadOnlyList<int> TargetCharOptions { get; } = new[] { 800, 1200, 1600, 2000, 2500, 3000 };

    public bool HasChart => _reading is not null;

    /// <summary>鑑定確定時に呼ぶ。</summary>
    public void SetChart(JyotishReading? reading, string? customerId, string? displayName)
    {
        // A changed id clears the draft, so ExportPdf refuses until a draft is generated again.
        if (!string.Equals(_customerId, customerId, System.StringComparison.Ordinal))
        {
            // 対象者が切り替わったら、古い宛名のドラフトを出さないようリセットする。
            DraftText = ""; CharCount = 0; _draftCategoryId = null;
            Status = "対象者が切り替わりました。「ドラフトを生成」を押してから出力してください。";
        }
        _customerId = customerId;
        // The customer id is stored even outside premium, while the reading is discarded there.
        _reading = AppEdition.IsPremium ? reading : null;
        OnPropertyChanged(nameof(HasChart));
        if (reading is not null && AppEdition.IsPremium)
        {
            // 宛名は「直前に自動入力した値と同じとき」だけ次の相談者で上書き。手入力値は消さない。
            var name = string.IsNullOrWhiteSpace(displayName) ? "ご相談者" : displayName.Trim();
            // If "A" was auto-filled and the user changed it to "B", the next customer leaves "B"
            // alone; if it is still "A", the new name replaces it.
            if (string.IsNullOrWhiteSpace(Addressee) || Addressee == _autoFilledAddressee)
            {
                Addressee = name;
                _autoFilledAddressee = name;
            }
        }
    }

    [ObservableProperty] private string _selectedCategoryId = MailDraftBuilder.Categories[0].Id;
    [ObservableProperty] private int _targetChars = 1600;
    [ObservableProperty] private string _addressee = "";
    [ObservableProperty] private string _draftText = "";
    [ObservableProperty]
    private string _status = "対象者を選び、鑑定を実行してから「ドラフトを生成」を押してください。";

    [RelayCommand]
    private void GenerateDraft()
    {
        if (!AppEdition.IsPremium) { Status = "メール鑑定パックはプロプレミアム版限定の機能です。"; return; }
        if (_reading is null) { Status = "鑑定実行後にドラフトを生成できます。"; return; }
        // The category is resolved again on every call, and the one used for the draft is kept so
        // the PDF's category label matches the generated text.
        var category = MailDraftBuilder.ResolveCategory(SelectedCategoryId);
        try
        {
            var longReading = _readingTextGenerator.Generate(_reading, category.ReadingTheme);
            var draft = MailDraftBuilder.Build(longReading, category.Id, TargetChars);
            DraftText = draft.Text;
            _draftCategoryId = category.Id;
            CharCount = draft.CharCount;
            // The draft is kept and shown even when its length falls outside the builder's bounds,
            // and only the status wording changes.
            var inRange = draft.CharCount >= draft.LowerBound && draft.CharCount <= draft.UpperBound;
            Status = $"「{category.Label}」のドラフトを生成しました"
                + $"（本文 {draft.CharCount}字・目標 {TargetChars}字の{(inRange ? "範囲内" : "範囲外")}"
                + $"・節 {draft.UsedHeadings.Count}件）。";
        }
        catch (System.Exception ex)
        {
            Status = "ドラフトの生成に失敗しました: " + ex.Message;
        }
    }

    [RelayCommand]
    private void SaveTemplates()
    {
        _templateStore.Save(new MailTemplateSet(GreetingTemplate, ClosingTemplate, DisclaimerTemplate));
        TemplateStatus = "定型文テンプレートを保存しました。次回以降のドラフト生成から使えます。";
    }

    [RelayCommand]
    private void ExportPdf()
    {
        // Only the draft text is checked here, so edited text is exported as it stands.
        if (string.IsNullOrWhiteSpace(DraftText)) { Status = "先に「ドラフトを生成」してください。"; return; }
        var category = MailDraftBuilder.ResolveCategory(_draftCategoryId ?? SelectedCategoryId);
        var name = string.IsNullOrWhiteSpace(Addressee) ? "ご相談者" : Addressee.Trim();
        // A null template becomes empty text, and "{customerName}" and "{category}" are replaced
        // everywhere they occur.
        string Fill(string t) => (t ?? "").Replace("{customerName}", name).Replace("{category}", category.Label);
        try
        {
            // Files go under Documents, in JyotishPro, Exports, then the mail pack folder.
            var dir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments),
                "JyotishPro", "Exports", "メール鑑定パック");
            var profile = _profileStore.Load();
            var result = _pdfExporter.Export(new MailReadingPdfRequest(
                name, category.Label, TargetChars, DraftText,
                Fill(GreetingTemplate), Fill(ClosingTemplate), Fill(DisclaimerTemplate),
                dir, profile, false));
            // The exporter's message and output path are shown on two lines.
            Status = result.Message + "\n" + result.OutputPath;
        }
        catch (System.Exception ex)
        {
            Status = "PDF作成でエラーが発生しました: " + ex.Message;
        }
    }
}
