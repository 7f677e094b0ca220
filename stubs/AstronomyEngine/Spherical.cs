/*
 * Stand-in for CosineKitty.AstronomyEngine (the NuGet package is not served here).
 * Spherical coordinates: latitude and longitude in degrees.
 */
namespace CosineKitty;

/// <summary>球面座標（度）。</summary>
public readonly struct Spherical(double lat, double lon)
{
    public readonly double lat = lat;
    public readonly double lon = lon;
}
