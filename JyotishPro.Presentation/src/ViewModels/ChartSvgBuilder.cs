/*
 * Builds SVG markup as plain strings for Vedic birth charts. ChartPairSvg and SingleVargaSvg write
 * the outer svg element, the background and the captions, then call AppendBoard for each board.
 * AppendBoard picks the northern or southern layout and writes the division code and name under
 * the board. Both layouts group the planet positions by sign and hand their short codes to
 * AppendGrahaCodes, which centres them in rows of three. Every number goes through F and text from
 * the name tables goes through Esc; each call uses its own StringBuilder, so no state is shared.
 */
using System.Text;
using JyotishPro.Core.Domain;

namespace JyotishPro.Presentation.ViewModels;

/// <summary>
/// ベディック・インド・チャートを SVG として描く。印は北インド式と南インド式のどちらかを <see cref="ChartStyle"/> で選ぶ。
/// 星座は 1–12 の番号で示し、上昇点は「La」のラベルで示す。惑星は JyotishGlossary.ShortCode の略号(Su/Mo/Ma/Me/Ju/Ve/Sa/Ra/Ke)で置く。
/// </summary>
public static class ChartSvgBuilder
{
    /// <summary>
    /// Colour strings are copied verbatim into fill and stroke attributes, so each must stay a
    /// valid SVG colour.
    /// </summary>
    private const string Navy = "#0C2236";
    private const string Gold = "#B08534";
    private const string Enji = "#8A2433";
    private const string Ink = "#1A1410";
    private const string Line = "#D8CDB6";
    private const string Washi = "#FBF7EE";
    private const string Soft = "#EFE6D0";

    /// <summary>1–12 の星座番号(最初の星座を 1 とする)。</summary>
    private static int RashiNumber(Rashi rashi) => (int)rashi + 1;

    /// <summary>ラーシ図とナヴァームシャ(D9)図を横に並べた結果盤(720×440)。印は <paramref name="style"/> に従う。</summary>
    public static string ChartPairSvg(JyotishReading reading, ChartStyle style)
    {
        ArgumentNullException.ThrowIfNull(reading);
        // Layout arithmetic: boards of 320 at x 20 and x 380 leave a 40 px gap and end at x 700.
        // Each board spans y 56 to 376, its footer sits at 392, and the legend baseline is at h -
        // 10 = 430.
        const double w = 720, h = 440;
        var sb = new StringBuilder();
        sb.Append($"<svg xmlns='http://www.w3.org/2000/svg' viewBox='0 0 {F(w)} {F(h)}' font-family='sans-serif'>");
        sb.Append($"<rect x='0' y='0' width='{F(w)}' height='{F(h)}' fill='#FFFFFF'/>");
        sb.Append($"<text x='{F(20)}' y='24' font-size='14' font-weight='bold' fill='{Navy}'>結果盤</text>");
        sb.Append($"<text x='{F(20)}' y='42' font-size='9.5' fill='{Ink}'>左はラーシ図、右はナヴァームシャ図。様式: {(style == ChartStyle.NorthIndian ? "北インド式" : "南インド式")}</text>");

        // 左: ラーシ図(上昇点はチャートの値から)
        var rasiPositions = reading.Positions;
        // The sign-chart ascendant is read directly from the chart rather than recomputed.
        var lagna = reading.Chart.AscendantRashi;
        AppendBoard(sb, style, 20, 56, 320, rasiPositions, lagna, VargaChart.D1);

        // 右: ナヴァームシャ(D9)図 — 上昇点はラグナ黄経から求める
        double navamsaX = 380;
        // If no D9 placements were computed, the sign-chart positions are passed instead, so the
        // right board then shows D1 placements under the D9 ascendant and footer.
        IReadOnlyList<GrahaPosition> navamsaPositions = reading.VargaPositions.TryGetValue(VargaChart.D9, out var d9) ? d9 : reading.Positions;
        // VargaCalculator.Compute turns the ascendant's sidereal longitude into the D9 sign, which
        // AppendBoard uses as house 1.
        var d9Lagna = Core.Charting.VargaCalculator.Compute(VargaChart.D9, reading.Chart.AscendantSiderealLongitude);
        AppendBoard(sb, style, navamsaX, 56, 320, navamsaPositions, d9Lagna, VargaChart.D9);

        sb.Append($"<text x='{F(20)}' y='{F(h - 10)}' font-size='9' fill='{Ink}'>La ラグナ(上昇点)　Su 太陽　Mo 月　Ma 火星　Me 水星　Ju 木星　Ve 金星　Sa 土星　Ra ラーフ　Ke ケートゥ</text>");
        sb.Append("</svg>");
        return sb.ToString();
    }

