/*
 * Stand-in for CosineKitty.AstronomyEngine (the NuGet package is not served here).
 * An instant as UT days from J2000 (2000-01-01 12:00 UT), with Terrestrial Time (UT + Delta T) beside it
 * for the dynamical theories.
 */
namespace CosineKitty;

/// <summary>J2000からのUT日数で表す時刻。</summary>
public sealed class AstroTime
{
    /// <summary>J2000からのUT日数。</summary>
    public readonly double ut;

    /// <summary>J2000からのTT日数。</summary>
    public readonly double tt;

    public AstroTime(double ut)
    {
        this.ut = ut;
        tt = ut + (DeltaTSeconds(2000.0 + (ut / 365.25)) / 86400.0);
    }

    public AstroTime AddDays(double days) => new(ut + days);

    /// <summary>
    /// Delta T in seconds: the Espenak-Meeus polynomials for 1961-2150 and the long-term parabola
    /// -20 + 32u^2 (u in centuries from 1820) outside them.
    /// </summary>
    private static double DeltaTSeconds(double year)
    {
        if (year is >= 1961 and < 1986)
        {
            double t = year - 1975;
            return 45.45 + (1.067 * t) - (t * t / 260) - (t * t * t / 718);
        }
        if (year is >= 1986 and < 2005)
        {
            double t = year - 2000;
            return 63.86 + t * (0.3345 + t * (-0.060374 + t * (0.0017275 + t * (0.000651814 + t * 0.00002373599))));
        }
        if (year is >= 2005 and < 2050)
        {
            double t = year - 2000;
            return 62.92 + (0.32217 * t) + (0.005589 * t * t);
        }
        double u = (year - 1820) / 100;
        return -20 + (32 * u * u) - (year is >= 2050 and < 2150 ? 0.5628 * (2150 - year) : 0);
    }
}
