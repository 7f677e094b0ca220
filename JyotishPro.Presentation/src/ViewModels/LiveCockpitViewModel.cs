/*
 * Drives the live consultation panel. SetChart takes a reading and a customer, fills the summary
 * lines, and filters the reading text into sections that match the selected theme. The note
 * commands save, edit and delete entries through ICockpitNoteStore for the current customer, and
 * each one reloads NoteHistory afterwards. The view must call Tick on its own timer so that the
 * stopwatch shows on screen. Each saved note records the stopwatch's whole seconds. Every note
 * command re-checks AppEdition.IsPremium, except BeginEditSelectedNote, and outside the premium
 * edition no reading data is kept.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JyotishPro.Application.Operations;
using JyotishPro.Application.Readings;
using JyotishPro.Core.Domain;
using JyotishPro.Presentation.Navigation;

namespace JyotishPro.Presentation.ViewModels;

/// <summary>
/// 鑑定のテーマ別サマリと、鑑定タイマー・鑑定中メモ（顧客ごとの履歴に保存）。
/// プロプレミアム版専用。参照目的の列挙順は <see cref="ThemeFilters"/> に一箇所で定義する。
/// </summary>
public sealed partial class LiveCockpitViewModel : ObservableObject
{
    /// <summary>テーマ選択肢の表示順。ビュー側のセグメント順もここを正とする。</summary>
    private static readonly (string Theme, string[] Keys)[] ThemeFilters =
    {
        ("総合",
            new[] { "総論", "ラグナとチャート概観", "今のダシャー", "サデサティ・ゴーチャラ", "開運のヒント" }),
        ("恋愛・結婚",
            new[] { "テーマ別深掘り（恋愛・結婚）", "ナクシャトラ", "ヨーガ" }),
        ("仕事・転職",
            new[] { "テーマ別深掘り（仕事・転職）", "今のダシャー", "ヨーガ" }),
        ("対人",
            new[] { "テーマ別深掘り（対人）", "ナクシャトラ", "ヨーガ" }),
        ("金運",
            new[] { "テーマ別深掘り（金運）", "今のダシャー", "ヨーガ" }),
        ("健康",
            new[] { "テーマ別深掘り（健康）", "サデサティ・ゴーチャラ", "ラグナとチャート概観" }),
    };

    /// <summary>
    /// All load, append, update and delete calls pass _customerId, so notes are always scoped to
    /// the customer set by the last SetChart.
    /// </summary>
    private readonly ICockpitNoteStore _noteStore;
    /// <summary>
    /// This is optional; when it is null, DeleteSelectedNote deletes without asking.
    /// </summary>
    private readonly FortuneKit.Presentation.Services.IConfirmationDialog? _confirmationDialog;
    /// <summary>
    /// This is the only source of elapsed time. It is shared by the timer commands, Tick and
    /// SaveNoteToHistory, which stores its whole seconds with each new note.
    /// </summary>
    private readonly Stopwatch _stopwatch = new();
    private JyotishReading? _reading;
    /// <summary>
    /// This is the raw text that RefreshSections splits into headed sections. It stays empty
    /// outside the premium edition, so no sections are ever shown there.
    /// </summary>
    private string _readingText = "";
    /// <summary>
    /// An empty value means no customer is selected, and the note commands refuse to act. SetChart
    /// compares it ordinally to detect a customer switch.
    /// </summary>
    private string _customerId = "";

    public LiveCockpitViewModel(
        ICockpitNoteStore noteStore,
        FortuneKit.Presentation.Services.IConfirmationDialog? confirmationDialog = null)
    {
        _noteStore = noteStore;
        _confirmationDialog = confirmationDialog;
        // Labels come from ThemeFilters, so the view's segment order and the filter lookup can
        // never drift apart.
        ThemeLabels = ThemeFilters.Select(t => t.Theme).ToList();
        Sections = new ObservableCollection<CockpitReadingSection>();
        NoteHistory = new ObservableCollection<CockpitNoteListItem>();
        // This sets the backing field directly, so OnSelectedThemeChanged does not run during
        // construction, when there is no reading text anyway.
        _selectedTheme = ThemeLabels[0];
    }

    /// <summary>テーマの選択肢（ビューのセグメント順）。</summary>
    public IReadOnlyList<string> ThemeLabels { get; }

    /// <summary>選択中のテーマに関係する鑑定本文の節。</summary>
    public ObservableCollection<CockpitReadingSection> Sections { get; }

    /// <summary>鑑定メモの顧客別履歴。編集・削除の対象はビュー側の一覧選択。</summary>
    public ObservableCollection<CockpitNoteListItem> NoteHistory { get; }

    [ObservableProperty] private bool _hasChart;
    [ObservableProperty] private string _customerName = "";
    [ObservableProperty] private string _summaryLine = "顧客を選び、鑑定を実行すると要約が表示されます。";
    [ObservableProperty] private string _birthLine = "";
    [ObservableProperty] private string _lagnaLine = "";
    [ObservableProperty] private string _moonLine = "";
    [ObservableProperty] private string _currentDashaLine = "";
    [ObservableProperty] private string _sadeSatiLine = "";
    [ObservableProperty] private bool _isSadeSatiActive;

    /// <summary>現在のテーマ。変更すると表示する節を絞り直す。</summary>
    [ObservableProperty] private string _selectedTheme;

    [ObservableProperty] private string _noteText = "";
    [ObservableProperty] private string _noteStatus = "鑑定メモを入力し、「メモを履歴に保存」で保存できます。";
    [ObservableProperty] private CockpitNoteListItem? _selectedNote;
    [ObservableProperty] private string _editingEntryId = "";
    [ObservableProperty] private string _elapsedLabel = "00:00";
    [ObservableProperty] private bool _isTimerRunning;

    public void SetChart(JyotishReading? reading, string customerId, string displayName, string? readingText)
    {
        // Re-running a reading for the same customer keeps the running timer and the note draft.
        // Only a different id, including the first switch away from "", clears them.
        if (!string.Equals(_customerId, customerId, StringComparison.Ordinal))
        {
            // 顧客が切り替わったら、タイマー・メモの編集状態もクリアする。
            ResetTimer();
            NoteText = "";
            EditingEntryId = "";
            SelectedNote = null;
        }

        _reading = AppEdition.IsPremium ? reading : null;
        _customerId = customerId;
        _readingText = AppEdition.IsPremium ? readingText ?? "" : "";
        // This reflects only whether a reading was passed, not the edition check below.
        HasChart = reading is not null;

        if (reading is null || !AppEdition.IsPremium)
        {
            SummaryLine = "顧客を選び、鑑定を実行すると要約が表示されます。";
            CustomerName = "";
            BirthLine = "";
            LagnaLine = "";
            MoonLine = "";
            CurrentDashaLine = "";
            SadeSatiLine = "";
            IsSadeSatiActive = false;
            Sections.Clear();
        }
        else
        {
            // A blank or whitespace-only display name falls back to a generic label so the summary
            // line is never empty.
            CustomerName = string.IsNullOrWhiteSpace(displayName) ? "対象者" : displayName;
            var b = reading.Chart.BirthData;
            // D2 pads the time, so hour 7 and minute 5 print as 07:05.
            BirthLine = $"{b.Year}年{b.Month}月{b.Day}日　{b.Hour:D2}:{b.Minute:D2}　{b.PlaceName}";
            LagnaLine = $"ラグナ　{JyotishGlossary.JapaneseName(reading.Chart.AscendantRashi)}（{reading.Chart.AscendantDegreeInRashi:F1}度）";

            // The Moon line depends on a Moon entry in Positions. If there is none, a placeholder
            // message is shown instead of failing.
            var moon = reading.Positions.FirstOrDefault(p => p.Graha == Graha.Moon);
            MoonLine = moon is null
                ? "月の位置情報がありません。"
                : $"月　{JyotishGlossary.JapaneseName(moon.Rashi)}　{moon.Nakshatra.JapaneseKana}（{moon.Nakshatra.SanskritName}）第{moon.Nakshatra.Pada}パダ";

            // The dasha is evaluated at the transit reading's AsOfUtc, not at the current clock.
            // Describe returns null when that moment falls outside the timeline, which selects the
            // fallback text.
            var asOf = reading.CurrentGochara.AsOfUtc;
            CurrentDashaLine = CurrentDashaSummary.Describe(reading.VimshottariTimeline, asOf)
                ?? "評価基準日はヴィムショッタリ・ダシャーの表示範囲外のため、現行ダシャーは表示できません。";

            IsSadeSatiActive = reading.SadeSati.IsActive;
            SadeSatiLine = reading.SadeSati.IsActive
                ? $"サデサティ該当中（{JyotishGlossary.JapaneseName(reading.SadeSati.Phase)}）"
                : "サデサティ非該当";

            // This must follow the CustomerName and LagnaLine assignments above, because it
            // concatenates their current values.
            SummaryLine = $"{CustomerName} 様　{LagnaLine}";
            RefreshSections();
        }

        // This runs in both branches, so the note list and status always follow the new customer
        // id even when no chart is shown.
        RefreshNoteHistory();
    }

    [RelayCommand]
    private void SelectTheme(string theme)
    {
        SelectedTheme = theme;
    }

    /// <summary>
    /// This is the hook generated for the observable property. It fires for SelectTheme and also
    /// when BeginEditSelectedNote restores a note's theme.
    /// </summary>
    partial void OnSelectedThemeChanged(string value)
    {
        RefreshSections();
    }

    /// <summary>
    /// 現在の鑑定本文からテーマに関係の深い節だけを取り出す（参照のみ。解釈の上書きは禁止）。
    /// </summary>
    private void RefreshSections()
    {
        Sections.Clear();
        if (!AppEdition.IsPremium || string.IsNullOrWhiteSpace(_readingText))
        {
            return;
        }

        // FirstOrDefault on a tuple array yields a default tuple whose Keys is null for an unknown
        // theme, so ?? falls back to the first theme's keys.
        var keys = ThemeFilters.FirstOrDefault(t => t.Theme == SelectedTheme).Keys ?? ThemeFilters[0].Keys;
        // Sections keep their order in the reading text, not the key order. A heading that matches
        // several keys is still added once, because Any stops at the first match.
        foreach (var (heading, body) in ReadingTextSections.Split(_readingText))
        {
            // Headings with no body text are dropped even when they match a key.
            if (string.IsNullOrWhiteSpace(body))
            {
                continue;
            }

            if (keys.Any(k => heading.Contains(k, StringComparison.Ordinal)))
            {
                Sections.Add(new CockpitReadingSection(heading, body));
            }
        }
    }

    /// <summary>現在の顧客 ID に紐づく鑑定メモを、新しい順に一覧へ読み込む。</summary>
    private void RefreshNoteHistory()
    {
        NoteHistory.Clear();
        if (!AppEdition.IsPremium)
        {
            NoteStatus = "ライブ鑑定コックピットはプロプレミアム版限定の機能です。";
            return;
        }

        if (string.IsNullOrWhiteSpace(_customerId))
        {
            NoteStatus = "顧客を選ぶと、その方の鑑定メモ履歴を表示します。";
            return;
        }

        try
        {
            // Entries are listed newest first by SavedAt.
            foreach (var entry in _noteStore.Load(_customerId).OrderByDescending(e => e.SavedAt))
            {
                NoteHistory.Add(new CockpitNoteListItem(
                    entry.EntryId,
                    entry.SavedAt,
                    entry.Theme,
                    entry.ElapsedSeconds,
                    entry.Text,
                    $"{entry.SavedAt.ToLocalTime():yyyy/MM/dd HH:mm}（{entry.Theme}・{FormatElapsed(entry.ElapsedSeconds)}）\n{entry.Text}"));
            }

            NoteStatus = NoteHistory.Count == 0
                ? "この方の鑑定メモ履歴はまだありません。"
                : $"この方の鑑定メモ履歴 {NoteHistory.Count} 件。";
        }
        catch
        {
            // 保存層の読み込み失敗は致命的にしない。コックピット本体は使い続けられる。
            NoteStatus = "鑑定メモ履歴を読み込めませんでした。";
        }
    }

    [RelayCommand]
    private void StartTimer()
    {
        if (_stopwatch.IsRunning)
        {
            return;
        }

        _stopwatch.Start();
        IsTimerRunning = true;
        // Calling Tick right away updates the label without waiting for the view's next timer
        // tick.
        Tick();
    }

    [RelayCommand]
    private void StopTimer()
    {
        // Stop keeps the accumulated time. A later StartTimer resumes from it, and Tick shows the
        // frozen value.
        _stopwatch.Stop();
        IsTimerRunning = false;
        Tick();
    }

    [RelayCommand]
    private void ResetTimer()
    {
        // Reset both stops the stopwatch and zeroes it, so the next note starts its elapsed time
        // at zero.
        _stopwatch.Reset();
        IsTimerRunning = false;
        ElapsedLabel = FormatElapsed(0);
    }

    /// <summary>画面のタイマーから呼ばれ、表示用の経過時間を更新する。</summary>
    public void Tick()
    {
        // When the stopwatch has never run and is at zero, the label is left as it is.
        if (_stopwatch.IsRunning || _stopwatch.Elapsed > TimeSpan.Zero)
        {
            // The cast truncates toward zero, so 59.9 seconds shows as 00:59.
            ElapsedLabel = FormatElapsed((int)_stopwatch.Elapsed.TotalSeconds);
        }
    }

    /// <summary>現在のメモ本文を新しい履歴エントリとして保存する（既存メモの編集は BeginEditSelectedNote から）。</summary>
    [RelayCommand]
    private void SaveNoteToHistory()
    {
        if (!AppEdition.IsPremium)
        {
            NoteStatus = "ライブ鑑定コックピットはプロプレミアム版限定の機能です。";
            return;
        }

        if (string.IsNullOrWhiteSpace(_customerId))
        {
            NoteStatus = "メモを保存する顧客が選択されていません。";
            return;
        }

        if (string.IsNullOrWhiteSpace(NoteText))
        {
            NoteStatus = "保存するメモを入力してください。";
            return;
        }

        try
        {
            // Elapsed seconds are captured whether or not the timer is running, and are 0 if it
            // was never started. The id is "J-" followed by 32 hex digits from the N format.
            var entry = new CockpitNoteEntry(
                DateTimeOffset.Now,
                SelectedTheme,
                (int)_stopwatch.Elapsed.TotalSeconds,
                NoteText.Trim(),
                $"J-{Guid.NewGuid():N}");
            // If Append throws, the draft text and timer are left intact so the consultant can
            // retry.
            _noteStore.Append(_customerId, entry);
            NoteText = "";
            EditingEntryId = "";
            ResetTimer();
            RefreshNoteHistory();
            // This is set after RefreshNoteHistory because the refresh overwrites NoteStatus with
            // its count message.
            NoteStatus = $"{CustomerName} 様の鑑定メモを履歴に保存しました（{DateTime.Now:HH:mm}）。";
        }
        catch (Exception ex)
        {
            NoteStatus = "メモの保存に失敗しました: " + ex.Message;
        }
    }

    [RelayCommand]
    private void BeginEditSelectedNote()
    {
        if (SelectedNote is null)
        {
            NoteStatus = "編集するメモを履歴から選択してください。";
            return;
        }

        // EditingEntryId marks edit mode for UpdateSelectedNote. Assigning SelectedTheme also
        // re-filters the sections to the note's theme.
        EditingEntryId = SelectedNote.EntryId;
        SelectedTheme = SelectedNote.Theme;
        NoteText = SelectedNote.Text;
        NoteStatus = "選択したメモを編集中です。修正後に「変更を保存」を押してください。";
    }

    [RelayCommand]
    private void UpdateSelectedNote()
    {
        if (!AppEdition.IsPremium)
        {
            NoteStatus = "ライブ鑑定コックピットはプロプレミアム版限定の機能です。";
            return;
        }

        if (string.IsNullOrWhiteSpace(_customerId) || string.IsNullOrWhiteSpace(EditingEntryId))
        {
            NoteStatus = "先に履歴から編集するメモを選択してください。";
            return;
        }

        if (string.IsNullOrWhiteSpace(NoteText))
        {
            NoteStatus = "メモ本文を空にはできません。";
            return;
        }

        // The target is looked up in the loaded NoteHistory by EditingEntryId, not by
        // SelectedNote, so changing the list selection after starting an edit does not change
        // which note is updated.
        var target = NoteHistory.FirstOrDefault(x => x.EntryId == EditingEntryId);
        if (target is null)
        {
            NoteStatus = "更新対象のメモが見つかりません。履歴を再読み込みしてください。";
            return;
        }

        try
        {
            // 経過時間は「そのメモを鑑定中に記録した」事実なので保持し、
            // テーマと本文だけを鑑定人が修正できるようにする。
            var updated = new CockpitNoteEntry(target.SavedAt, SelectedTheme, target.ElapsedSeconds, NoteText.Trim(), target.EntryId);
            // SavedAt and EntryId are carried over from the original entry, so the note keeps its
            // place in the newest-first list.
            _noteStore.Update(_customerId, updated);
            NoteText = "";
            EditingEntryId = "";
            RefreshNoteHistory();
            NoteStatus = "鑑定メモの変更を保存しました。";
        }
        catch (Exception ex)
        {
            NoteStatus = "メモの更新に失敗しました: " + ex.Message;
        }
    }

    [RelayCommand]
    private void DeleteSelectedNote()
    {
        if (!AppEdition.IsPremium)
        {
            NoteStatus = "ライブ鑑定コックピットはプロプレミアム版限定の機能です。";
            return;
        }

        if (SelectedNote is null)
        {
            NoteStatus = "削除するメモを履歴から選択してください。";
            return;
        }

        // If the user cancels, the method returns with the selection and status unchanged.
        if (_confirmationDialog is not null
            && !_confirmationDialog.Confirm("鑑定メモの削除", "選択した鑑定メモを削除します。元に戻せません。"))
        {
            return;
        }

        try
        {
            _noteStore.Delete(_customerId, SelectedNote.EntryId);
            // The draft and edit mode are cleared even if a different note was being edited.
            NoteText = "";
            EditingEntryId = "";
            RefreshNoteHistory();
            NoteStatus = "選択した鑑定メモを削除しました。";
        }
        catch (Exception ex)
        {
            NoteStatus = "メモの削除に失敗しました: " + ex.Message;
        }
    }

    private static string FormatElapsed(int totalSeconds)
    {
        // Negative input is clamped to zero. Hours appear only when needed, so 3725 seconds
        // becomes 1:02:05 and 754 seconds becomes 12:34.
        var t = TimeSpan.FromSeconds(Math.Max(0, totalSeconds));
        return t.Hours > 0 ? t.ToString(@"h\:mm\:ss") : t.ToString(@"mm\:ss");
    }
}
