/*
 * Stand-in for CosineKitty.AstronomyEngine (the NuGet package is not served here).
 * Geocentric positions from published analytic theories, written for the calls the ephemeris makes:
 * - Sun and planets: mean orbital elements with linear rates on the ecliptic and mean equinox of date
 *   (the set in Paul Schlyter's "How to compute planetary positions"), Kepler's equation solved by
 *   Newton steps, and the main mutual Jupiter-Saturn perturbations (the great inequality and its
 *   neighbours); about one arc-minute over 1900-2100. The apparent place takes the planet and the Earth
 *   at the time the light left (light-time and annual aberration to first order).
 * - Moon: the main periodic terms of ELP-2000/82 as truncated by Meeus (Astronomical Algorithms ch. 47),
 *   about ten arc-seconds in longitude.
 * - Nutation: the four largest terms of the IAU 1980 series; mean obliquity by Lieske (IAU 1976).
 * - Sidereal time: IAU 1982 GMST plus the equation of the equinoxes.
 * GeoVector gives the equatorial vector on the mean equator of date; EquatorialToEcliptic turns it to the
 * true ecliptic and equinox of date, the frame the chart's tropical longitudes are taken in.
 */
namespace CosineKitty;

/// <summary>位置計算の入口。</summary>
public static class Astronomy
{
    private const double Deg = Math.PI / 180.0;

    /// <summary>光が1AU進むのにかかる日数。</summary>
    private const double LightDaysPerAu = 0.0057755183;

    /// <summary>
    /// Elements per body as {N, dN, i, di, w, dw, a, e, de, M, dM}: node, inclination, argument of
    /// perihelion, mean anomaly in degrees, semi-major axis in AU, with rates per day from 2000-01-00.0 TT.
    /// The Sun's row is the Earth's orbit (its argument of perihelion turned by 180 degrees).
    /// </summary>
    private static readonly Dictionary<Body, double[]> Elements = new()
    {
        [Body.Sun] = [0, 0, 0, 0, 102.9404, 4.70935e-5, 1.0, 0.016709, -1.151e-9, 356.0470, 0.9856002585],
        [Body.Mercury] = [48.3313, 3.24587e-5, 7.0047, 5.00e-8, 29.1241, 1.01444e-5, 0.387098, 0.205635, 5.59e-10, 168.6562, 4.0923344368],
        [Body.Venus] = [76.6799, 2.46590e-5, 3.3946, 2.75e-8, 54.8910, 1.38374e-5, 0.723330, 0.006773, -1.302e-9, 48.0052, 1.6021302244],
        [Body.Mars] = [49.5574, 2.11081e-5, 1.8497, -1.78e-8, 286.5016, 2.92961e-5, 1.523688, 0.093405, 2.516e-9, 18.6021, 0.5240207766],
        [Body.Jupiter] = [100.4542, 2.76854e-5, 1.3030, -1.557e-7, 273.8777, 1.64505e-5, 5.20256, 0.048498, 4.469e-9, 19.8950, 0.0830853001],
        [Body.Saturn] = [113.6634, 2.38980e-5, 2.4886, -1.081e-7, 339.3939, 2.97661e-5, 9.55475, 0.055546, -9.499e-9, 316.9670, 0.0334442282],
    };

