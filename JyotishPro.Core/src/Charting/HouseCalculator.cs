/*
 * Builds twelve cusps from the ascendant, either aligned to sign starts or in exact 30-degree
 * steps from it. It then finds the house of a longitude by walking the forward arc from each cusp
 * to the next.
 */
using JyotishPro.Core.Astronomy;

namespace JyotishPro.Core.Charting;

public static class HouseCalculator
{
    /// <summary>
    /// ホールサイン・ハウスのカスプ黄経（12要素。Index 0=1ハウス）。
    /// </summary>
    public static double[] WholeSign(double ascLongitude)
    {
        // The ascendant floors to the start of its sign: 47.3 gives cusps 30, 60, ..., 330, 0.
        double firstCusp = Math.Floor(AngleMath.Normalize360(ascLongitude) / 30.0) * 30.0;
        return Enumerable.Range(0, 12)
            .Select(i => AngleMath.Normalize360(firstCusp + i * 30.0))
            .ToArray();
    }

    /// <summary>均等ハウスのカスプ黄経（ASCを1ハウスカスプとし、以降30度刻み）。</summary>
    public static double[] Equal(double ascLongitude) =>
        Enumerable.Range(0, 12)
            .Select(i => AngleMath.Normalize360(ascLongitude + i * 30.0))
            .ToArray();

    /// <summary>指定した黄経が属するハウス（1-12）。カスプから次のカスプまでの順行弧で判定する。</summary>
    public static int HouseOf(double longitude, IReadOnlyList<double> cusps)
    {
        double target = AngleMath.Normalize360(longitude);
        for (int i = 0; i < 12; i++)
        {
            double cusp = AngleMath.Normalize360(cusps[i]);
            double nextCusp = AngleMath.Normalize360(cusps[(i + 1) % 12]);
            double span = AngleMath.Normalize360(nextCusp - cusp);
            // The arc test wraps past 360: with cusps starting at 30, longitude 95 matches at i=2
            // since 95 - 90 = 5 < 30, giving house 3. A zero span accepts any longitude.
            if (AngleMath.Normalize360(target - cusp) < span || span == 0) return i + 1;
        }
        // Reached only when no arc matched the longitude.
        return 1;
    }
}
