/*
 * Stand-in for CosineKitty.AstronomyEngine (the NuGet package is not served here).
 * Ecliptic latitude and longitude in degrees on the true ecliptic and equinox of date.
 */
namespace CosineKitty;

/// <summary>黄道座標（真黄道・真春分点、度）。</summary>
public readonly struct Ecliptic(double elat, double elon)
{
    public readonly double elat = elat;
    public readonly double elon = elon;
}
