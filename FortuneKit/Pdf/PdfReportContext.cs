/*
 * What every page helper needs to draw one report: the practitioner profile, the trial flag with
 * its watermark text and heading prefix, the font family name and the design theme.
 */
using FortuneKit.Application.Operations;

namespace FortuneKit.Pdf;

/// <summary>帳票1冊分の描画条件（鑑定者・体験版表示・書体・意匠）。</summary>
public sealed class PdfReportContext(
    PractitionerProfile profile,
    bool isTrial,
    string fontName,
    ReportDesignTheme theme,
    string sampleWatermarkText,
    string trialPrefix)
{
    public PractitionerProfile Profile { get; } = profile;

    public bool IsTrial { get; } = isTrial;

    public string FontName { get; } = fontName;

    public ReportDesignTheme Theme { get; } = theme;

    public PdfPalette Palette => Theme.Palette;

    public bool PremiumInnerPages => Theme.PremiumInnerPages;

    /// <summary>体験版で全頁に重ねる透かし文字。</summary>
    public string SampleWatermarkText { get; } = sampleWatermarkText;

    /// <summary>体験版で見出しとフッターの頭に付ける文字。</summary>
    public string TrialPrefix { get; } = trialPrefix;
}