    /// <summary>指定のバルガ図を 1 枚だけ描く(336×390)。印(北インド式／南インド式)は <paramref name="style"/> に従う。</summary>
    public static string SingleVargaSvg(JyotishReading reading, VargaChart varga, ChartStyle style)
    {
        ArgumentNullException.ThrowIfNull(reading);
        // A 300 px board placed at (18, 50) ends at y 350, and its footer at 366 still fits inside
        // the 390 height.
        const double w = 336, h = 390;
        // バルガの惑星配置は計算済みの分割から取り、無ければラーシ図の配置を使う
        IReadOnlyList<GrahaPosition> positions = reading.VargaPositions.TryGetValue(varga, out var vp) ? vp : reading.Positions;

        // ラーシ図なら上昇点はチャートから、それ以外はラグナ黄経から
        var lagna = (varga == VargaChart.D1) ? reading.Chart.AscendantRashi : Core.Charting.VargaCalculator.Compute(varga, reading.Chart.AscendantSiderealLongitude);
        // A division missing from VargaCodeAndName gets an empty code and name, so the heading is
        // blank.
        var (vargaCode, vargaName) = VargaCodeAndName(varga);

        var sb = new StringBuilder();
        sb.Append($"<svg xmlns='http://www.w3.org/2000/svg' viewBox='0 0 {F(w)} {F(h)}' font-family='sans-serif'>");
        sb.Append($"<rect x='0' y='0' width='{F(w)}' height='{F(h)}' fill='#FFFFFF'/>");
        sb.Append($"<text x='{F(18)}' y='22' font-size='13' font-weight='bold' fill='{Navy}'>{vargaCode}</text>");
        // The name starts after an estimate of 9 px per code character plus 8, e.g. "D10" gives 18
        // + 27 + 8 = 53.
        sb.Append($"<text x='{F(18 + vargaCode.Length * 9 + 8)}' y='22' font-size='11' fill='{Ink}'>{Esc(vargaName)}</text>");
        AppendBoard(sb, style, 18, 50, 300, positions, lagna, varga);
        sb.Append("</svg>");
        return sb.ToString();
    }

    /// <summary>バルガの標準略号と和名。</summary>
    private static (string Code, string Name) VargaCodeAndName(VargaChart varga) => varga switch
    {
        VargaChart.D1 => ("D1", "ラーシ"),
        VargaChart.D2 => ("D2", "ホーラー"),
        VargaChart.D3 => ("D3", "ドレッカーナ"),
        VargaChart.D7 => ("D7", "サプタームシャ"),
        VargaChart.D9 => ("D9", "ナヴァームシャ"),
        VargaChart.D10 => ("D10", "ダシャームシャ"),
        VargaChart.D12 => ("D12", "ドヴァダシャームシャ"),
        _ => ("", ""),
    };

    // ---------------------------------------------------------------------
    // 印の種類ごとの描き分け
    // ---------------------------------------------------------------------

    private static void AppendBoard(StringBuilder sb, ChartStyle style, double x, double y, double size,
        IReadOnlyList<GrahaPosition> positions, Rashi lagnaRashi, VargaChart varga)
    {
        // Any style value other than NorthIndian falls through to the southern layout.
        if (style == ChartStyle.NorthIndian)
        {
            AppendNorthIndianBoard(sb, x, y, size, positions, lagnaRashi);
        }
        else
        {
            AppendSouthIndianBoard(sb, x, y, size, positions, lagnaRashi);
        }

        // 盤の下端にバルガの略号と和名を入れる
        var (footCode, footName) = VargaCodeAndName(varga);
        // The code is right-aligned to end 4 px left of centre and the name starts 4 px right of
        // it, so the pair straddles the centre with an 8 px gap, 16 px below the board.
        var cx = x + size / 2;
        var footY = y + size + 16;
        sb.Append($"<text x='{F(cx - 4)}' y='{F(footY)}' text-anchor='end' font-size='10.5' font-weight='bold' fill='{Navy}'>{footCode}</text>");
        sb.Append($"<text x='{F(cx + 4)}' y='{F(footY)}' text-anchor='start' font-size='10.5' font-weight='bold' fill='{Navy}'>{Esc(footName)}</text>");
    }

