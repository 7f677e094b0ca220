/*
 * Renders two SVG charts as strings by appending markup to a StringBuilder, with every x position
 * scaled from time across a band from 20 to 780 in an 800-wide view box. LifeTimelineSvg draws one
 * coloured block per major period in proportion to its length and outlines the one that contains
 * asOfUtc. It then redraws that period's children across the full width.
 * LifeTimelineWithOverlaySvg uses the same strip and time scale, then lays the caller's hardship
 * episodes and Saturn segments on two bands below it. Both methods share the colour constants,
 * Palette, and the F and Esc helpers.
 */
using System.Globalization;
using System.Text;

using JyotishPro.Application.Operations;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Dasha;

namespace JyotishPro.Presentation.ViewModels;

public static class DashaTimelineSvgBuilder
{
    /// <summary>
    /// Marker is used for the active outline, the now triangle, the hardship episodes and the
    /// non-"順調" Saturn segments, so those elements share one colour.
    /// </summary>
    private const string Ink = "#1A1410";
    private const string Navy = "#0C2236";
    private const string Line = "#D8CDB6";
    private const string Washi = "#FBF7EE";
    private const string Marker = "#8A2433";

    /// <summary>
    /// When asOfUtc is null, nothing is outlined, no now marker is drawn, and the breakdown falls
    /// back to the first period. Periods are read in list order, and their start and end times set
    /// the scale.
    /// </summary>
    public static string LifeTimelineSvg(DashaTimeline timeline, DateTimeOffset? asOfUtc = null)
    {
        ArgumentNullException.ThrowIfNull(timeline);
        const double H = 248;
        const double W = 800;
        var periods = timeline.MahaDashaPeriods;
        var sb = new StringBuilder();
        sb.Append($"<svg xmlns='http://www.w3.org/2000/svg' viewBox='0 0 {F(W)} {F(H)}' font-family='sans-serif'>");
        sb.Append($"<rect x='0' y='0' width='{F(W)}' height='{F(H)}' fill='#FFFFFF'/>");
        sb.Append($"<text x='{F(20)}' y='22' font-size='14' font-weight='bold' fill='{Navy}'>ダシャー人生年表</text>");
        sb.Append($"<text x='{F(20)}' y='40' font-size='9.5' fill='{Ink}'>出生から生涯タイムライン末尾までのマハーダシャー（大運）9期を、実際の期間比率で表示</text>");
        // With no periods, the caller still gets a closed, valid SVG that holds the title and a
        // message, and no strips are drawn.
        if (periods.Count == 0)
        {
            sb.Append($"<text x='{F(20)}' y='{F(94)}' font-size='11' fill='{Ink}'>ダシャーの計算結果がありません。</text>");
            sb.Append("</svg>");
            return sb.ToString();
        }

        // The span runs from the first period's start to the last period's end, so the list is
        // expected to be in time order.
        var tStart = periods[0].StartUtc;
        var tEnd = periods[^1].EndUtc;
        // Converts elapsed time to years using 365.25 days per year, so 7305 days gives 20.0.
        double AgeYears(DateTimeOffset t0, DateTimeOffset t) =>
            (t - t0).TotalDays / 365.25;
        // Max(1.0, ...) keeps the divisor positive when the span is zero or negative.
        var totalDays = Math.Max(1.0, (tEnd - tStart).TotalDays);
        // Maps a time into 20..780. A time halfway through the span gives 20 + 760 × 0.5 = 400.
        // The clamp pins times outside the span to the edges.
        double XOf(DateTimeOffset t) => 20 + 760 * Math.Clamp((t - tStart).TotalDays / totalDays, 0.0, 1.0);

        const double stripY = 74;
        const double stripH = 46;
        sb.Append($"<rect x='{F(20)}' y='{F(stripY)}' width='{F(760)}' height='{F(stripH)}' fill='{Washi}' stroke='{Line}' stroke-width='0.8'/>");
        DashaPeriod? activeMaha = null;
        foreach (var md in periods)
        {
            var x0 = XOf(md.StartUtc);
            var x1 = XOf(md.EndUtc);
            // A minimum width of 1 keeps very short periods visible.
            var w = Math.Max(1.0, x1 - x0);
            var fill = Palette.GetValueOrDefault(md.Lord, Navy);
            // The test is half-open [Start, End), so an instant on a boundary belongs to the later
            // period. If periods overlapped, the last match would become activeMaha.
            var isActive = asOfUtc is { } t && t >= md.StartUtc && t < md.EndUtc;
            if (isActive)
            {
                activeMaha = md;
            }

            sb.Append($"<rect x='{F(x0)}' y='{F(stripY)}' width='{F(w)}' height='{F(stripH)}' fill='{fill}' stroke='#FFFFFF' stroke-width='1'/>");
            if (isActive)
            {
                sb.Append($"<rect x='{F(x0)}' y='{F(stripY)}' width='{F(w)}' height='{F(stripH)}' fill='none' stroke='{Marker}' stroke-width='2.4'/>");
            }

            // A period's label is drawn only if its block is wider than 26 units, and its age
            // range only if wider than 22. For example, 7 years of a 120-year span is 760 × 7 /
            // 120 ≈ 44.3 units, so it gets both.
            if (w > 26)
            {
                sb.Append($"<text x='{F((x0 + x1) / 2)}' y='{F(101)}' text-anchor='middle' font-size='11.5' font-weight='bold' fill='#FFFFFF'>{Esc(JyotishGlossary.ShortCode(md.Lord))}</text>");
            }

            // Ages are measured from the first period's start and rounded to whole years, so
            // neighbouring ranges share their boundary value.
            var ageFrom = (int)Math.Round(AgeYears(tStart, md.StartUtc));
            var ageTo = (int)Math.Round(AgeYears(tStart, md.EndUtc));
            if (w > 22)
            {
                sb.Append($"<text x='{F((x0 + x1) / 2)}' y='{F(133)}' text-anchor='middle' font-size='8' fill='{Ink}'>{ageFrom}-{ageTo}</text>");
            }
        }

        // The first period is used when no period contains asOfUtc, either because asOfUtc is null
        // or because it falls outside the span.
        var target = activeMaha ?? periods[0];
        // The downward triangle sits just above the strip. Since XOf clamps, a date past the span
        // is drawn at the strip's edge.
        if (asOfUtc is { } now)
        {
            var nx = XOf(now);
            sb.Append($"<polygon points='{F(nx - 6)},{F(stripY - 8)} {F(nx + 6)},{F(stripY - 8)} {F(nx)},{F(stripY)}' fill='{Marker}'/>");
            var nowAge = (int)Math.Round(AgeYears(tStart, now));
            sb.Append($"<text x='{F(nx)}' y='{F(stripY - 12)}' text-anchor='middle' font-size='8.5' fill='{Marker}'>{nowAge}</text>");
        }

        sb.Append($"<text x='{F(20)}' y='{F(154)}' font-size='11.5' font-weight='bold' fill='{Navy}'>{Esc(JyotishGlossary.JapaneseName(target.Lord))}マハーダシャー（{Esc(YmdRange(target.StartUtc, target.EndUtc))}）の内訳</text>");

        var children = target.Children;
        if (children.Count == 0)
        {
            sb.Append($"<text x='{F(20)}' y='{F(184)}' font-size='10' fill='{Ink}'>アンタルダシャーの計算結果がありません。</text>");
        }
        else
        {
            // The sub-strip is rescaled to the target period's own span, so its children fill the
            // full 760 width.
            var subStart = target.StartUtc;
            var subEnd = target.EndUtc;
            var subDays = Math.Max(1.0, (subEnd - subStart).TotalDays);
            double SubX(DateTimeOffset t) => 20 + 760 * Math.Clamp((t - subStart).TotalDays / subDays, 0.0, 1.0);
            const double subY = 168;
            const double subH = 34;
            sb.Append($"<rect x='{F(20)}' y='{F(subY)}' width='{F(760)}' height='{F(subH)}' fill='{Washi}' stroke='{Line}' stroke-width='0.8'/>");
            foreach (var ad in children)
            {
                var x0 = SubX(ad.StartUtc);
                var x1 = SubX(ad.EndUtc);
                var w = Math.Max(1.0, x1 - x0);
                var fill = Palette.GetValueOrDefault(ad.Lord, Navy);
                // A child's outline is tested against asOfUtc on its own terms, separately from
                // whether the parent is active.
                var isActive = asOfUtc is { } nowSub && nowSub >= ad.StartUtc && nowSub < ad.EndUtc;
                sb.Append($"<rect x='{F(x0)}' y='{F(subY)}' width='{F(w)}' height='{F(subH)}' fill='{fill}' stroke='#FFFFFF' stroke-width='1'/>");
                if (isActive)
                {
                    sb.Append($"<rect x='{F(x0)}' y='{F(subY)}' width='{F(w)}' height='{F(subH)}' fill='none' stroke='{Marker}' stroke-width='2.2'/>");
                }

                // Sub-period labels appear only on blocks wider than 16 units.
                if (w > 16)
                {
                    sb.Append($"<text x='{F((x0 + x1) / 2)}' y='{F(subY + 20.5)}' text-anchor='middle' font-size='9' fill='#FFFFFF'>{Esc(JyotishGlossary.ShortCode(ad.Lord))}</text>");
                }
            }
        }

        // The legend places one entry per lord in VimshottariCalculator.Order, 78 units apart, so
        // the ninth swatch starts at 20 + 8 × 78 = 644.
        var ly = 226.0;
        var lx = 20.0;
        foreach (var lord in VimshottariCalculator.Order)
        {
            sb.Append($"<rect x='{F(lx)}' y='{F(ly - 9)}' width='10' height='10' fill='{Palette.GetValueOrDefault(lord, Navy)}'/>");
            sb.Append($"<text x='{F(lx + 14)}' y='{F(ly)}' font-size='8.5' fill='{Ink}'>{Esc(JyotishGlossary.JapaneseName(lord))}</text>");
            lx += 78;
        }

        sb.Append("</svg>");
        return sb.ToString();
    }

