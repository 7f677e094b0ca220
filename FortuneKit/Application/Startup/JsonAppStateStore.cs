/*
 * Keeps the app state in one JSON file. Every read loads the file and every change rewrites it, so
 * stores on the same path agree; a missing file gives the defaults (ask for the PDF folder each
 * time, first run not done).
 */
using System.Text.Json;

namespace FortuneKit.Application.Startup;

/// <summary>JSONファイルに保存する <see cref="IAppStateStore"/>。</summary>
public sealed class JsonAppStateStore(string path) : IAppStateStore
{
    public string? GetLastPdfFolder() => Load().LastPdfFolder;

    public void SetLastPdfFolder(string folder) => Update(s => s.LastPdfFolder = folder);

    public bool GetAskPdfLocationEachTime() => Load().AskPdfLocationEachTime;

    public void SetAskPdfLocationEachTime(bool askEachTime) => Update(s => s.AskPdfLocationEachTime = askEachTime);

    public bool GetFirstRunCompleted() => Load().FirstRunCompleted;

    public void SetFirstRunCompleted(bool completed) => Update(s => s.FirstRunCompleted = completed);

    private State Load() => File.Exists(path)
        ? JsonSerializer.Deserialize<State>(File.ReadAllText(path)) ?? new State()
        : new State();

    private void Update(Action<State> change)
    {
        var state = Load();
        change(state);
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        File.WriteAllText(path, JsonSerializer.Serialize(state, new JsonSerializerOptions { WriteIndented = true }));
    }

    private sealed class State
    {
        public string? LastPdfFolder { get; set; }

        public bool AskPdfLocationEachTime { get; set; } = true;

        public bool FirstRunCompleted { get; set; }
    }
}
