/*
 * Renders three horizontal bar charts as SVG markup strings: ashtakuta scores per kuta, each
 * transit's house counted from the natal Moon, and group pair totals. Each method sizes a 560-wide
 * viewBox from its row count, writes header text, then appends per row a track rectangle and a
 * filled bar of proportional width. Shared helpers format numbers culture-invariantly, escape
 * label text and shorten long names.
 */
using System.Globalization;
using System.Text;
using JyotishPro.Core.Domain;
using JyotishPro.Presentation.Models;

namespace JyotishPro.Presentation.ViewModels;

/// <summary>
/// ライブラリ資料用（アシュタクータ / ゴーチャラ）の SVG 生成。
/// アシュタクータは満点に対する率、ゴーチャラはハウス位置（何段目か）で
/// 表す占術の数値を棒グラフで示す。
/// </summary>
public static class FortuneChartSvgBuilder
{
    /// <summary>
    /// Shared palette: Navy for full or house bars, Gold for partial scores, Enji for near-zero
    /// scores, Washi and Line for the empty track and its outline, and Ink for text.
    /// </summary>
    private const string Navy = "#0C2236";
    private const string Gold = "#B08534";
    private const string Enji = "#8A2433";
    private const string Ink = "#1A1410";
    private const string Line = "#D8CDB6";
    private const string Washi = "#FBF7EE";

    /// <summary>アシュタクータ: 8 指標の獲得点(獲得/満点)を横棒で（伝統的な指標の紹介）。</summary>
    public static string AshtakutaBarSvg(AshtakutaResult result)
    {
        ArgumentNullException.ThrowIfNull(result);

        // The header takes 46 units, each kuta takes 28 and the footer 40, so eight kutas give 46
        // + 224 + 40 = 310.
        double h = 46 + result.Kutas.Count * 28 + 40;
        StringBuilder sb = new();
        sb.Append($"<svg xmlns='http://www.w3.org/2000/svg' viewBox='0 0 {F(560)} {F(h)}' font-family='sans-serif'>");
        sb.Append($"<text x='16' y='20' font-size='13' font-weight='bold' fill='{Navy}'>アシュタクータ（グナ ミラン36点法）</text>");
        sb.Append($"<text x='16' y='34' font-size='9.5' fill='{Ink}'>合計 {F(result.TotalPoints)} / {F(result.MaxPoints)}\u3000（伝統的な指標の紹介であり、結婚可否を断定するものではありません）</text>");

        for (int i = 0; i < result.Kutas.Count; i++)
        {
            KutaScore k = result.Kutas[i];
            double y = 46 + i * 28;
            sb.Append($"<text x='16' y='{F(y + 14)}' font-size='10' fill='{Ink}'>{Esc(JyotishGlossary.JapaneseName(k.Type))}</text>");
            sb.Append($"<rect x='{F(96)}' y='{F(y + 3)}' width='{F(300)}' height='14' fill='{Washi}' stroke='{Line}' stroke-width='0.6'/>");
            // A non-positive maximum yields an empty bar instead of a division; the clamp keeps
            // the bar inside its 300-unit track.
            double ratio = k.MaxPoints <= 0 ? 0 : Math.Clamp(k.Points / k.MaxPoints, 0, 1);
            double bw = 300 * ratio;
            // A ratio of at least 0.99 counts as full (Navy), and one of at most 0.01 counts as
            // none (Enji), so small rounding errors near the ends don't change the colour.
            string fill = ratio >= 0.99 ? Navy : ratio <= 0.01 ? Enji : Gold;
            sb.Append($"<rect x='{F(96)}' y='{F(y + 3)}' width='{F(bw)}' height='14' fill='{fill}'/>");
            sb.Append($"<text x='{F(404)}' y='{F(y + 14)}' font-size='9.5' fill='{Ink}'>{F(k.Points)} / {F(k.MaxPoints)}</text>");
        }

        sb.Append("</svg>");
        return sb.ToString();
    }

