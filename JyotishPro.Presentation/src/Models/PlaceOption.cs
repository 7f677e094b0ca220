namespace JyotishPro.Presentation.Models;

/// <summary>
/// One Japanese birthplace choice bound to a lat/lon.
/// </summary>
public sealed record PlaceOption(
    string Prefecture,
    string City,
    double Latitude,
    double Longitude);
