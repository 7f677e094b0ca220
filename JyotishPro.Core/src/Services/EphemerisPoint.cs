namespace JyotishPro.Core.Services;

/// <summary>暦表から得た黄経（度）、黄緯（度、無い場合はnull）、1日あたりの黄経速度（度）。</summary>
public readonly record struct EphemerisPoint(double Longitude, double? Latitude, double SpeedLongitude);
