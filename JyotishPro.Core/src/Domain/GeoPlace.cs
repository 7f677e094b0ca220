/*
 * Immutable birth place from the gazetteer: name, coordinates, prefecture and time zone.
 */
namespace JyotishPro.Core.Domain;

/// <summary>出生地（市区町村）。</summary>
public sealed record GeoPlace(string Name, double Latitude, double Longitude, string Prefecture, string TimeZoneId);
