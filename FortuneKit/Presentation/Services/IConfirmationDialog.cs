/*
 * Port for a yes/no confirmation before a destructive action (the desktop shows a dialog).
 */
namespace FortuneKit.Presentation.Services;

/// <summary>削除など取り消せない操作の前の確認。</summary>
public interface IConfirmationDialog
{
    /// <summary>利用者が了承したら true。</summary>
    bool Confirm(string title, string message);
}
