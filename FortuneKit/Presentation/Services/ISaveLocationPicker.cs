/*
 * Port for choosing a folder to save into (the desktop shows a folder picker).
 */
namespace FortuneKit.Presentation.Services;

/// <summary>保存先フォルダの選択。</summary>
public interface ISaveLocationPicker
{
    /// <summary>選ばれたフォルダ。取り消したときは null。</summary>
    string? PickFolder(string title, string initialFolder);
}