    /// <summary>
    /// Shares the major-period strip and scale with LifeTimelineSvg but adds no ages or breakdown.
    /// Episodes and segments are drawn as given, without sorting or merging.
    /// </summary>
    public static string LifeTimelineWithOverlaySvg(
        DashaTimeline timeline,
        IReadOnlyList<(DateTimeOffset Start, DateTimeOffset End)> sadeSatiEpisodes,
        IReadOnlyList<SaturnOverlaySegment> saturnSegments,
        DateTimeOffset? asOfUtc = null)
    {
        ArgumentNullException.ThrowIfNull(timeline);
        ArgumentNullException.ThrowIfNull(sadeSatiEpisodes);
        ArgumentNullException.ThrowIfNull(saturnSegments);
        // Each band is placed below the one above it: strip 78, episodes 134, Saturn 170, legend
        // 216, note 236, for a total height of 254.
        const double mahaY = 78;
        const double mahaH = 40;
        const double sadeY = mahaY + mahaH + 16;
        const double sadeH = 20;
        const double saturnY = sadeY + sadeH + 16;
        const double saturnH = 20;
        const double legendY = saturnY + saturnH + 26;
        const double noteY = legendY + 20;
        const double H = noteY + 18;
        const double W = 800;
        var periods = timeline.MahaDashaPeriods;
        var sb = new StringBuilder();
        sb.Append($"<svg xmlns='http://www.w3.org/2000/svg' viewBox='0 0 {F(W)} {F(H)}' font-family='sans-serif'>");
        sb.Append($"<rect x='0' y='0' width='{F(W)}' height='{F(H)}' fill='#FFFFFF'/>");
        sb.Append($"<text x='{F(20)}' y='22' font-size='14' font-weight='bold' fill='{Navy}'>ダシャー×ゴーチャラ重ね年表</text>");
        sb.Append($"<text x='{F(20)}' y='40' font-size='9.5' fill='{Ink}'>マハーダシャーの帯に、サデサティ期間と土星ゴーチャラ（トランジット）の傾向を重ねて表示</text>");
        sb.Append($"<text x='{F(20)}' y='54' font-size='8.5' fill='{Navy}'>独自の可視化であり、特定の流派に固有の図法ではありません。</text>");
        if (periods.Count == 0)
        {
            sb.Append($"<text x='{F(20)}' y='{F(98)}' font-size='11' fill='{Ink}'>ダシャーの計算結果がありません。</text>");
            sb.Append("</svg>");
            return sb.ToString();
        }

        var tStart = periods[0].StartUtc;
        var tEnd = periods[^1].EndUtc;
        var totalDays = Math.Max(1.0, (tEnd - tStart).TotalDays);
        double XOf(DateTimeOffset t) => 20 + 760 * Math.Clamp((t - tStart).TotalDays / totalDays, 0.0, 1.0);

        sb.Append($"<text x='{F(20)}' y='{F(mahaY - 6)}' font-size='9' fill='{Navy}'>マハーダシャー（大運）</text>");
        sb.Append($"<rect x='{F(20)}' y='{F(mahaY)}' width='{F(760)}' height='{F(mahaH)}' fill='{Washi}' stroke='{Line}' stroke-width='0.8'/>");
        foreach (var md in periods)
        {
            var x0 = XOf(md.StartUtc);
            var x1 = XOf(md.EndUtc);
            var w = Math.Max(1.0, x1 - x0);
            var fill = Palette.GetValueOrDefault(md.Lord, Navy);
            var isActive = asOfUtc is { } t && t >= md.StartUtc && t < md.EndUtc;
            sb.Append($"<rect x='{F(x0)}' y='{F(mahaY)}' width='{F(w)}' height='{F(mahaH)}' fill='{fill}' stroke='#FFFFFF' stroke-width='1'/>");
            if (isActive)
            {
                sb.Append($"<rect x='{F(x0)}' y='{F(mahaY)}' width='{F(w)}' height='{F(mahaH)}' fill='none' stroke='{Marker}' stroke-width='2.4'/>");
            }

            if (w > 26)
            {
                // The fixed baseline 102 falls inside the strip's 78–118 range.
                sb.Append($"<text x='{F((x0 + x1) / 2)}' y='{F(102)}' text-anchor='middle' font-size='11.5' font-weight='bold' fill='#FFFFFF'>{Esc(JyotishGlossary.ShortCode(md.Lord))}</text>");
            }
        }

        // Draws the same now triangle as the first chart, but without an age label.
        if (asOfUtc is { } now)
        {
            var nx = XOf(now);
            sb.Append($"<polygon points='{F(nx - 6)},{F(mahaY - 8)} {F(nx + 6)},{F(mahaY - 8)} {F(nx)},{F(mahaY)}' fill='{Marker}'/>");
        }

        sb.Append($"<text x='{F(20)}' y='{F(sadeY - 6)}' font-size='9' fill='{Navy}'>サデサティ期間</text>");
        sb.Append($"<rect x='{F(20)}' y='{F(sadeY)}' width='{F(760)}' height='{F(sadeH)}' fill='{Washi}' stroke='{Line}' stroke-width='0.6'/>");
        // Each episode uses the main time scale. An episode lying wholly before the span clamps to
        // x0 = x1 = 20 and still shows as a 1-unit sliver.
        foreach (var ep in sadeSatiEpisodes)
        {
            var x0 = XOf(ep.Start);
            var x1 = XOf(ep.End);
            var w = Math.Max(1.0, x1 - x0);
            sb.Append($"<rect x='{F(x0)}' y='{F(sadeY)}' width='{F(w)}' height='{F(sadeH)}' fill='{Marker}' opacity='0.72'/>");
        }

        sb.Append($"<text x='{F(20)}' y='{F(saturnY - 6)}' font-size='9' fill='{Navy}'>土星ゴーチャラ（月基準ハウス）</text>");
        sb.Append($"<rect x='{F(20)}' y='{F(saturnY)}' width='{F(760)}' height='{F(saturnH)}' fill='{Washi}' stroke='{Line}' stroke-width='0.6'/>");
        foreach (var seg in saturnSegments)
        {
            var x0 = XOf(seg.Start);
            var x1 = XOf(seg.End);
            var w = Math.Max(1.0, x1 - x0);
            // Only a Tendency exactly equal to "順調" gets Navy. Any other value, null included,
            // gets Marker, in line with the legend's two entries.
            var fill = seg.Tendency == "順調" ? Navy : Marker;
            sb.Append($"<rect x='{F(x0)}' y='{F(saturnY)}' width='{F(w)}' height='{F(saturnH)}' fill='{fill}' stroke='#FFFFFF' stroke-width='0.6'/>");
            // The house number is printed only when the segment is wider than 14 units.
            if (w > 14)
            {
                sb.Append($"<text x='{F((x0 + x1) / 2)}' y='{F(saturnY + saturnH / 2 + 3.5)}' text-anchor='middle' font-size='8' fill='#FFFFFF'>{seg.HouseFromMoon}</text>");
            }
        }

        sb.Append($"<rect x='{F(20)}' y='{F(legendY - 9)}' width='10' height='10' fill='{Marker}' opacity='0.72'/>");
        sb.Append($"<text x='{F(34)}' y='{F(legendY)}' font-size='8.5' fill='{Ink}'>サデサティ該当期間</text>");
        sb.Append($"<rect x='{F(150)}' y='{F(legendY - 9)}' width='10' height='10' fill='{Navy}'/>");
        sb.Append($"<text x='{F(164)}' y='{F(legendY)}' font-size='8.5' fill='{Ink}'>ゴーチャラ「順調」</text>");
        sb.Append($"<rect x='{F(280)}' y='{F(legendY - 9)}' width='10' height='10' fill='{Marker}'/>");
        sb.Append($"<text x='{F(294)}' y='{F(legendY)}' font-size='8.5' fill='{Ink}'>ゴーチャラ「注意」</text>");
        sb.Append($"<text x='{F(20)}' y='{F(noteY)}' font-size='8' fill='{Navy}'>帯内の数字はハウス番号（1-12）。区間は年単位のサンプリングによる概略表示です。</text>");
        sb.Append("</svg>");
        return sb.ToString();
    }

