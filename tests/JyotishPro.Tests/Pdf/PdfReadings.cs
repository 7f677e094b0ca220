/*
 * Shared inputs of the PDF tests, computed once by the real engine: the Tokyo reading of
 * TextReadings, its reading text, its report rows (lifetime, overlay, guides, domains) and its five
 * chart SVG slots as the shell fills them, plus a page counter independent of the exporters'.
 */
using System.Text;
using System.Text.RegularExpressions;
using FortuneKit.Application.Operations;
using JyotishPro.Application.Operations;
using JyotishPro.Core.Domain;
using JyotishPro.Presentation.ViewModels;
using JyotishPro.Text;

namespace JyotishPro.Tests;

internal static class PdfReadings
{
    public static readonly JyotishReading Person = TextReadings.Reading();
    public static readonly string Text = new JyotishReadingTextGenerator(TextReadings.Master).Generate(Person, "総合");
    public static readonly IReadOnlyList<ReadingLineDto> Lines;
    public static readonly string[] Svgs;

    static PdfReadings()
    {
        var periods = Person.VimshottariTimeline.MahaDashaPeriods;
        var episodes = LifetimeReportLineBuilder.ComputeSadeSatiEpisodes(TextReadings.Engine, Person, 100);
        var saturn = DashaGocharaOverlayBuilder.ComputeSaturnSegments(TextReadings.Engine, Person, periods[0].StartUtc, periods[^1].EndUtc);
        Lines =
        [
            .. LifetimeReportLineBuilder.BuildAll(Person, TextReadings.Master, TextReadings.Engine, "山田 花子", "標準（ラヒリ）"),
            .. DashaGocharaOverlayBuilder.BuildOverlaySummaryLines(episodes, saturn, periods[0].StartUtc),
            .. DashaGocharaOverlayBuilder.BuildDashaGuideBaseLines(TextReadings.Master),
            .. DashaGocharaOverlayBuilder.BuildDomainReadingLines(Person, TextReadings.Master),
        ];
        Svgs =
        [
            ChartSvgBuilder.SingleVargaSvg(Person, VargaChart.D1, ChartStyle.SouthIndian),
            ChartSvgBuilder.SingleVargaSvg(Person, VargaChart.D9, ChartStyle.SouthIndian),
            DashaTimelineSvgBuilder.LifeTimelineSvg(Person.VimshottariTimeline, TextReadings.AsOf),
            "",
            DashaTimelineSvgBuilder.LifeTimelineWithOverlaySvg(Person.VimshottariTimeline, episodes, saturn, TextReadings.AsOf),
        ];
    }

    /// <summary>Pages as the PDF's page tree root counts them (the largest /Count of the /Type /Pages nodes).</summary>
    public static int PageTreeCount(string path) =>
        Regex.Matches(Encoding.Latin1.GetString(File.ReadAllBytes(path)), @"/Type\s*/Pages\b[^>]*?/Count\s+(\d+)")
            .Max(m => int.Parse(m.Groups[1].Value));
}
