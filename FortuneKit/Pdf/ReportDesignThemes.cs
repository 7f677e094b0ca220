/*
 * The standard report designs. Resolve matches an id case-insensitively and falls back to the
 * default design for null or unknown ids.
 */
namespace FortuneKit.Pdf;

/// <summary>標準の帳票意匠。</summary>
public static class ReportDesignThemes
{
    /// <summary>紺金（標準）。</summary>
    public static ReportDesignTheme Default { get; } = new(
        "standard",
        "紺金（標準）",
        new PdfPalette("#0C2236", "#B08534", "#8A2433", "#D8CDB6", "#FBF7EE", "#1A1410", "#5E5444"),
        "",
        "#FFFFFF",
        false);

    public static IReadOnlyList<ReportDesignTheme> All { get; } = [Default];

    public static ReportDesignTheme Resolve(string? id) =>
        All.FirstOrDefault(t => string.Equals(t.Id, id, StringComparison.OrdinalIgnoreCase)) ?? Default;
}
