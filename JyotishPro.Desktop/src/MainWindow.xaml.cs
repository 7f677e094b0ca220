/*
 * The main window's code: it is built by DI with the shell view model as its DataContext, and can
 * draw itself to a PNG for --render-ui. For that it is shown without a frame far off screen at the
 * requested height, the dispatcher is let run until bindings and layout are done, and the window's
 * content is rendered at 96 DPI (one pixel per layout unit).
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using JyotishPro.Presentation.ViewModels;

namespace JyotishPro.Desktop;

/// <summary>メインウィンドウ。</summary>
public partial class MainWindow : Window
{
    public MainWindow(ShellViewModel shell)
    {
        InitializeComponent();
        DataContext = shell;
    }

    /// <summary>画面外に表示して描画し、PNG に保存する（--render-ui）。</summary>
    public void RenderToPng(string path, double height)
    {
        WindowStyle = WindowStyle.None;
        ResizeMode = ResizeMode.NoResize;
        ShowInTaskbar = false;
        ShowActivated = false;
        WindowStartupLocation = WindowStartupLocation.Manual;
        Left = -32000;
        Top = -32000;
        Height = height;
        Show();
        UpdateLayout();
        Dispatcher.Invoke(() => { }, DispatcherPriority.ApplicationIdle);

        var root = (FrameworkElement)Content;
        var bitmap = new RenderTargetBitmap((int)Math.Ceiling(root.ActualWidth), (int)Math.Ceiling(root.ActualHeight), 96, 96, PixelFormats.Pbgra32);
        bitmap.Render(root);
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(bitmap));
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        using var stream = File.Create(path);
        encoder.Save(stream);
    }
}