    /// <summary>
    /// Moon terms {D, M, M', F, longitude (1e-6 deg)} and {D, M, M', F, latitude (1e-6 deg)}.
    /// </summary>
    private static readonly int[] MoonLon =
    [
        0, 0, 1, 0, 6288774, 2, 0, -1, 0, 1274027, 2, 0, 0, 0, 658314,
        0, 0, 2, 0, 213618, 0, 1, 0, 0, -185116, 0, 0, 0, 2, -114332,
        2, 0, -2, 0, 58793, 2, -1, -1, 0, 57066, 2, 0, 1, 0, 53322,
        2, -1, 0, 0, 45758, 0, 1, -1, 0, -40923, 1, 0, 0, 0, -34720,
        0, 1, 1, 0, -30383, 2, 0, 0, -2, 15327, 0, 0, 1, 2, -12528,
        0, 0, 1, -2, 10980, 4, 0, -1, 0, 10675, 0, 0, 3, 0, 10034,
        4, 0, -2, 0, 8548, 2, 1, -1, 0, -7888, 2, 1, 0, 0, -6766,
        1, 0, -1, 0, -5163, 1, 1, 0, 0, 4987, 2, -1, 1, 0, 4036,
        2, 0, 2, 0, 3994, 4, 0, 0, 0, 3861, 2, 0, -3, 0, 3665,
        0, 1, -2, 0, -2689, 2, 0, -1, 2, -2602, 2, -1, -2, 0, 2390,
        1, 0, 1, 0, -2348, 2, -2, 0, 0, 2236, 0, 1, 2, 0, -2120,
        0, 2, 0, 0, -2069, 2, -2, -1, 0, 2048, 2, 0, 1, -2, -1773,
        2, 0, 0, 2, -1595, 4, -1, -1, 0, 1215, 0, 0, 2, 2, -1110,
        3, 0, -1, 0, -892, 2, 1, 1, 0, -810, 4, -1, -2, 0, 759,
        0, 2, -1, 0, -713, 2, 2, -1, 0, -700, 2, 1, -2, 0, 691,
        2, -1, 0, -2, 596, 4, 0, 1, 0, 549, 0, 0, 4, 0, 537,
        4, -1, 0, 0, 520, 1, 0, -2, 0, -487, 2, 1, 0, -2, -399,
        0, 0, 2, -2, -381, 1, 1, 1, 0, 351, 3, 0, -2, 0, -340,
        4, 0, -3, 0, 330, 2, -1, 2, 0, 327, 0, 2, 1, 0, -323,
        1, 1, -1, 0, 299, 2, 0, 3, 0, 294,
    ];

    private static readonly int[] MoonLat =
    [
        0, 0, 0, 1, 5128122, 0, 0, 1, 1, 280602, 0, 0, 1, -1, 277693, 2, 0, 0, -1, 173237,
        2, 0, -1, 1, 55413, 2, 0, -1, -1, 46271, 2, 0, 0, 1, 32573, 0, 0, 2, 1, 17198,
        2, 0, 1, -1, 9266, 0, 0, 2, -1, 8822, 2, -1, 0, -1, 8216, 2, 0, -2, -1, 4324,
        2, 0, 1, 1, 4200, 2, 1, 0, -1, -3359, 2, -1, -1, 1, 2463, 2, -1, 0, 1, 2211,
        2, -1, -1, -1, 2065, 0, 1, -1, -1, -1870, 4, 0, -1, -1, 1828, 0, 1, 0, 1, -1794,
        0, 0, 0, 3, -1749, 0, 1, -1, 1, -1565, 1, 0, 0, 1, -1491, 0, 1, 1, 1, -1475,
        0, 1, 1, -1, -1410, 0, 1, 0, -1, -1344, 1, 0, 0, -1, -1335, 0, 0, 3, 1, 1107,
        4, 0, 0, -1, 1021, 4, 0, -1, 1, 833,
    ];

    /// <summary>グリニッジ視恒星時（時、0-24）。</summary>
    public static double SiderealTime(AstroTime time)
    {
        double t = time.ut / 36525.0;
        double gmst = 280.46061837 + (360.98564736629 * time.ut) + (0.000387933 * t * t) - (t * t * t / 38710000.0);
        (double dpsi, double deps) = Nutation(time);
        double gast = gmst + (dpsi * Math.Cos((MeanObliquity(time) + deps) * Deg));
        return Normalize(gast) / 15.0;
    }

    /// <summary>月の地心黄道座標（真黄道・真春分点）。</summary>
    public static Spherical EclipticGeoMoon(AstroTime time)
    {
        Spherical mean = MoonMeanOfDate(time);
        return new Spherical(mean.lat, Normalize(mean.lon + Nutation(time).Dpsi));
    }

    /// <summary>地心位置ベクトル（平均赤道・平均春分点、AU）。</summary>
    public static AstroVector GeoVector(Body body, AstroTime time, Aberration aberration)
    {
        // d counts TT days from 2000-01-00.0, the epoch of the elements.
        double d = time.tt + 1.5, lightTime = 0.0;
        double x = 0, y = 0, z = 0;
        for (int i = 0; i < 3; i++)
        {
            // Both bodies are taken when the light left: the planet's move is the light-time
            // correction, the Earth's the annual aberration.
            var p = body == Body.Sun ? (0.0, 0.0, 0.0) : Heliocentric(body, d - lightTime);
            var e = Heliocentric(Body.Sun, d - lightTime);
            (x, y, z) = (p.Item1 - e.X, p.Item2 - e.Y, p.Item3 - e.Z);
            lightTime = Math.Sqrt((x * x) + (y * y) + (z * z)) * LightDaysPerAu;
        }

        double eps = MeanObliquity(time) * Deg;
        return new AstroVector(x, (y * Math.Cos(eps)) - (z * Math.Sin(eps)), (y * Math.Sin(eps)) + (z * Math.Cos(eps)), time);
    }

