/*
 * Degree helpers on the circle that longitude calculations normalise through. Results stay within
 * 0 to under 360° unless noted otherwise.
 */
using System;
using JyotishPro.Core.Domain;

namespace JyotishPro.Core.Astronomy;

public static class AngleMath
{
    /// <summary>黄道傾斜角（度）。</summary>
    public const double Obliquity = 23.4392911;

    /// <summary>0 ≦ result &lt; 360 に正規化する。</summary>
    public static double Normalize360(double value)
    {
        // C#'s % keeps the sign of the dividend, so -30 stays -30 and needs the +360 below to
        // become 330.
        var m = value % 360.0;
        if (m < 0)
        {
            m += 360.0;
        }
        if (m == 360.0) // 丸め誤差で 360 になるのを防止
        {
            return 0.0;
        }
        return m;
    }

    /// <summary>2角の最短角距離（0〜180）。</summary>
    public static double AngularDistance(double a, double b)
    {
        var d = Math.Abs(Normalize360(a) - Normalize360(b));
        return Math.Min(d, 360.0 - d);
    }

    /// <summary>2角の短い側の中点。</summary>
    public static double Midpoint(double a, double b)
    {
        var delta = Normalize360(b - a);
        // Takes the shorter arc: a=10 and b=350 give delta 340, which is reduced to -20, so the
        // midpoint is 0.
        if (delta > 180.0)
        {
            delta -= 360.0;
        }
        return Normalize360(a + delta / 2.0);
    }

    /// <summary>
    /// The enum ordinal is the 30° sector, so 45° gives 1, Vrishabha.
    /// </summary>
    public static Rashi SignOf(double longitude) => (Rashi)(int)(Normalize360(longitude) / 30.0);

    /// <summary>サイン内の度数（0 ≦ result &lt; 30）。</summary>
    public static double DegreeInSign(double longitude) => Normalize360(longitude) % 30.0;

    public static double DegToRad(double deg) => deg * Math.PI / 180.0;
    public static double RadToDeg(double rad) => rad * 180.0 / Math.PI;
}
