/*
 * Stands in for WPF-UI's Wpf.Ui.Appearance.ApplicationAccentColorManager (the WPF-UI package is
 * not served): puts the accent colour and three darker shades of it, with a brush for each, into the
 * application resources under WPF-UI's key names, so styles that take them by DynamicResource follow
 * the accent. Only what the application asks for is done: a light theme and the given colour (the
 * theme and the two system-colour switches are accepted for the signature but not looked at).
 */
using System.Windows;
using System.Windows.Media;

namespace Wpf.Ui.Appearance;

/// <summary>アプリのアクセント色を資源へ反映する。</summary>
public static class ApplicationAccentColorManager
{
    /// <summary>Darkening per shade on a light theme.</summary>
    private const double Step = -0.1;

    /// <summary>アクセント色（明るい配色用の濃い3段階を含む）を資源へ反映する。</summary>
    public static void Apply(Color systemAccent, ApplicationTheme applicationTheme = ApplicationTheme.Light,
        bool systemGlassColor = false, bool systemAccentColor = false)
    {
        var resources = System.Windows.Application.Current.Resources;
        Put(resources, "SystemAccentColor", systemAccent);
        Put(resources, "SystemAccentColorPrimary", Darken(systemAccent, Step));
        Put(resources, "SystemAccentColorSecondary", Darken(systemAccent, Step * 2));
        Put(resources, "SystemAccentColorTertiary", Darken(systemAccent, Step * 3));
    }

    private static void Put(ResourceDictionary resources, string key, Color color)
    {
        resources[key] = color;
        var brush = new SolidColorBrush(color);
        brush.Freeze();
        resources[key + "Brush"] = brush;
    }

    /// <summary>黒へ -amount の割合だけ寄せる（amount は負）。</summary>
    private static Color Darken(Color c, double amount)
    {
        byte Mix(byte v) => (byte)Math.Round(v * (1 + amount));
        return Color.FromArgb(c.A, Mix(c.R), Mix(c.G), Mix(c.B));
    }
}
