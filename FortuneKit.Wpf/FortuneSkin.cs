/*
 * The FortuneKit look for a WPF application: a resource dictionary with a fallback accent brush and
 * plain styles for buttons and text inputs, merged into the application's resources. The buttons
 * take the accent by DynamicResource, so an accent set later (ApplicationAccentColorManager) shows.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FortuneKit.Wpf;

/// <summary>FortuneKit のWPF外観（スキン）。</summary>
public static class FortuneSkin
{
    private const string AccentBrushKey = "SystemAccentColorPrimaryBrush";

    /// <summary>スキンが適用済みなら true。</summary>
    public static bool IsActive { get; private set; }

    /// <summary>アプリの資源へスキンを加える。</summary>
    public static void Apply(System.Windows.Application app)
    {
        var skin = new ResourceDictionary { [AccentBrushKey] = new SolidColorBrush(Color.FromRgb(0x2B, 0x57, 0x9A)) };
        var button = new Style(typeof(Button));
        button.Setters.Add(new Setter(Control.BackgroundProperty, new DynamicResourceExtension(AccentBrushKey)));
        button.Setters.Add(new Setter(Control.ForegroundProperty, Brushes.White));
        button.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(0)));
        button.Setters.Add(new Setter(Control.PaddingProperty, new Thickness(12, 4, 12, 4)));
        button.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(2)));
        skin[typeof(Button)] = button;
        foreach (var type in new[] { typeof(TextBox), typeof(ComboBox) })
        {
            var input = new Style(type);
            input.Setters.Add(new Setter(Control.PaddingProperty, new Thickness(4, 2, 4, 2)));
            input.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(2)));
            skin[type] = input;
        }

        app.Resources.MergedDictionaries.Add(skin);
        IsActive = true;
    }
}
