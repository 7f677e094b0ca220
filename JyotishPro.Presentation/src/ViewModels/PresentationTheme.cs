namespace JyotishPro.Presentation.ViewModels;

/// <summary>
/// The four read-only readings the
/// <see cref="PresentationModeViewModel"/> exposes.
/// </summary>
public enum PresentationTheme
{
    /// <summary>Lagna + Rasi chart glyph.</summary>
    LagnaAndChart = 0,
    /// <summary>Compressed Vimśottarī in-flight Mahā Daśā card.</summary>
    DashaTimeline,
    /// <summary>Pancha mahāpuruṣa + Mahābhāgya flags.</summary>
    YogaHighlights,
    /// <summary>Today's Sun-sign + ruler line (read-only echo).</summary>
    CurrentTransit,
}
