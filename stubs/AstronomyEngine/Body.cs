/*
 * Stand-in for CosineKitty.AstronomyEngine (the NuGet package is not served here).
 * The bodies the ephemeris asks for.
 */
namespace CosineKitty;

/// <summary>天体。</summary>
public enum Body
{
    Mercury,
    Venus,
    Mars,
    Jupiter,
    Saturn,
    Sun,
    Moon,
}
