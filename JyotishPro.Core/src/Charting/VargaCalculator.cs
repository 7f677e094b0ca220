/*
 * Maps a D1 sidereal longitude to a sign of a divisional chart. The longitude is split into a
 * 0-based sign index and the degrees within that sign, and each chart counts equal slices forward
 * from a start sign chosen by sign parity or modality. The class also reports the slice width and
 * the position inside a slice stretched to 30 degrees.
 */
using JyotishPro.Core.Astronomy;
using JyotishPro.Core.Domain;

namespace JyotishPro.Core.Charting;

public static class VargaCalculator
{
    /// <summary>
    /// D1恒星黄経から指定vargaのラーシを算出する。D1・D2・D3・D7・D9・D10・D12に対応し、
    /// 対象惑星フィルタは呼出側責務。
    /// </summary>
    public static Rashi Compute(VargaChart varga, double d1SiderealLongitude)
    {
        double normalized = AngleMath.Normalize360(d1SiderealLongitude);
        int rashiIndex = (int)(normalized / 30.0);
        // Keeps the sign index at most 11.
        if (rashiIndex > 11) rashiIndex = 11;
        double degInRashi = normalized - rashiIndex * 30.0;

        return varga switch
        {
            VargaChart.D1 => (Rashi)rashiIndex,
            VargaChart.D2 => ComputeD2(rashiIndex, degInRashi),
            VargaChart.D3 => ComputeD3(rashiIndex, degInRashi),
            VargaChart.D7 => ComputeD7(rashiIndex, degInRashi),
            VargaChart.D9 => ComputeD9(rashiIndex, degInRashi),
            VargaChart.D10 => ComputeD10(rashiIndex, degInRashi),
            VargaChart.D12 => ComputeD12(rashiIndex, degInRashi),
            _ => throw new NotSupportedException($"未対応の分割図: {varga}"),
        };
    }

    /// <summary>
    /// The index is 0-based, so index 0 (the first sign) counts as odd.
    /// </summary>
    private static bool IsOddRashi(int rashiIndex0Based) => rashiIndex0Based % 2 == 0;

    /// <summary>D2（ホラ）。奇数ラーシは前半15度がスーリヤ（獅子）・後半が月（蟹）、偶数ラーシは逆。</summary>
    private static Rashi ComputeD2(int rashiIndex, double deg)
    {
        bool firstHalf = deg < 15.0;
        bool oddGetsSun = firstHalf;
        // Example: index 1 at 10 degrees is an even sign in its first half, so it gets Karka;
        // index 0 at 10 degrees gets Simha.
        return (IsOddRashi(rashiIndex) ? oddGetsSun : !oddGetsSun) ? Rashi.Simha : Rashi.Karka;
    }

    /// <summary>D3（ドレッカーナ）。10度刻み・各分割は自宮・5番目・9番目。</summary>
    private static Rashi ComputeD3(int rashiIndex, double deg)
    {
        int division = ClampDivision((int)(deg / 10.0), 2);
        // Offsets 0, 4 and 8 are the same, fifth and ninth sign: index 2 at 25 degrees is slice 2
        // and lands on index 10.
        int offset = division switch { 0 => 0, 1 => 4, 2 => 8, _ => 0 };
        return OffsetRashi(rashiIndex, offset);
    }

    /// <summary>D7（サプタムシャ）。約4.286度刻み（30/7）・奇数ラーシは自宮から・偶数ラーシは7番目から開始。</summary>
    private static Rashi ComputeD7(int rashiIndex, double deg)
    {
        // Example: index 1 at 5 degrees is slice 1 with start offset 6, giving index 1 + 7 = 8.
        int division = ClampDivision((int)(deg / (30.0 / 7.0)), 6);
        int baseOffset = IsOddRashi(rashiIndex) ? 0 : 6;
        return OffsetRashi(rashiIndex, baseOffset + division);
    }

