/*
 * Stands in for WPF-UI's Wpf.Ui.Appearance.ApplicationTheme (the WPF-UI package is not served):
 * the light or dark look the accent shades are computed for.
 */
namespace Wpf.Ui.Appearance;

/// <summary>アプリの配色（明/暗）。</summary>
public enum ApplicationTheme
{
    Unknown,
    Dark,
    Light,
    HighContrast,
}
