/*
 * Stands in for WPF-UI's Wpf.Ui.Appearance.ApplicationAccentColorManager (the WPF-UI package is
 * not served): puts the accent colour and three shades of it (darker on a light theme, lighter on a
 * dark one), with a brush for each, into the application resources under WPF-UI's key names, so
 * styles that take them by DynamicResource follow the accent.
 */
using System.Windows;
using System.Windows.Media;

namespace Wpf.Ui.Appearance;

/// <summary>アプリのアクセント色を資源へ反映する。</summary>
public static class ApplicationAccentColorManager
{
    /// <summary>
    /// アクセント色を反映する。systemAccentColor なら OS の配色（ウィンドウ枠の色）を使い、
    /// systemGlassColor なら枠の色が淡いのを見込んで明るさを補う。
    /// </summary>
    public static void Apply(Color systemAccent, ApplicationTheme applicationTheme = ApplicationTheme.Light,
        bool systemGlassColor = false, bool systemAccentColor = false)
    {
        if (systemAccentColor) systemAccent = SystemParameters.WindowGlassColor;
        if (systemGlassColor) systemAccent = Shade(systemAccent, 0.2);
        var step = applicationTheme == ApplicationTheme.Dark ? 0.15 : -0.1;
        var resources = System.Windows.Application.Current.Resources;
        Put(resources, "SystemAccentColor", systemAccent);
        Put(resources, "SystemAccentColorPrimary", Shade(systemAccent, step));
        Put(resources, "SystemAccentColorSecondary", Shade(systemAccent, step * 2));
        Put(resources, "SystemAccentColorTertiary", Shade(systemAccent, step * 3));
    }

    private static void Put(ResourceDictionary resources, string key, Color color)
    {
        resources[key] = color;
        var brush = new SolidColorBrush(color);
        brush.Freeze();
        resources[key + "Brush"] = brush;
    }

    /// <summary>正なら白へ、負なら黒へ amount の割合だけ寄せる。</summary>
    private static Color Shade(Color c, double amount)
    {
        byte Mix(byte v) => (byte)Math.Round(amount >= 0 ? v + (255 - v) * amount : v * (1 + amount));
        return Color.FromArgb(c.A, Mix(c.R), Mix(c.G), Mix(c.B));
    }
}
