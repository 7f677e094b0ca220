/*
 * Stand-in for CosineKitty.AstronomyEngine (the NuGet package is not served here).
 * A geocentric position vector in AU on the mean equator and equinox of its time.
 */
namespace CosineKitty;

/// <summary>赤道座標（その時刻の平均赤道・平均春分点）の位置ベクトル（AU）。</summary>
public readonly struct AstroVector(double x, double y, double z, AstroTime t)
{
    public readonly double x = x;
    public readonly double y = y;
    public readonly double z = z;
    public readonly AstroTime t = t;
}
