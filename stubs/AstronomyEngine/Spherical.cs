/*
 * Stand-in for CosineKitty.AstronomyEngine (the NuGet package is not served here).
 * Spherical coordinates: latitude and longitude in degrees, distance in AU.
 */
namespace CosineKitty;

/// <summary>球面座標（度、AU）。</summary>
public readonly struct Spherical(double lat, double lon, double dist)
{
    public readonly double lat = lat;
    public readonly double lon = lon;
    public readonly double dist = dist;
}
