/*
 * Stand-in for CosineKitty.AstronomyEngine (the NuGet package is not served here).
 * Whether GeoVector gives the apparent direction (light-time and annual aberration taken in) or the
 * geometric one.
 */
namespace CosineKitty;

/// <summary>光差・光行差補正の有無。</summary>
public enum Aberration
{
    Corrected,
    None,
}
