/*
 * Loads a catalogue of Japanese municipalities once, from an embedded CSV or a small built-in
 * list, and answers lookups over it. Every query scans the shared All list in catalogue order, so
 * first-match results depend on the CSV row order. Prefecture pickers use Prefectures, CitiesIn
 * and ResolveCity. Free-text entry uses Search for suggestions and Resolve for a single best
 * place. Every entry carries the Asia/Tokyo time zone.
 */
using System.Globalization;

namespace JyotishPro.Core.Domain;

/// <summary>
/// An embedded Japanese municipality gazetteer, so a real birth city (with prefecture) can be picked
/// instead of typing a free-text name.
///
/// The catalogue is loaded from the embedded <c>jp_municipalities.csv</c> resource
/// (prefecture, name, latitude, longitude). A compact built-in list remains as a fallback if the
/// resource is unavailable.
/// </summary>
public static class BirthPlaceGazetteer
{
    /// <summary>
    /// Parses the first manifest resource whose name ends with the CSV file name. A missing stream,
    /// a file with no usable rows or any exception yields Fallback instead.
    /// </summary>
    private static IReadOnlyList<GeoPlace> LoadAll()
    {
        try
        {
            var asm = typeof(BirthPlaceGazetteer).Assembly;
            foreach (var resName in asm.GetManifestResourceNames())
            {
                if (!resName.EndsWith("jp_municipalities.csv", StringComparison.OrdinalIgnoreCase))
                    continue;
                using var stream = asm.GetManifestResourceStream(resName);
                if (stream is null) break;
                var list = new List<GeoPlace>(2000);
                using var reader = new StreamReader(stream, System.Text.Encoding.UTF8);
                // The first line is always dropped as a header, so a file without one loses its
                // first row.
                reader.ReadLine(); // header
                string? line;
                while ((line = reader.ReadLine()) is not null)
                {
                    if (line.Length == 0) continue;
                    // Fields past the fourth are ignored. A row with fewer fields, a blank
                    // prefecture or name, or a coordinate that fails invariant-culture parsing is
                    // skipped rather than failing the whole load.
                    var parts = line.Split(',');
                    if (parts.Length < 4) continue;
                    var pref = parts[0].Trim();
                    var name = parts[1].Trim();
                    if (pref.Length == 0 || name.Length == 0) continue;
                    if (!double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)) continue;
                    if (!double.TryParse(parts[3], NumberStyles.Float, CultureInfo.InvariantCulture, out double lon)) continue;
                    list.Add(new GeoPlace(name, lat, lon, pref, "Asia/Tokyo"));
                }
                // Only the first matching resource is ever read, because this returns out of the
                // loop.
                return list.Count > 0 ? list : Fallback;
            }
        }
        catch
        {
            // Fall back to the embedded list below.
        }
        return Fallback;
    }

    /// <summary>Municipality names in <paramref name="prefecture"/> (catalogue order).</summary>
    public static IReadOnlyList<string> CitiesIn(string? prefecture)
    {
        if (string.IsNullOrWhiteSpace(prefecture)) return new List<string>();
        // Prefectures compare ordinally with ==, so an unknown or differently written prefecture
        // yields an empty list.
        return All.Where(p => p.Prefecture == prefecture).Select(p => p.Name).ToList();
    }

    /// <summary>Resolves a prefecture + chosen city to its place (the prefecture's first entry when the city is empty or unknown); null if the prefecture is unknown.</summary>
    public static GeoPlace? ResolveCity(string? prefecture, string? city)
    {
        if (string.IsNullOrWhiteSpace(prefecture)) return null;
        var inPref = All.Where(p => p.Prefecture == prefecture).ToList();
        if (inPref.Count == 0) return null;
        if (string.IsNullOrWhiteSpace(city)) return inPref[0];
        // A city not found in the prefecture resolves to the prefecture's first catalogue entry,
        // never to null.
        return inPref.FirstOrDefault(p => p.Name == city) ?? inPref[0];
    }

    /// <summary>Returns the prefecture that contains a catalogue entry called <paramref name="cityName"/>, or empty.</summary>
    public static string PrefectureOf(string? cityName)
    {
        if (string.IsNullOrWhiteSpace(cityName)) return "";
        // When a name occurs in more than one prefecture, the earliest catalogue entry wins.
        return All.FirstOrDefault(p => p.Name == cityName)?.Prefecture ?? "";
    }

    /// <summary>
    /// The place whose name best matches <paramref name="query"/> (case-sensitive): an exact match, else the
    /// longest name starting with the query, else the longest name the query contains, else the shortest
    /// name containing the query.
    /// </summary>
    public static GeoPlace? Resolve(string query)
    {
        if (string.IsNullOrWhiteSpace(query)) return null;
        var q = query.Trim();
        // Exact — e.g. the 市 masters 横浜市 / 名古屋市, which a containing name (神奈川県横浜市,
        // 名古屋市中区…) would otherwise beat on length.
        var exact = All.FirstOrDefault(p => string.Equals(p.Name, q, StringComparison.Ordinal));
        if (exact is not null) return exact;
        // Otherwise prefer a longer (more specific) match.
        var byPrefix = All
            .Where(p => p.Name.StartsWith(q, StringComparison.Ordinal))
            .OrderByDescending(p => p.Name.Length)
            .FirstOrDefault();
        if (byPrefix is not null) return byPrefix;
        // Example: with only the fallback list, the query 大阪市北区 has no exact or prefix match, but
        // it contains 大阪市, so that entry is returned here.
        var contained = All
            .Where(p => q.Contains(p.Name, StringComparison.Ordinal))
            .OrderByDescending(p => p.Name.Length)
            .FirstOrDefault();
        if (contained is not null) return contained;
        // Any name starting with the query was already caught by the prefix step, so this step
        // only finds names that contain the query further in.
        return All
            .Where(p => p.Name.Contains(q, StringComparison.Ordinal))
            .OrderBy(p => p.Name.Length)
            .FirstOrDefault();
    }

    /// <summary>Up to <paramref name="limit"/> municipalities whose name contains <paramref name="query"/>, prefix matches first, then shorter names.</summary>
    public static IReadOnlyList<GeoPlace> Search(string query, int limit = 12)
    {
        if (string.IsNullOrWhiteSpace(query)) return Array.Empty<GeoPlace>();
        var q = query.Trim();
        // OrderBy is stable, so names with equal rank and length keep catalogue order. A limit of
        // zero or less returns an empty list.
        return All.Where(p => p.Name.Contains(q, StringComparison.Ordinal))
                  .OrderBy(p => p.Name.StartsWith(q, StringComparison.Ordinal) ? 0 : 1).ThenBy(p => p.Name.Length)
                  .Take(limit).ToList();
    }

    /// <summary>
    /// This must stay declared above All, because static initializers run in textual order. LoadAll
    /// returns this field, which would still be null if it were declared later.
    /// </summary>
    private static readonly IReadOnlyList<GeoPlace> Fallback =
    [
        new GeoPlace("札幌市", 43.06, 141.35, "北海道", "Asia/Tokyo"),
        new GeoPlace("仙台市", 38.27, 140.87, "宮城県", "Asia/Tokyo"),
        new GeoPlace("さいたま市", 35.86, 139.65, "埼玉県", "Asia/Tokyo"),
        new GeoPlace("千葉市", 35.61, 140.12, "千葉県", "Asia/Tokyo"),
        new GeoPlace("新宿区", 35.69, 139.70, "東京都", "Asia/Tokyo"),
        new GeoPlace("横浜市", 35.44, 139.64, "神奈川県", "Asia/Tokyo"),
        new GeoPlace("名古屋市", 35.18, 136.91, "愛知県", "Asia/Tokyo"),
        new GeoPlace("京都市", 35.01, 135.77, "京都府", "Asia/Tokyo"),
        new GeoPlace("大阪市", 34.69, 135.50, "大阪府", "Asia/Tokyo"),
        new GeoPlace("神戸市", 34.69, 135.20, "兵庫県", "Asia/Tokyo"),
        new GeoPlace("広島市", 34.40, 132.46, "広島県", "Asia/Tokyo"),
        new GeoPlace("福岡市", 33.59, 130.40, "福岡県", "Asia/Tokyo"),
        new GeoPlace("那覇市", 26.21, 127.68, "沖縄県", "Asia/Tokyo"),
    ];

    /// <summary>
    /// Loaded once when the class is first used. Names and Prefectures below are derived from it,
    /// so they must stay declared after it.
    /// </summary>
    public static IReadOnlyList<GeoPlace> All { get; } = LoadAll();

    /// <summary>Municipality names, in catalogue order.</summary>
    public static IReadOnlyList<string> Names { get; } = All.Select(p => p.Name).ToList();

    /// <summary>Distinct prefecture names, in catalogue order.</summary>
    public static IReadOnlyList<string> Prefectures { get; } = All.Select(p => p.Prefecture).Distinct().ToList();
}
