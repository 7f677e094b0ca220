/*
 * Lets the user choose a folder to save into with the Windows folder dialog.
 */
using FortuneKit.Presentation.Services;
using Microsoft.Win32;

namespace FortuneKit.Wpf.Services;

/// <summary>フォルダ選択ダイアログによる保存先の選択。</summary>
public sealed class WpfSaveLocationPicker : ISaveLocationPicker
{
    public string? PickFolder(string title, string initialFolder)
    {
        var dialog = new OpenFolderDialog { Title = title, InitialDirectory = initialFolder };
        return dialog.ShowDialog() == true ? dialog.FolderName : null;
    }
}
