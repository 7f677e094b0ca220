/*
 * Computes the day's almanac from one UTC instant. The instant becomes a Julian day, and the
 * ephemeris supplies tropical Sun and Moon longitudes. Both are shifted to the sidereal zodiac,
 * and then the Moon–Sun elongation and the Sun+Moon sum are divided into fixed spans. Fixed name
 * arrays turn the resulting indices into names, and the lunar mansion comes from the supplied
 * master rows.
 */
using System;
using System.Collections.Generic;
using JyotishPro.Core.Astronomy;
using JyotishPro.Core.Charting;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Domain.Master;
using JyotishPro.Core.Services;

namespace JyotishPro.Core.Calendar;

/// <summary>パンチャーンガ（五大要素）計算。</summary>
public static class PanchangaCalculator
{
    /// <summary>
    /// Fourteen names shared by both fortnights; days 15 and 30 are named separately in TithiName.
    /// </summary>
    private static readonly string[] TithiNamesWithinPaksha =
    {
        "プラティパダー", "ドゥヴィティーヤー", "トリティーヤー", "チャトゥルティー", "パンチャミー",
        "シャシュティー", "サプタミー", "アシュタミー", "ナヴァミー", "ダシャミー",
        "エーカーダシー", "ドヴァーダシー", "トラヨーダシー", "チャトゥルダシー",
    };

    private static readonly string[] PanchangaYogaNames =
    {
        "ヴィシュカンバ", "プリーティ", "アーユシュマーン", "ソーバーギャ", "ショーバナ",
        "アティガンダ", "スカルマン", "ドゥリティ", "シューラ", "ガンダ",
        "ヴリッディ", "ドゥルヴァ", "ヴィヤーガタ", "ハルシャナ", "ヴァジュラ",
        "シッディ", "ヴィヤティーパータ", "ヴァリーヤーン", "パリガ", "シヴァ",
        "シッダ", "サーディヤ", "シュバ", "シュクラ", "ブラフマ", "インドラ", "ヴァイドゥリティ",
    };

    /// <summary>
    /// Seven repeating half-day names; their positions give indices 1 to 7, while the four fixed
    /// half-days use 8 to 11.
    /// </summary>
    private static readonly string[] MovableKaranaNames =
    {
        "バヴァ", "バーラヴァ", "カウラヴァ", "タイティラ", "ガラ", "ヴァニジャ", "ヴィシュティ(ビドラ)",
    };

    /// <summary>指定日のパンチャーンガを計算する。</summary>
    public static Panchanga Compute(
        DateTimeOffset dateUtc,
        AyanamsaType ayanamsa,
        IEphemerisSource ephemeris,
        IReadOnlyList<NakshatraMasterRow> nakshatraPadas)
    {
        var jd = JulianDay.FromUtc(dateUtc);
        var sunPoint = ephemeris.CalculateTropicalLongitude(jd, Graha.Sun);
        var moonPoint = ephemeris.CalculateTropicalLongitude(jd, Graha.Moon);
        var sunSid = Ayanamsa.ToSidereal(sunPoint.Longitude, ayanamsa, jd);
        var moonSid = Ayanamsa.ToSidereal(moonPoint.Longitude, ayanamsa, jd);
        // Elongation of the Moon ahead of the Sun, from 0 to under 360°; the tithi and karana both
        // divide this one value.
        var diff = AngleMath.Normalize360(moonSid - sunSid);

        // Each lunar day spans 12°: with the Moon at 100° and the Sun at 40°, diff 60 gives
        // (int)5+1 = 6.
        var tithiIndex = Math.Clamp((int)(diff / 12.0) + 1, 1, 30);
        var nakshatra = NakshatraLookup.Resolve(moonSid, nakshatraPadas);
        // Each yoga spans 360/27 ≈ 13.33° of the summed longitudes, so a sum of 140° gives
        // (int)10.5+1 = 11.
        var yogaIndex = Math.Clamp((int)(AngleMath.Normalize360(sunSid + moonSid) / (360.0 / 27.0)) + 1, 1, 27);
        // Half-days span 6°, so there are 60 per cycle; diff 60 gives raw 11.
        var karanaRaw = Math.Clamp((int)(diff / 6.0) + 1, 1, 60);
        var (karanaIndex, karanaName) = ResolveKarana(karanaRaw);

        return new Panchanga(
            DateUtc: dateUtc,
            TithiIndex: tithiIndex,
            TithiName: TithiName(tithiIndex),
            Nakshatra: nakshatra,
            PanchangaYogaIndex: yogaIndex,
            PanchangaYogaName: PanchangaYogaNames[yogaIndex - 1],
            KaranaIndex: karanaIndex,
            KaranaName: karanaName,
            Vara: dateUtc.UtcDateTime.DayOfWeek);
    }

    private static string TithiName(int index)
    {
        if (index == 15) return "プールニマー(満月)";
        if (index == 30) return "アマーヴァスヤー(新月)";
        // Days 16 to 29 map back onto 1 to 14 of the shared list.
        var within = index <= 15 ? index : index - 15;
        return TithiNamesWithinPaksha[within - 1];
    }

    private static (int index, string name) ResolveKarana(int raw)
    {
        // スティラ(定着) 4種: 1=キンストゥグナ(白月1日前半) 58=シャクニ 59=チャトゥシュパダ 60=ナーガ
        return raw switch
        {
            1 => (11, "キンストゥグナ"),
            58 => (8, "シャクニ"),
            59 => (9, "チャトゥシュパダ"),
            60 => (10, "ナーガ"),
            _ => MovableKarana(raw),
        };
    }

    private static (int index, string name) MovableKarana(int raw)
    {
        // 2..57 → バヴァ以下7種のサイクル
        var offset = (raw - 2) % 7;
        // Raw values 2 to 57 pass through the seven names eight times; raw 11 gives offset
        // (11-2)%7 = 2, which is index 3.
        return (offset + 1, MovableKaranaNames[offset]);
    }
}
