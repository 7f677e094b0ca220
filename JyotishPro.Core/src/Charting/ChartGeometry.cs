/*
 * Converts between signs and house numbers. Houses are counted either from the chart's ascendant
 * through its HouseRashis list or from any reference sign by enum difference, where 1 means the
 * same sign.
 */
using JyotishPro.Core.Domain;

namespace JyotishPro.Core.Charting;

public static class ChartGeometry
{
    /// <summary>
    /// ラグナ（第1室星座）から見たとき、指定のラーシが何室目に当たるかを返す（1〜12）。
    /// </summary>
    public static int HouseOfRashi(Rashi rashi, BirthChart chart)
    {
        for (var h = 0; h < chart.HouseRashis.Count; h++)
            if (chart.HouseRashis[h] == rashi) return h + 1;
        // A sign missing from the list reports house 1, the same as the ascendant.
        return 1;
    }

    /// <summary>
    /// 基準星座から見たとき、対象星座が何室目に当たるかを返す（1〜12、同一星座なら1）。
    /// </summary>
    public static int HouseFrom(Rashi reference, Rashi target)
        => (((int)target - (int)reference) + 12) % 12 + 1;

    /// <summary>
    /// 第n室（1〜12）のラーシを返す。
    /// </summary>
    public static Rashi RashiOfHouse(int houseNumber, BirthChart chart)
    {
        var idx = (houseNumber - 1) % 12;
        if (idx < 0) idx += 12;
        return chart.HouseRashis[idx];
    }
}
