/*
 * Converts between UTC instants and Julian day numbers using integer calendar arithmetic. FromUtc
 * produces the day number that the ayanamsa model and the ephemeris take, and ToUtc reverses it.
 */
using System;

namespace JyotishPro.Core.Astronomy;

/// <summary>ユリウス日とUTCの変換。</summary>
public static class JulianDay
{
    public const double J2000Jd = 2451545.0;

    public static double FromUtc(DateTimeOffset utc)
    {
        var u = utc.ToUniversalTime();
        int year = u.Year, month = u.Month;
        // The time of day is folded into a fractional day, including milliseconds.
        double day = u.Day + u.Hour / 24.0 + u.Minute / 1440.0 + (u.Second + u.Millisecond / 1000.0) / 86400.0;
        // January and February count as months 13 and 14 of the previous year, so the leap day
        // falls at the end of the counted year.
        if (month <= 2)
        {
            year -= 1;
            month += 12;
        }
        var a = year / 100;
        var b = 2 - a + a / 4;
        // Example: 2000-01-01 12:00 UTC gives year 1999, month 13, day 1.5 and b = -13, so 2452653
        // + 428 + 1.5 - 13 - 1524.5 = 2451545.0.
        return (int)(365.25 * (year + 4716)) + (int)(30.6001 * (month + 1)) + day + b - 1524.5;
    }

    /// <summary>ユリウス日を UTC に戻す。</summary>
    public static DateTimeOffset ToUtc(double jd)
    {
        var z = Math.Floor(jd + 0.5);
        var f = jd + 0.5 - z;
        double a;
        // Day numbers before 2299161 skip the century correction.
        if (z < 2299161)
        {
            a = z;
        }
        else
        {
            var alpha = Math.Floor((z - 1867216.25) / 36524.25);
            a = z + 1 + alpha - Math.Floor(alpha / 4);
        }
        var b = a + 1524;
        var c = Math.Floor((b - 122.1) / 365.25);
        var d = Math.Floor(365.25 * c);
        var e = Math.Floor((b - d) / 30.6001);
        var dayFraction = b - d - Math.Floor(30.6001 * e) + f;
        var day = (int)Math.Floor(dayFraction);
        var dayFrac = dayFraction - day;
        var month = (int)(e < 14 ? e - 1 : e - 13);
        var year = (int)(month > 2 ? c - 4716 : c - 4715);
        var dt = new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Utc).AddDays(dayFrac);
        return new DateTimeOffset(dt);
    }
}