    private static void AppendNorthIndianBoard(StringBuilder sb, double x0, double y0, double s,
        IReadOnlyList<GrahaPosition> positions, Rashi lagnaRashi)
    {
        // P and Q map unit coordinates 0–1 onto the board; with x0 = 20 and s = 320, P(0.25) =
        // 100.
        double P(double px) => x0 + (px * s);
        double Q(double py) => y0 + (py * s);

        // a–d are the corners, e–h the edge midpoints, i the centre, and j–m the points where the
        // diagonals cross the inner diamond.
        var a = (x: P(0.0), y: Q(0.0));
        var b = (x: P(1.0), y: Q(0.0));
        var c = (x: P(1.0), y: Q(1.0));
        var d = (x: P(0.0), y: Q(1.0));
        var e = (x: P(0.5), y: Q(0.0));
        var f = (x: P(1.0), y: Q(0.5));
        var g = (x: P(0.5), y: Q(1.0));
        var h = (x: P(0.0), y: Q(0.5));
        var i = (x: P(0.5), y: Q(0.5));
        var j = (x: P(0.25), y: Q(0.25));
        var k = (x: P(0.75), y: Q(0.25));
        var l = (x: P(0.75), y: Q(0.75));
        var m = (x: P(0.25), y: Q(0.75));

        sb.Append($"<rect x='{F(x0)}' y='{F(y0)}' width='{F(s)}' height='{F(s)}' fill='{Washi}' stroke='{Navy}' stroke-width='1.6'/>");
        // The two diagonals and the closed diamond e-f-g-h split the square into the four diamonds
        // and eight triangles listed in regions.
        sb.Append(Poly(new[] { a, c }, Navy, 1));
        sb.Append(Poly(new[] { b, d }, Navy, 1));
        sb.Append(Poly(new[] { e, f, g, h, e }, Navy, 1.4));

        // 各区画の重心に惑星コード、重心から外側の角へ寄せた位置に星座番号を置く。
        (int House, (double X, double Y)[] Poly, (double X, double Y) NumberSpot)[] regions =
        {
            (1, new[] { e, k, i, j }, e),   // 上の中央菱形(Lagna)
            (2, new[] { a, e, j }, a),      // 左上の三角(上側)
            (3, new[] { a, j, h }, a),      // 左上の三角(左側)
            (4, new[] { h, j, i, m }, h),   // 左の中央菱形
            (5, new[] { d, h, m }, d),      // 左下の三角(左側)
            (6, new[] { d, m, g }, d),      // 左下の三角(下側)
            (7, new[] { g, m, i, l }, g),   // 下の中央菱形
            (8, new[] { c, g, l }, c),      // 右下の三角(下側)
            (9, new[] { c, l, f }, c),      // 右下の三角(右側)
            (10, new[] { f, l, i, k }, f),  // 右の中央菱形
            (11, new[] { b, f, k }, b),     // 右上の三角(右側)
            (12, new[] { b, k, e }, b),     // 右上の三角(上側)
        };

        // Entry n is the sign (lagna + n) mod 12, so house 1 always holds the ascendant sign and
        // the signs move round the fixed houses.
        var houseRashis = HouseRashisFrom(lagnaRashi);
        // GroupBy keeps input order within each sign, and a repeated graha is printed twice.
        var byRashi = positions.GroupBy(p => p.Rashi).ToDictionary(g => g.Key, g => g.Select(p => p.Graha).ToList());

        foreach (var (house, poly, number) in regions)
        {
            // Example for house 2 with x0 = 20, y0 = 56, s = 320: a = (20,56), e = (180,56) and j
            // = (100,136) give a centroid of (100, 82.67). Moving 62% toward a gives dx = -49.6
            // and dy = -16.53, so the badge sits at (50.4, 66.13).
            var center = Centroid(poly);
            var dx = (number.X - center.X) * 0.62;
            var dy = (number.Y - center.Y) * 0.62;

            var rashi = houseRashis[house - 1];
            var grahaCodes = byRashi.TryGetValue(rashi, out var grahas) ? grahas.Select(JyotishGlossary.ShortCode).ToList() : new List<string>();

            // 星座番号(1–12)を紺の丸に白字で書く
            sb.Append($"<circle cx='{F(center.X + dx)}' cy='{F(center.Y + dy)}' r='9' fill='{Navy}'/>");
            // The baseline is lowered 3.2 px so the digits sit near the middle of the r = 9 badge.
            sb.Append($"<text x='{F(center.X + dx)}' y='{F(center.Y + dy + 3.2)}' text-anchor='middle' font-size='9' fill='#FFFFFF'>{RashiNumber(rashi)}</text>");
            // 区画 1(ラグナ)には重心の上に La を置く
            if (house == 1)
            {
                sb.Append($"<text x='{F(center.X)}' y='{F(center.Y - 14)}' text-anchor='middle' font-size='8.5' fill='{Enji}'>La</text>");
            }

            // La sits 14 px above the centroid of house 1, so its codes are lowered 2 px there
            // while other houses raise them 4 px.
            AppendGrahaCodes(sb, center.X, center.Y + (house == 1 ? 2 : -4), grahaCodes);
        }
    }

