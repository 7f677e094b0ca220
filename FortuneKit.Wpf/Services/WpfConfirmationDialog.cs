/*
 * Asks a yes/no question before a destructive action with a WPF message box.
 */
using System.Windows;
using FortuneKit.Presentation.Services;

namespace FortuneKit.Wpf.Services;

/// <summary>WPF のメッセージボックスによる確認。</summary>
public sealed class WpfConfirmationDialog : IConfirmationDialog
{
    public bool Confirm(string title, string message) =>
        MessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes;
}