    /// <summary>
    /// Converts both ends to the machine's local time before formatting as year/month, so the
    /// caption can differ from the UTC boundaries used for drawing.
    /// </summary>
    private static string YmdRange(DateTimeOffset start, DateTimeOffset end)
    {
        return $"{start.ToLocalTime():yyyy/MM}-{end.ToLocalTime():yyyy/MM}";
    }

    /// <summary>
    /// Uses the invariant culture so the decimal separator is always '.', and keeps at most one
    /// decimal: 44.33 becomes "44.3" and 400.0 becomes "400".
    /// </summary>
    private static string F(double v) => v.ToString("0.#", CultureInfo.InvariantCulture);
    /// <summary>
    /// Turns null into an empty string, then escapes '&amp;' before '&lt;' and '&gt;' so the
    /// entities it adds are not escaped a second time. Its output is placed only in element text.
    /// </summary>
    private static string Esc(string s) => (s ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");

    /// <summary>
    /// Lords missing from this map fall back to Navy through GetValueOrDefault.
    /// </summary>
    private static readonly IReadOnlyDictionary<Graha, string> Palette = new Dictionary<Graha, string>
    {
        [Graha.Sun] = "#B08534", [Graha.Moon] = "#5B7C8D", [Graha.Mars] = "#8A2433",
        [Graha.Mercury] = "#4C7A5A", [Graha.Jupiter] = "#C79A3B", [Graha.Venus] = "#A6577A",
        [Graha.Saturn] = "#2F3E52", [Graha.Rahu] = "#6B4A8A", [Graha.Ketu] = "#7A6A4E"
    };
}