    /// <summary>D9（ナヴァムシャ）。活動宮は自宮から、固定宮は9番目から、柔軟宮は5番目から開始・3.333度刻み（10/3）。</summary>
    private static Rashi ComputeD9(int rashiIndex, double deg)
    {
        int division = ClampDivision((int)(deg / (10.0 / 3.0)), 8);
        // Example: index 1, a fixed sign, at 4 degrees is slice 1 with start offset 8, giving
        // index 10.
        int baseOffset = TriplicityOf(rashiIndex) switch
        {
            Triplicity.Movable => 0,
            Triplicity.Fixed => 8,
            Triplicity.Dual => 4,
            _ => 0,
        };
        return OffsetRashi(rashiIndex, baseOffset + division);
    }

    /// <summary>D10（ダサムシャ）。奇数ラーシは自宮から・偶数ラーシは9番目から・3度刻み。</summary>
    private static Rashi ComputeD10(int rashiIndex, double deg)
    {
        // Example: index 3 at 29.9 degrees is slice 9, offset 8 + 9 = 17, so (3 + 17) % 12 = 8.
        int division = ClampDivision((int)(deg / 3.0), 9);
        int baseOffset = IsOddRashi(rashiIndex) ? 0 : 8;
        return OffsetRashi(rashiIndex, baseOffset + division);
    }

    /// <summary>D12（ドゥヴァーダシャムシャ）。度刻み2.5度・自宮から順次。</summary>
    private static Rashi ComputeD12(int rashiIndex, double deg)
    {
        // Example: index 11 at 29 degrees is slice 11, giving (11 + 11) % 12 = 10.
        int division = ClampDivision((int)(deg / 2.5), 11);
        return OffsetRashi(rashiIndex, division);
    }

    /// <summary>指定varga図における、1分割（1区間）の度数幅。</summary>
    public static double DivisionWidthDeg(VargaChart varga) => varga switch
    {
        VargaChart.D1 => 30.0,
        VargaChart.D2 => 15.0,
        VargaChart.D3 => 10.0,
        VargaChart.D7 => 30.0 / 7.0,
        VargaChart.D9 => 30.0 / 9.0,
        VargaChart.D10 => 3.0,
        VargaChart.D12 => 2.5,
        _ => 30.0,
    };

    /// <summary>指定varga図のラーシ内での度数位置（0..30）。ラーシ内経過度数を分割幅で割った余りを30度に拡大して求める。</summary>
    public static double DegreeInVargaSign(VargaChart varga, double d1SiderealLongitude)
    {
        // D1 uses the plain degree in sign; for D9, 47 degrees is 17 into its sign, 17 % 3.333 =
        // 0.333, and scaled up that is 3.0 degrees. A chart unknown to DivisionWidthDeg gets a
        // 30-degree width here, whereas Compute throws for it.
        if (varga == VargaChart.D1) return AngleMath.DegreeInSign(d1SiderealLongitude);
        double inRashi = AngleMath.Normalize360(d1SiderealLongitude) % 30.0;
        double width = DivisionWidthDeg(varga);
        double inDivision = inRashi % width;
        return inDivision / width * 30.0;
    }

    /// <summary>
    /// Keeps the slice number within 0..max in case floating division reaches the slice count at
    /// the very end of a sign.
    /// </summary>
    private static int ClampDivision(int division, int max) => Math.Clamp(division, 0, max);

    /// <summary>
    /// The double modulo keeps the result in 0..11 even if the sum is negative.
    /// </summary>
    private static Rashi OffsetRashi(int rashiIndex, int offset) => (Rashi)(((rashiIndex + offset) % 12 + 12) % 12);

    private enum Triplicity { Movable, Fixed, Dual }

    private static Triplicity TriplicityOf(int rashiIndex0Based) => rashiIndex0Based switch
    {
        0 or 3 or 6 or 9 => Triplicity.Movable,
        1 or 4 or 7 or 10 => Triplicity.Fixed,
        2 or 5 or 8 or 11 => Triplicity.Dual,
        _ => Triplicity.Movable,
    };
}
