/*
 * Before the main window opens: when the local AI model file is missing, tells the user that a
 * large download follows and, if they agree, downloads it while a small window with a progress bar
 * is shown (closing that window cancels). Declining or a failed download leaves the program usable
 * without the AI; the question comes again at the next start.
 */
using System.Windows;
using System.Windows.Controls;
using FortuneKit.LocalAi;

namespace FortuneKit.Wpf;

/// <summary>端末内AIモデルの取得確認と取得。</summary>
public static class ModelDownloadDialog
{
    /// <summary>モデルが無ければ確認のうえ取得する。</summary>
    public static void EnsureModel(LocalAiOptions options)
    {
        var downloader = new LocalModelDownloader(options);
        if (downloader.IsModelPresent()) return;
        if (MessageBox.Show(
                "AIアシスタント用の軽量AIモデルがまだこのPCにありません。\n大きなファイル（数百MB以上）をダウンロードします。通信量と空き容量にご注意ください。\n\n今すぐ取得しますか？（取得しなくてもAI以外の機能はご利用いただけます）",
                "AIモデルの取得", MessageBoxButton.OKCancel, MessageBoxImage.Information) != MessageBoxResult.OK)
            return;

        var window = new Window
        {
            Title = "AIモデルを取得しています",
            Width = 440,
            SizeToContent = SizeToContent.Height,
            ResizeMode = ResizeMode.NoResize,
            WindowStartupLocation = WindowStartupLocation.CenterScreen,
            Content = new StackPanel
            {
                Margin = new Thickness(16),
                Children =
                {
                    new TextBlock { Text = "取得中です。しばらくお待ちください。\n保存先: " + downloader.TargetPath, TextWrapping = TextWrapping.Wrap },
                    new ProgressBar { IsIndeterminate = true, Height = 16, Margin = new Thickness(0, 12, 0, 0) },
                },
            },
        };
        var ok = false;
        using var cts = new CancellationTokenSource();
        window.Closing += (_, _) => cts.Cancel();
        window.Loaded += async (_, _) =>
        {
            try { ok = await downloader.DownloadAsync(cts.Token); }
            catch (OperationCanceledException) { }
            if (window.IsVisible) window.Close();
        };

        // メインウィンドウより前のダイアログなので、閉じてもアプリが終了しないようにする。
        var app = System.Windows.Application.Current;
        var mode = app.ShutdownMode;
        app.ShutdownMode = ShutdownMode.OnExplicitShutdown;
        window.ShowDialog();
        app.ShutdownMode = mode;
        if (app.MainWindow == window) app.MainWindow = null;

        if (!ok)
            MessageBox.Show("AIモデルを取得できませんでした。AI以外の機能はそのままご利用いただけます。次回の起動時にもう一度お尋ねします。",
                "AIモデルの取得", MessageBoxButton.OK, MessageBoxImage.Warning);
    }
}
