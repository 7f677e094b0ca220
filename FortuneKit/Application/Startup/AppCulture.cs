/*
 * Forces the Gregorian calendar on the current culture, so dates are parsed and formatted the same
 * whatever calendar the user picked in the OS (e.g. the Japanese era calendar under ja-JP).
 */
using System.Globalization;

namespace FortuneKit.Application.Startup;

/// <summary>アプリ全体のカルチャ設定。</summary>
public static class AppCulture
{
    /// <summary>現在のカルチャの暦がグレゴリオ暦でなければ、グレゴリオ暦に差し替える。</summary>
    public static void EnsureGregorianCalendar()
    {
        var culture = CultureInfo.CurrentCulture;
        if (culture.DateTimeFormat.Calendar is GregorianCalendar)
        {
            return;
        }

        var gregorian = (CultureInfo)culture.Clone();
        gregorian.DateTimeFormat.Calendar = new GregorianCalendar();
        CultureInfo.CurrentCulture = gregorian;
        CultureInfo.DefaultThreadCurrentCulture = gregorian;
    }
}
