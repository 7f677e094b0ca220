/*
 * Maps a sidereal longitude to a nakshatra and pada by scanning the master rows for the one whose
 * start-to-end range holds it, with an arithmetic fallback when none does.
 */
using JyotishPro.Core.Astronomy;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Domain.Master;

namespace JyotishPro.Core.Charting;

public static class NakshatraLookup
{
    /// <summary>
    /// Each nakshatra spans 13.333... degrees and each pada 3.333....
    /// </summary>
    public const double NakshatraSpanDeg = 360.0 / 27.0;
    public const double PadaSpanDeg = NakshatraSpanDeg / 4.0;

    /// <summary>恒星黄経からナクシャトラとパーダ（1-4）を解決する。</summary>
    public static Nakshatra Resolve(double siderealLongitude, IReadOnlyList<NakshatraMasterRow> padas)
    {
        double lon = AngleMath.Normalize360(siderealLongitude);
        foreach (var pada in padas)
        {
            bool isLast = pada is not null && pada.NakshatraNo == 27 && pada.Pada == 4;
            // Ranges are half-open, so a boundary value belongs to the next pada; only nakshatra
            // 27 pada 4 also accepts its own end value.
            if (lon >= pada!.PadaStartDeg && (lon < pada.PadaEndDeg || (isLast && lon <= pada.PadaEndDeg)))
                return new Nakshatra(pada.NakshatraNo, pada.SanskritName, pada.JapaneseKana,
                    MasterTextParsing.ParseGraha(pada.RulingPlanet), pada.Pada);
        }
        // 浮動小数点の境界ずれで1行も一致しない場合のフォールバック。
        int nakshatraNo = (int)(lon / NakshatraSpanDeg) + 1;
        // Fallback example: 100 degrees gives (int)(100 / 13.333) + 1 = 8, clamped to 1..27 and
        // always reported as pada 1. First throws if that row is missing.
        var row = padas.First(r => r.NakshatraNo == Math.Clamp(nakshatraNo, 1, 27) && r.Pada == 1);
        return new Nakshatra(row.NakshatraNo, row.SanskritName, row.JapaneseKana,
            MasterTextParsing.ParseGraha(row.RulingPlanet), 1);
    }
}
