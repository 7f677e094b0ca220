/*
 * Defines two premium colour themes, each with its own palette and page background, and resolves a
 * theme id against them before the standard themes. Resolve is the entry point the exporter uses.
 */
using System.Collections.Generic;
using FortuneKit.Pdf;

namespace JyotishPro.Pdf;

public static class JyotishPremiumDesignThemes
{
    private const bool IsPremiumBuild = true;

    public static ReportDesignTheme IndoShu { get; } = new(
        "indo-shu",
        "朱金（インド占星術・プレミアム限定）",
        new PdfPalette("#B3392B", "#B08534", "#8C2E22", "#E4CAC2", "#F8ECE7", "#2B1712", "#6B4A3E"),
        "",
        "#FBF3EE",
        true);

    public static ReportDesignTheme KinariMidori { get; } = new(
        "kinari-midori",
        "生成り緑（プレミアム限定）",
        new PdfPalette("#2F5D3A", "#9C8A3C", "#3E6B46", "#D8DEC7", "#FBF7EE", "#1E2B1A", "#4C5C40"),
        "",
        "#FCFAF0",
        true);

    public static IReadOnlyList<ReportDesignTheme> PremiumOnly { get; } = [IndoShu, KinariMidori];

    /// <summary>
    /// A case-insensitive match on Id returns a premium theme. Any other id, null included, is
    /// passed to ReportDesignThemes.Resolve unchanged.
    /// </summary>
    public static ReportDesignTheme Resolve(string? id) =>
        PremiumOnly.FirstOrDefault(t => string.Equals(t.Id, id, System.StringComparison.OrdinalIgnoreCase))
        ?? ReportDesignThemes.Resolve(id);
}