    /// <summary>赤道ベクトルを真黄道・真春分点の黄道座標へ変換する。</summary>
    public static Ecliptic EquatorialToEcliptic(AstroVector eqj)
    {
        double eps = MeanObliquity(eqj.t) * Deg;
        double y = (eqj.y * Math.Cos(eps)) + (eqj.z * Math.Sin(eps));
        double z = (-eqj.y * Math.Sin(eps)) + (eqj.z * Math.Cos(eps));
        double lon = Math.Atan2(y, eqj.x) / Deg;
        double lat = Math.Atan2(z, Math.Sqrt((eqj.x * eqj.x) + (y * y))) / Deg;
        return new Ecliptic(lat, Normalize(lon + Nutation(eqj.t).Dpsi));
    }

    /// <summary>
    /// Heliocentric ecliptic vector (AU, mean equinox of date) of a planet, or of the Earth for Body.Sun,
    /// d days (TT) after 2000-01-00.0.
    /// </summary>
    private static (double X, double Y, double Z) Heliocentric(Body body, double d)
    {
        double[] el = Elements[body];
        double node = el[0] + (el[1] * d), incl = (el[2] + (el[3] * d)) * Deg, peri = el[4] + (el[5] * d);
        double a = el[6], e = el[7] + (el[8] * d), m = (el[9] + (el[10] * d)) * Deg;
        double eccentricAnomaly = m + (e * Math.Sin(m) * (1.0 + (e * Math.Cos(m))));
        for (int i = 0; i < 5; i++)
        {
            eccentricAnomaly -= (eccentricAnomaly - (e * Math.Sin(eccentricAnomaly)) - m) / (1.0 - (e * Math.Cos(eccentricAnomaly)));
        }
        double xv = a * (Math.Cos(eccentricAnomaly) - e), yv = a * Math.Sqrt(1.0 - (e * e)) * Math.Sin(eccentricAnomaly);
        double r = Math.Sqrt((xv * xv) + (yv * yv)), u = Math.Atan2(yv, xv) + (peri * Deg), n = node * Deg;
        double x = r * ((Math.Cos(n) * Math.Cos(u)) - (Math.Sin(n) * Math.Sin(u) * Math.Cos(incl)));
        double y = r * ((Math.Sin(n) * Math.Cos(u)) + (Math.Cos(n) * Math.Sin(u) * Math.Cos(incl)));
        double z = r * Math.Sin(u) * Math.Sin(incl);
        if (body is not (Body.Jupiter or Body.Saturn))
        {
            return (x, y, z);
        }

        // Mutual perturbations in degrees, from the two mean anomalies.
        double[] jupiter = Elements[Body.Jupiter], saturn = Elements[Body.Saturn];
        double mj = (jupiter[9] + (jupiter[10] * d)) * Deg, ms = (saturn[9] + (saturn[10] * d)) * Deg;
        double S(double kj, double ks, double phase) => Math.Sin((kj * mj) + (ks * ms) + (phase * Deg));
        double C(double kj, double ks, double phase) => Math.Cos((kj * mj) + (ks * ms) + (phase * Deg));
        double dLon = body == Body.Jupiter
            ? (-0.332 * S(2, -5, -67.6)) - (0.056 * S(2, -2, 21)) + (0.042 * S(3, -5, 21)) - (0.036 * S(1, -2, 0))
              + (0.022 * C(1, -1, 0)) + (0.023 * S(2, -3, 52)) - (0.016 * S(1, -5, -69))
            : (0.812 * S(2, -5, -67.6)) - (0.229 * C(2, -4, -2)) + (0.119 * S(1, -2, -3)) + (0.046 * S(2, -6, -69))
              + (0.014 * S(1, -3, 32));
        double dLat = body == Body.Saturn ? (-0.020 * C(2, -4, -2)) + (0.018 * S(2, -6, -49)) : 0.0;
        double lon = Math.Atan2(y, x) + (dLon * Deg), lat = Math.Asin(z / r) + (dLat * Deg);
        return (r * Math.Cos(lat) * Math.Cos(lon), r * Math.Cos(lat) * Math.Sin(lon), r * Math.Sin(lat));
    }