    private static void AppendSouthIndianBoard(StringBuilder sb, double x0, double y0, double s,
        IReadOnlyList<GrahaPosition> positions, Rashi lagnaRashi)
    {
        // Each cell is a quarter of the side; only the twelve rim cells of the 4×4 grid receive
        // signs.
        var cell = s / 4.0;

        // 星座は常に同じ外周 12 区画に固定し、ラグナが変わっても移動しない。上昇点は「La」のラベルと枠で示す。
        var cells = new Dictionary<Rashi, (int Row, int Col)>
        {
            [Rashi.Mesha] = (0, 1), [Rashi.Vrishabha] = (0, 2), [Rashi.Mithuna] = (0, 3),
            [Rashi.Karka] = (1, 3), [Rashi.Simha] = (2, 3), [Rashi.Kanya] = (3, 3),
            [Rashi.Tula] = (3, 2), [Rashi.Vrishchika] = (3, 1), [Rashi.Dhanu] = (3, 0),
            [Rashi.Makara] = (2, 0), [Rashi.Kumbha] = (1, 0), [Rashi.Meena] = (0, 0),
        };

        sb.Append($"<rect x='{F(x0)}' y='{F(y0)}' width='{F(s)}' height='{F(s)}' fill='{Washi}' stroke='{Navy}' stroke-width='1.6'/>");

        var byRashi = positions.GroupBy(p => p.Rashi).ToDictionary(g => g.Key, g => g.Select(p => p.Graha).ToList());
        foreach (var (rashi, (row, col)) in cells)
        {
            var cx = x0 + (col * cell);
            var cy = y0 + (row * cell);

            // Each rim cell strokes its own outline, so shared edges are drawn twice at the same
            // place.
            sb.Append($"<rect x='{F(cx)}' y='{F(cy)}' width='{F(cell)}' height='{F(cell)}' fill='none' stroke='{Navy}' stroke-width='0.9'/>");

            // 星座番号(1–12)を紺の丸に白字で書く
            sb.Append($"<circle cx='{F(cx + 12)}' cy='{F(cy + 12)}' r='8.5' fill='{Navy}'/>");
            // The number badge sits 12 px in from the cell's top-left corner, and the baseline
            // drops 3 px to centre the digits.
            sb.Append($"<text x='{F(cx + 12)}' y='{F(cy + 12 + 3)}' text-anchor='middle' font-size='8.5' fill='#FFFFFF'>{RashiNumber(rashi)}</text>");

            // Only the ascendant's cell gets La in its top-right corner and a frame in the
            // ascendant colour inset by 1.5 px.
            var isLagna = rashi == lagnaRashi;
            if (isLagna)
            {
                sb.Append($"<text x='{F(cx + cell - 6)}' y='{F(cy + 13)}' text-anchor='end' font-size='8.5' fill='{Enji}'>La</text>");
                sb.Append($"<rect x='{F(cx + 1.5)}' y='{F(cy + 1.5)}' width='{F(cell - 3)}' height='{F(cell - 3)}' fill='none' stroke='{Enji}' stroke-width='1.4'/>");
            }

            var grahaCodes = byRashi.TryGetValue(rashi, out var g) ? g.Select(JyotishGlossary.ShortCode).ToList() : new List<string>();
            // Codes are centred 8 px below the cell centre to keep them clear of the badge in the
            // top-left corner.
            AppendGrahaCodes(sb, cx + cell / 2, cy + cell / 2 + 8, grahaCodes);
        }

        // 中央の 2×2 区画は空白として塗る
        var midX = x0 + cell;
        var midY = y0 + cell;
        // The centre block is drawn after the cells, so its fill and light stroke paint over the
        // inner halves of the neighbouring rim borders.
        sb.Append($"<rect x='{F(midX)}' y='{F(midY)}' width='{F(cell * 2)}' height='{F(cell * 2)}' fill='{Soft}' stroke='{Line}' stroke-width='0.7'/>");
    }

