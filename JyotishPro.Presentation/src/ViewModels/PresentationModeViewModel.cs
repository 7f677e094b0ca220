/*
 * Drives presentation mode, the full-screen view shown to the client during a live reading. The
 * shell passes the last chart through SetChart; the selected PresentationTheme picks one of four
 * read-only views of it (lagna and D1 chart, dasha timeline, formed yogas, current transits), each
 * a headline, an optional SVG and text lines. Nothing is computed here beyond formatting the
 * reading.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using JyotishPro.Application.Operations;
using JyotishPro.Core.Domain;

namespace JyotishPro.Presentation.ViewModels;

/// <summary>プレゼンモード（ライブ鑑定用フルスクリーン表示）。</summary>
public sealed partial class PresentationModeViewModel : ObservableObject
{
    /// <summary>
    /// Null until SetChart passes a reading; Refresh then shows only the prompt line.
    /// </summary>
    private JyotishReading? _reading;

    /// <summary>
    /// Refresh looks up the headline here with First, so every PresentationTheme value that can be
    /// selected needs an entry or Refresh throws.
    /// </summary>
    public IReadOnlyList<PresentationThemeOption> ThemeOptions { get; } =
    [
        new(PresentationTheme.LagnaAndChart, "ラグナと命式盤"),
        new(PresentationTheme.DashaTimeline, "ダシャー年表"),
        new(PresentationTheme.YogaHighlights, "成立ヨーガ"),
        new(PresentationTheme.CurrentTransit, "現在のトランジット"),
    ];

    [ObservableProperty] private PresentationTheme _selectedTheme;
    [ObservableProperty] private string _customerName = "";
    [ObservableProperty] private string _headline = "";
    [ObservableProperty] private string _chartSvg = "";
    [ObservableProperty] private string _readingText = "";

    public ObservableCollection<string> Lines { get; } = new();

    /// <summary>
    /// Stores the reading and names, then renders at once so the view matches the current theme
    /// without waiting for a theme change.
    /// </summary>
    public void SetChart(JyotishReading? reading, string customerId, string displayName, string? readingText)
    {
        _reading = reading;
        CustomerName = displayName;
        ReadingText = readingText ?? "";
        Refresh();
    }

    /// <summary>
    /// This property-change hook re-renders from the stored reading whenever another theme is
    /// picked.
    /// </summary>
    partial void OnSelectedThemeChanged(PresentationTheme value) => Refresh();

    private void Refresh()
    {
        // Output from the previous theme is cleared before anything is added, so the lines and the
        // SVG never mix two themes.
        Lines.Clear();
        ChartSvg = "";
        Headline = ThemeOptions.First(o => o.Theme == SelectedTheme).Label;
        var r = _reading;
        if (r is null)
        {
            Lines.Add("鑑定入力で命式を計算すると表示されます。");
            return;
        }

        switch (SelectedTheme)
        {
            case PresentationTheme.LagnaAndChart:
                ChartSvg = ChartSvgBuilder.SingleVargaSvg(r, VargaChart.D1, r.Chart.Settings.ChartStyle);
                Lines.Add($"ラグナ: {r.Chart.AscendantRashi.JapaneseName()} {r.Chart.AscendantDegreeInRashi:0.0}°");
                // First requires a Moon entry in Positions; a reading without one throws here.
                var moon = r.Positions.First(p => p.Graha == Graha.Moon);
                Lines.Add($"月: {moon.Rashi.JapaneseName()}　第{moon.Nakshatra.Number}宿 {moon.Nakshatra.JapaneseKana} 第{moon.Nakshatra.Pada}パダ");
                break;
            case PresentationTheme.DashaTimeline:
                ChartSvg = DashaTimelineSvgBuilder.LifeTimelineSvg(r.VimshottariTimeline, DateTimeOffset.UtcNow);
                // Describe returning null means the current moment falls outside the timeline, so
                // a fixed message is shown instead.
                Lines.Add(CurrentDashaSummary.Describe(r.VimshottariTimeline, DateTimeOffset.UtcNow) ?? "現在はダシャー年表の範囲外です。");
                break;
            case PresentationTheme.YogaHighlights:
                foreach (var y in r.Yogas.Where(y => y.IsFormed))
                    Lines.Add($"{y.Name}（{y.Category}）: {y.ConditionSummary}");
                // The count test works because Lines was emptied at the top, so zero means no
                // formed yoga was listed.
                if (Lines.Count == 0) Lines.Add("成立している主要ヨーガはありません。");
                break;
            // Covers CurrentTransit and any other theme value, listing one line per transit.
            default:
                foreach (var t in r.CurrentGochara.Transits)
                    Lines.Add($"{t.Graha.JapaneseName()}: {t.TransitingRashi.JapaneseName()}（月から第{t.HouseFromMoon}室）{t.Tendency}");
                break;
        }
    }
}