    /// <summary>Geocentric Moon on the ecliptic and mean equinox of date (degrees).</summary>
    private static Spherical MoonMeanOfDate(AstroTime time)
    {
        double t = time.tt / 36525.0;
        double lp = 218.3164477 + (481267.88123421 * t) - (0.0015786 * t * t) + (t * t * t / 538841.0);
        double[] args =
        [
            297.8501921 + (445267.1114034 * t) - (0.0018819 * t * t) + (t * t * t / 545868.0),
            357.5291092 + (35999.0502909 * t) - (0.0001536 * t * t),
            134.9633964 + (477198.8675055 * t) + (0.0087414 * t * t) + (t * t * t / 69699.0),
            93.2720950 + (483202.0175233 * t) - (0.0036539 * t * t) - (t * t * t / 3526000.0),
        ];
        double eFactor = 1.0 - (0.002516 * t) - (0.0000074 * t * t);
        double Arg(int[] terms, int i) => ((terms[i] * args[0]) + (terms[i + 1] * args[1]) + (terms[i + 2] * args[2]) + (terms[i + 3] * args[3])) * Deg;
        double Scale(int[] terms, int i) => Math.Pow(eFactor, Math.Abs(terms[i + 1]));

        double sumL = 0, sumB = 0;
        for (int i = 0; i < MoonLon.Length; i += 5)
        {
            sumL += MoonLon[i + 4] * Scale(MoonLon, i) * Math.Sin(Arg(MoonLon, i));
        }
        for (int i = 0; i < MoonLat.Length; i += 5)
        {
            sumB += MoonLat[i + 4] * Scale(MoonLat, i) * Math.Sin(Arg(MoonLat, i));
        }

        // Additive terms for Venus (A1), Jupiter (A2) and the Earth's flattening (L').
        double a1 = (119.75 + (131.849 * t)) * Deg, a2 = (53.09 + (479264.290 * t)) * Deg, a3 = (313.45 + (481266.484 * t)) * Deg;
        double lpr = lp * Deg, f = args[3] * Deg, mp = args[2] * Deg;
        sumL += (3958 * Math.Sin(a1)) + (1962 * Math.Sin(lpr - f)) + (318 * Math.Sin(a2));
        sumB += (-2235 * Math.Sin(lpr)) + (382 * Math.Sin(a3)) + (175 * Math.Sin(a1 - f)) + (175 * Math.Sin(a1 + f))
              + (127 * Math.Sin(lpr - mp)) - (115 * Math.Sin(lpr + mp));
        return new Spherical(sumB / 1e6, Normalize(lp + (sumL / 1e6)));
    }

    /// <summary>Nutation in longitude and obliquity (degrees).</summary>
    private static (double Dpsi, double Deps) Nutation(AstroTime time)
    {
        double t = time.tt / 36525.0;
        double om = (125.04452 - (1934.136261 * t)) * Deg;
        double l = (280.4665 + (36000.7698 * t)) * Deg, lm = (218.3165 + (481267.8813 * t)) * Deg;
        double dpsi = (-17.20 * Math.Sin(om)) - (1.32 * Math.Sin(2 * l)) - (0.23 * Math.Sin(2 * lm)) + (0.21 * Math.Sin(2 * om));
        double deps = (9.20 * Math.Cos(om)) + (0.57 * Math.Cos(2 * l)) + (0.10 * Math.Cos(2 * lm)) - (0.09 * Math.Cos(2 * om));
        return (dpsi / 3600.0, deps / 3600.0);
    }

    /// <summary>Mean obliquity of the ecliptic (degrees).</summary>
    private static double MeanObliquity(AstroTime time)
    {
        double t = time.tt / 36525.0;
        return 23.439291111 - (0.013004167 * t) - (1.6389e-7 * t * t) + (5.0361e-7 * t * t * t);
    }

    private static double Normalize(double deg) => ((deg % 360.0) + 360.0) % 360.0;
}