    private static void AppendGrahaCodes(StringBuilder sb, double cx, double cy, IReadOnlyList<string> codes)
    {
        // With no planets in the region nothing is written.
        if (codes.Count == 0)
        {
            return;
        }

        // Rows are the ceiling of count / 3. With 5 codes there are 2 rows and firstY = cy - 6;
        // row 0 holds 3 codes at cx - 15, cx and cx + 15, and row 1 holds 2 at cx ± 7.5 on y = cy
        // + 6.
        var rowCount = (codes.Count + 3 - 1) / 3;
        var firstY = cy - ((rowCount - 1) * 12.0 / 2);
        for (var i = 0; i < codes.Count; i++)
        {
            var row = i / 3;
            var countInRow = Math.Min(3, codes.Count - (row * 3));
            var col = i % 3;
            var x = cx - (((countInRow - 1) * 15.0) / 2) + (col * 15);
            var y = firstY + (row * 12);
            sb.Append($"<text x='{F(x)}' y='{F(y)}' text-anchor='middle' font-size='10.5' font-weight='bold' fill='{Navy}'>{Esc(codes[i])}</text>");
        }
    }

    /// <summary>上昇点の星座から順に 12 星座を並べた配列(区画 1 から区画 12)。</summary>
    private static Rashi[] HouseRashisFrom(Rashi lagna) => [.. Enumerable.Range(0, 12).Select(i => (Rashi)(((int)lagna + i) % 12))];

    /// <summary>多角形の頂点の平均位置。</summary>
    private static (double X, double Y) Centroid(IReadOnlyList<(double X, double Y)> poly)
        => (poly.Average(p => p.X), poly.Average(p => p.Y));

    /// <summary>
    /// Writes "M x,y L x,y …" with no close command, so a closed outline must repeat its first
    /// point, as the diamond does. An empty list yields just "M".
    /// </summary>
    private static string Poly(IReadOnlyList<(double X, double Y)> points, string stroke, double width, string fill = "none")
    {
        var sb = new StringBuilder("M");
        for (var i = 0; i < points.Count; i++)
        {
            sb.Append(i == 0 ? "" : " L").Append(F(points[i].X)).Append(',').Append(F(points[i].Y));
        }

        return $"<path d='{sb}' fill='{fill}' stroke='{stroke}' stroke-width='{F(width)}'/>";
    }

    /// <summary>
    /// Invariant culture keeps '.' as the decimal mark, since a comma would break SVG numbers.
    /// "0.#" keeps at most one decimal, e.g. 82.666 → "82.7" and 56.0 → "56".
    /// </summary>
    private static string F(double v) => v.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Null becomes empty, and '&amp;' is replaced first so the entities added by the later
    /// replacements are not escaped again.
    /// </summary>
    private static string Esc(string s) => (s ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
}