    /// <summary>ゴーチャラ: 各トランジットの月ハウス位置(1-12)を横棒で。</summary>
    public static string GocharaHouseBarSvg(GocharaSnapshot gochara)
    {
        ArgumentNullException.ThrowIfNull(gochara);

        IReadOnlyList<GocharaTransit> items = gochara.Transits;
        // Max(count, 1) keeps room for one row, so an empty snapshot still has space for the
        // message drawn at y 62.
        double h = 48 + Math.Max(items.Count, 1) * 26 + 30;
        StringBuilder sb = new();
        sb.Append($"<svg xmlns='http://www.w3.org/2000/svg' viewBox='0 0 {F(560)} {F(h)}' font-family='sans-serif'>");
        sb.Append($"<text x='16' y='20' font-size='13' font-weight='bold' fill='{Navy}'>ゴーチャラ（トランジット、月ハウス基準）</text>");
        // The snapshot time is converted from UTC to the machine's local time before its date is
        // shown.
        sb.Append($"<text x='16' y='34' font-size='9' fill='{Ink}'>基準日 {gochara.AsOfUtc.ToLocalTime():yyyy/MM/dd}\u3000各バーは出生の月ラーシから見たハウス位置(1-12)</text>");

        for (int i = 0; i < items.Count; i++)
        {
            GocharaTransit t = items[i];
            double y = 48 + i * 26;
            sb.Append($"<text x='16' y='{F(y + 13)}' font-size='9.5' font-weight='bold' fill='{Navy}'>{Esc(JyotishGlossary.ShortCode(t.Graha))}</text>");
            sb.Append($"<rect x='{F(60)}' y='{F(y + 2)}' width='{F(380)}' height='13' fill='{Washi}' stroke='{Line}' stroke-width='0.5'/>");
            // Houses are clamped to 1–12 and scaled across 380 units, so house 3 draws 380 × 3 /
            // 12 = 95.
            double bw = 380 * Math.Clamp(t.HouseFromMoon, 1, 12) / 12.0;
            sb.Append($"<rect x='{F(60)}' y='{F(y + 2)}' width='{F(bw)}' height='13' fill='{Navy}'/>");
            // The label shows the unclamped house number, while the bar width uses the clamped
            // value.
            sb.Append($"<text x='{F(446)}' y='{F(y + 13)}' font-size='9' fill='{Ink}'>{t.HouseFromMoon}</text>");
            sb.Append($"<text x='{F(470)}' y='{F(y + 13)}' font-size='9' fill='{Ink}'>{Esc(Trunc(t.Tendency, 10))}</text>");
        }

        if (items.Count == 0)
        {
            sb.Append($"<text x='16' y='{F(62)}' font-size='10' fill='{Ink}'>ゴーチャラの計算結果がありません。</text>");
        }

        sb.Append("</svg>");
        return sb.ToString();
    }

    public static string GroupCompatibilityBarSvg(IReadOnlyList<GroupPairRow> pairs)
    {
        ArgumentNullException.ThrowIfNull(pairs);

        // Reserves at least one row, so the empty-case message at y 40 fits inside the viewBox.
        double h = 26 + Math.Max(pairs.Count, 1) * 26 + 16;
        StringBuilder sb = new();
        sb.Append($"<svg xmlns='http://www.w3.org/2000/svg' viewBox='0 0 {F(560)} {F(h)}' font-family='sans-serif'>");
        if (pairs.Count == 0)
        {
            sb.Append($"<text x='{F(16)}' y='{F(40)}' font-size='10' fill='{Ink}'>グループ相性の計算結果がありません。</text>");
            sb.Append("</svg>");
            return sb.ToString();
        }

        for (int i = 0; i < pairs.Count; i++)
        {
            GroupPairRow p = pairs[i];
            double y = 26 + i * 26;
            // Both names are cut to two characters, so a pair row fits to the left of the bar,
            // which starts at 106.
            sb.Append($"<text x='{F(16)}' y='{F(y + 13)}' font-size='9' fill='{Ink}'>{Esc(Trunc(p.NameA, 2))}\u3000と\u3000{Esc(Trunc(p.NameB, 2))}</text>");
            double barX = 106;
            sb.Append($"<rect x='{F(barX)}' y='{F(y + 2)}' width='{F(300)}' height='13' fill='{Washi}' stroke='{Line}' stroke-width='0.5'/>");
            // A zero or negative maximum gives an empty bar, and a pair at half its maximum draws
            // 150 of the 300 units.
            double r = p.MaxPoints <= 0 ? 0 : Math.Clamp(p.TotalPoints / p.MaxPoints, 0, 1);
            sb.Append($"<rect x='{F(barX)}' y='{F(y + 2)}' width='{F(300 * r)}' height='13' fill='{Gold}'/>");
            // The score text starts 6 units past the end of the track, at x 412.
            sb.Append($"<text x='{F(barX + 300 + 6)}' y='{F(y + 13)}' font-size='9' fill='{Ink}'>{F(p.TotalPoints)}/{F(p.MaxPoints)}</text>");
        }

        sb.Append("</svg>");
        return sb.ToString();
    }

    /// <summary>
    /// Uses one decimal at most and always a period, whatever the current culture, so 12.34 becomes
    /// "12.3" and 300 stays "300".
    /// </summary>
    private static string F(double v) => v.ToString("0.#", CultureInfo.InvariantCulture);

    /// <summary>
    /// Escapes only the characters that matter in element text, and null becomes empty; it is used
    /// only for text content, never for attribute values.
    /// </summary>
    private static string Esc(string s) => (s ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");

    /// <summary>
    /// Labels longer than max keep their first max characters and gain an ellipsis, so a
    /// ten-character cap turns an eleven-character tendency into ten characters plus "…".
    /// </summary>
    private static string Trunc(string s, int max) => s.Length > max ? s[..max] + "…" : s;
}
