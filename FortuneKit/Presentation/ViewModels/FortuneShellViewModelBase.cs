/*
 * Shared base of the fortune apps' main-window view model. It holds what every product shell has:
 * licence and trial state (activation through the offline request/token use cases), first-run
 * diagnostics, the start-up route, PDF save-folder and design-theme settings, the practitioner
 * profile, the local-AI assistant chat, social-post drafts and backups. The product shell fills in
 * its names, navigation targets and AI prompts through the abstract and virtual members. The
 * constructor only stores the services; the product shell runs RunDiagnostics, RefreshLicense,
 * LoadPdfSettings, LoadBranding and RouteToStartScreen once its own state exists.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FortuneKit.Application.Operations;
using FortuneKit.Application.Startup;
using FortuneKit.Diagnostics;
using FortuneKit.Licensing;
using FortuneKit.Presentation.Models;
using FortuneKit.Presentation.Services;

namespace FortuneKit.Presentation.ViewModels;

/// <summary>占いアプリ共通のシェル ViewModel（ライセンス・診断・設定・AIアシスタント・SNS下書き・バックアップ）。</summary>
public abstract partial class FortuneShellViewModelBase : ObservableObject
{
    /// <summary>手動認証の要求コードに使う製品コード（--license-request と同じ）。</summary>
    private const string LicenseProductCode = "PRO-LICENSE";

    private readonly RunFirstDiagnosticsUseCase _runDiagnostics;
    private readonly GetStartupRouteUseCase _getStartupRoute;
    private readonly CreateManualActivationRequestUseCase _createManualActivation;
    private readonly GetLicenseStatusUseCase _getLicenseStatus;
    private readonly ActivateLicenseUseCase _activateLicense;
    private readonly AskAiAssistantUseCase _askAiAssistant;
    private readonly CreateBackupUseCase _createBackup;
    private readonly IPractitionerProfileStore _profileStore;
    private readonly GenerateSocialPostUseCase _generateSocialPost;
    /// <summary>
    /// This stays null until LoadBranding runs; CurrentProfile falls back to DefaultProfile
    /// meanwhile, and also when the store returns null.
    /// </summary>
    private PractitionerProfile? _profile;

    protected FortuneShellViewModelBase(
        RunFirstDiagnosticsUseCase runDiagnostics,
        GetStartupRouteUseCase getStartupRoute,
        IAppStateStore appState,
        CreateManualActivationRequestUseCase createManualActivation,
        GetLicenseStatusUseCase getLicenseStatus,
        ActivateLicenseUseCase activateLicense,
        ISaveLocationPicker saveLocationPicker,
        AskAiAssistantUseCase askAiAssistant,
        CreateBackupUseCase createBackup,
        IPractitionerProfileStore profileStore,
        GenerateSocialPostUseCase generateSocialPost)
    {
        _runDiagnostics = runDiagnostics;
        _getStartupRoute = getStartupRoute;
        AppState = appState;
        _createManualActivation = createManualActivation;
        _getLicenseStatus = getLicenseStatus;
        _activateLicense = activateLicense;
        SaveLocationPicker = saveLocationPicker;
        _askAiAssistant = askAiAssistant;
        _createBackup = createBackup;
        _profileStore = profileStore;
        _generateSocialPost = generateSocialPost;
    }

    /// <summary>製品名（ウィンドウタイトル）。</summary>
    public abstract string ProductName { get; }

    /// <summary>ドキュメント配下の既定保存フォルダ名。</summary>
    protected abstract string DocumentsFolderName { get; }

    /// <summary>プロフィール未保存時の既定プロフィール。</summary>
    protected abstract PractitionerProfile DefaultProfile { get; }

    /// <summary>未認証でも体験版として使わせるか（false なら認証まで画面をロックする）。</summary>
    protected virtual bool AllowTrialUsage => false;

    /// <summary>AIアシスタントとSNS下書きを使わせるか。</summary>
    protected virtual bool IsAiEnabledForUser => IsActivated;

    /// <summary>
    /// The base shows no intro or placeholder text; a product shell overrides these to fill the
    /// assistant view.
    /// </summary>
    public virtual string AssistantIntroText => "";

    public virtual string AssistantInputPlaceholder => "";

    protected abstract void NavigateToActivation();

    protected abstract void NavigateToDashboard();

    protected abstract void NavigateToDiagnostics();

    /// <summary>認証状態が変わった後に呼ばれる。</summary>
    protected virtual void OnActivationStateChanged()
    {
    }

    /// <summary>PDFデザインテーマが変わった後に呼ばれる。</summary>
    protected virtual void OnDesignThemeChanged()
    {
    }

    /// <summary>質問ごとのAIアシスタント用システムプロンプト。</summary>
    protected abstract string BuildAssistantSystemPrompt(string question);

    /// <summary>SNS投稿の題材（個人名を含めない）。題材が無ければ null。</summary>
    protected virtual string? BuildSocialPostTopicSummary() => null;

    /// <summary>SNS投稿に含めてはならない語（顧客名など）。</summary>
    protected virtual IReadOnlyList<string>? SocialPostForbiddenTerms => null;

    /// <summary>
    /// By default there are no hashtag seeds, so social-post requests carry an empty list rather
    /// than null.
    /// </summary>
    protected virtual IReadOnlyList<string> SocialPostHashtagSeeds { get; } = [];

    protected IAppStateStore AppState { get; }

    protected ISaveLocationPicker SaveLocationPicker { get; }

    /// <summary>
    /// This one status line is shared by the activation commands; PDF, backup and social-post
    /// results have their own status properties.
    /// </summary>
    [ObservableProperty] private string _statusMessage = "";

    #region ライセンス

    /// <summary>ライセンス認証済みか。変わると <see cref="OnActivationStateChanged"/> が走る。</summary>
    [ObservableProperty] private bool _isActivated;

    [ObservableProperty] private string _licenseState = "";

    [ObservableProperty] private string _activationRequestCode = "";

    [ObservableProperty] private string _activationTokenText = "";

    /// <summary>未認証だが体験利用を認める状態。</summary>
    public bool IsTrial => !IsActivated && AllowTrialUsage;

    /// <summary>未認証で体験利用も認めない状態（認証画面以外へ進めない）。</summary>
    public bool IsLocked => !IsActivated && !AllowTrialUsage;

    public bool IsNavigationEnabled => !IsLocked;

    public string WindowTitle => ProductName;

    /// <summary>
    /// The toolkit calls this only when IsActivated really changes, so re-applying the same licence
    /// status raises no notifications and does not rerun OnActivationStateChanged. IsTrial,
    /// IsLocked and IsNavigationEnabled are computed from IsActivated, so each needs its own change
    /// notice here.
    /// </summary>
    partial void OnIsActivatedChanged(bool value)
    {
        OnPropertyChanged(nameof(IsTrial));
        OnPropertyChanged(nameof(IsLocked));
        OnPropertyChanged(nameof(IsNavigationEnabled));
        OnActivationStateChanged();
    }

    /// <summary>保存済みライセンスを読み直す。</summary>
    public void RefreshLicense() => ApplyLicenseStatus(_getLicenseStatus.Execute());

    private void ApplyLicenseStatus(LicenseStatus status)
    {
        // LicenseState is set before IsActivated, so code running in OnActivationStateChanged
        // already sees the new text.
        LicenseState = status.IsActivated ? $"認証済み（{status.Edition}）" : $"体験版（未認証）: {status.Detail}";
        IsActivated = status.IsActivated;
    }

    /// <summary>この端末の手動認証要求コードを作る。</summary>
    [RelayCommand]
    private void CreateActivationRequest()
    {
        // The request code is built from the fixed product code and "machine|user", so the same
        // machine and account give the same input to the use case.
        ActivationRequestCode = _createManualActivation.Execute(LicenseProductCode, Environment.MachineName + "|" + Environment.UserName).RequestCode;
        StatusMessage = "認証要求コードを作成しました。販売元へお送りください。";
    }

    /// <summary>受け取ったライセンストークン（文字列またはファイル）で認証する。</summary>
    [RelayCommand]
    private void Activate()
    {
        // Only surrounding whitespace is removed; an empty field is still passed to the use case,
        // and its reported Detail becomes the status message.
        var status = _activateLicense.Execute(ActivationTokenText.Trim());
        ApplyLicenseStatus(status);
        StatusMessage = status.IsActivated ? "ライセンスを認証しました。" : "認証できませんでした: " + status.Detail;
        // Only a successful activation leaves the activation screen; after a failure the user
        // stays there to correct the token.
        if (status.IsActivated)
        {
            NavigateToDashboard();
        }
    }

    #endregion

    #region 診断・起動

    public ObservableCollection<string> DiagnosticsLines { get; } = new();

    [ObservableProperty] private string _recommendedAiMode = "";

    public void RunDiagnostics()
    {
        var report = _runDiagnostics.Execute();
        // The list is cleared first, so running the diagnostics again replaces the lines instead
        // of adding to them.
        DiagnosticsLines.Clear();
        foreach (var line in report.Lines)
        {
            DiagnosticsLines.Add(line);
        }

        RecommendedAiMode = report.RecommendedAiMode;
    }

    /// <summary>初回は診断、ロック中は認証、それ以外はダッシュボードへ。</summary>
    public void RouteToStartScreen()
    {
        // AllowTrialUsage is passed in so the use case can decide whether an unactivated user is
        // sent to activation; any route other than the two named ones goes to the dashboard.
        switch (_getStartupRoute.Execute(AllowTrialUsage))
        {
            case StartupRoute.Diagnostics: NavigateToDiagnostics(); break;
            case StartupRoute.Activation: NavigateToActivation(); break;
            default: NavigateToDashboard(); break;
        }
    }

    /// <summary>診断画面から作業を始める。</summary>
    [RelayCommand]
    private void StartWork()
    {
        // This applies the same lock rule as start-up: a locked user can leave diagnostics only
        // for the activation screen.
        if (IsLocked) NavigateToActivation();
        else NavigateToDashboard();
    }

    #endregion

    #region PDF 設定

    /// <summary>
    /// The options are built once from the standard designs, when the view model is created.
    /// </summary>
    public IReadOnlyList<ReportDesignThemeInfo> DesignThemeOptions { get; } =
        FortuneKit.Pdf.ReportDesignThemes.All.Select(t => new ReportDesignThemeInfo(t.Id, t.DisplayName)).ToArray();

    /// <summary>
    /// A change of id only raises OnDesignThemeChanged; this base class does not store it.
    /// </summary>
    [ObservableProperty] private string _selectedDesignThemeId = FortuneKit.Pdf.ReportDesignThemes.Default.Id;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(PdfSaveFolderDisplay))]
    private string _pdfSaveFolder = "";

    [ObservableProperty] private bool _askPdfLocationEachTime = true;

    [ObservableProperty] private string _pdfStatusMessage = "";

    /// <summary>保存先。未設定ならドキュメント配下の既定フォルダ。</summary>
    public string PdfSaveFolderDisplay => string.IsNullOrWhiteSpace(PdfSaveFolder)
        ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), DocumentsFolderName)
        : PdfSaveFolder;

    partial void OnSelectedDesignThemeIdChanged(string value) => OnDesignThemeChanged();

    /// <summary>
    /// Each change is saved at once, including the assignment in LoadPdfSettings when the stored
    /// value differs from the initial true.
    /// </summary>
    partial void OnAskPdfLocationEachTimeChanged(bool value) => AppState.SetAskPdfLocationEachTime(value);

    public void LoadPdfSettings()
    {
        // A missing stored folder becomes "", which PdfSaveFolderDisplay shows as the default
        // Documents subfolder.
        PdfSaveFolder = AppState.GetLastPdfFolder() ?? "";
        AskPdfLocationEachTime = AppState.GetAskPdfLocationEachTime();
    }

    [RelayCommand]
    private void ChoosePdfFolder()
    {
        // The picker starts at the effective folder, so the default path shows when nothing is
        // set. Cancelling leaves both the setting and the stored value unchanged.
        var picked = SaveLocationPicker.PickFolder("PDFの保存先を選択", PdfSaveFolderDisplay);
        if (picked is null) return;
        PdfSaveFolder = picked;
        AppState.SetLastPdfFolder(picked);
    }

    #endregion

    #region プロフィール・バックアップ

    public void LoadBranding() => _profile = _profileStore.Load();

    public PractitionerProfile CurrentProfile() => _profile ?? DefaultProfile;

    [ObservableProperty] private string _backupStatus = "";

    /// <summary>保存先を選び、データのバックアップを作る。</summary>
    [RelayCommand]
    private async Task CreateBackupAsync()
    {
        // The PDF folder is only the picker's starting point; choosing a backup folder does not
        // change PdfSaveFolder.
        var folder = SaveLocationPicker.PickFolder("バックアップの保存先を選択", PdfSaveFolderDisplay);
        if (folder is null)
        {
            BackupStatus = "バックアップを取り消しました。";
            return;
        }

        try
        {
            // Whatever text the backup use case returns is shown on a second line under the
            // success message.
            BackupStatus = "バックアップを作成しました:\n" + await _createBackup.ExecuteAsync(folder);
        }
        catch (Exception ex)
        {
            // Any exception is caught and its message shown, so a failed backup does not escape
            // the command.
            BackupStatus = "バックアップに失敗しました: " + ex.Message;
        }
    }

    #endregion

    #region AIアシスタント・SNS下書き

    public ObservableCollection<ChatBubble> ChatMessages { get; } = new();

    [ObservableProperty] private string _chatInput = "";

    [ObservableProperty] private string? _socialPostDraftText;

    [ObservableProperty] private string _socialPostStatus = "";

    [RelayCommand]
    private async Task SendChatAsync()
    {
        // Whitespace-only input is ignored. The question is added as a bubble and the input
        // cleared before the gate and the AI call, so it stays visible even when no answer
        // follows.
        var question = ChatInput.Trim();
        if (question.Length == 0) return;
        ChatMessages.Add(new ChatBubble { IsUser = true, Text = question });
        ChatInput = "";
        // Users without AI access get a fixed reply bubble instead of an AI call.
        if (!IsAiEnabledForUser)
        {
            ChatMessages.Add(new ChatBubble { Text = "AIアシスタントはライセンス認証後にご利用いただけます。" });
            return;
        }

        try
        {
            // The system prompt is rebuilt for each question, so a product shell can tailor it to
            // the question's content. The answer bubble is added only after the await finishes.
            ChatMessages.Add(new ChatBubble { Text = await _askAiAssistant.ExecuteAsync(BuildAssistantSystemPrompt(question), question) });
        }
        catch (Exception ex)
        {
            ChatMessages.Add(new ChatBubble { Text = "回答を作れませんでした: " + ex.Message });
        }
    }

    [RelayCommand]
    private async Task GenerateSocialPostAsync()
    {
        // The same gate as the chat: without AI access the draft text is left unchanged and only
        // the status explains why.
        if (!IsAiEnabledForUser)
        {
            SocialPostStatus = "SNS投稿の下書きはライセンス認証後にご利用いただけます。";
            return;
        }

        try
        {
            // The request is built from the overridable members, whose base defaults are a null
            // topic, no hashtag seeds and no forbidden terms.
            var draft = await _generateSocialPost.ExecuteAsync(
                new SocialPostRequest(BuildSocialPostTopicSummary(), SocialPostHashtagSeeds, SocialPostForbiddenTerms));
            // The draft's Mode text is shown as the status, telling the user how the draft was
            // produced.
            SocialPostDraftText = draft.Text;
            SocialPostStatus = draft.Mode;
        }
        catch (Exception ex)
        {
            // On failure the previous draft text stays as it was; only the status reports the
            // error.
            SocialPostStatus = "下書きを作れませんでした: " + ex.Message;
        }
    }

    #endregion
}
