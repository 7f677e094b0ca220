/*
 * Stand-in for CosineKitty.AstronomyEngine (the NuGet package is not served here).
 * Whether GeoVector gives the apparent direction (light-time and annual aberration taken in); the
 * ephemeris asks only for the apparent one, so that is the only choice here.
 */
namespace CosineKitty;

/// <summary>光差・光行差補正の有無。</summary>
public enum Aberration
{
    Corrected,
}
