/*
 * Small app state kept between runs: PDF save-folder settings and whether the first run is done.
 */
namespace FortuneKit.Application.Startup;

/// <summary>起動をまたいで保つアプリ状態。</summary>
public interface IAppStateStore
{
    string? GetLastPdfFolder();

    void SetLastPdfFolder(string folder);

    /// <summary>PDFの保存先を毎回確認するか（既定は確認する）。</summary>
    bool GetAskPdfLocationEachTime();

    void SetAskPdfLocationEachTime(bool askEachTime);

    /// <summary>初回起動（自動診断）を済ませたか。</summary>
    bool GetFirstRunCompleted();

    void SetFirstRunCompleted(bool completed);
}
