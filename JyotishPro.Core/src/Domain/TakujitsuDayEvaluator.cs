/*
 * Rates how well a day's calendar suits a purpose. Evaluate looks up the purpose's planets in
 * ThemeSignificatorCatalog, then checks whether the weekday's ruling planet and the lunar
 * mansion's ruling planet are among them. Both match gives ◎, one gives ○, and neither gives －
 * with an empty reason. Purpose strings the catalog does not list exactly, null included, fall to
 * its default set of Sun and Moon.
 */
using JyotishPro.Core.Domain;

namespace JyotishPro.Core.Domain;

/// <summary>その日のテーマ相性の評価（◎○－）。</summary>
/// <param name="VaraMatch">曜日の支配星がテーマの支配星に入っているか</param>
/// <param name="NakshatraMatch">月宿の支配星がテーマの支配星に入っているか</param>
/// <param name="Mark">◎○－</param>
/// <param name="Reason">一致の根拠（なければ空文字）</param>
public sealed record TakujitsuDayEvaluation(
    bool VaraMatch,
    bool NakshatraMatch,
    string Mark,
    string Reason);

/// <summary>その日がテーマ（目的）とどれだけ相性がいいかを判定する。</summary>
public static class TakujitsuDayEvaluator
{
    /// <summary>その日の暦がテーマに合っているかを評価する。</summary>
    public static TakujitsuDayEvaluation Evaluate(string purpose, Panchanga panchanga)
    {
        ArgumentNullException.ThrowIfNull(panchanga);
        // The result never throws on purpose, because a null or unknown string falls to the
        // switch's discard arm.
        var karakas = ThemeSignificatorCatalog.Karakas(purpose);
        var varaGraha = ThemeSignificatorCatalog.VaraRulingGraha(panchanga.Vara);
        var nakshatraGraha = panchanga.Nakshatra.RulingPlanet;
        var varaMatch = karakas.Contains(varaGraha);
        var nakshatraMatch = karakas.Contains(nakshatraGraha);
        if (!varaMatch && !nakshatraMatch)
        {
            return new TakujitsuDayEvaluation(false, false, "－", "");
        }
        // For example, a Friday (Venus) under a mansion ruled by Jupiter, with purpose "恋愛",
        // matches both and gives ◎. The same Friday under a Saturn-ruled mansion gives ○.
        var mark = (varaMatch && nakshatraMatch) ? "◎" : "○";
        var reasons = new List<string>();
        // The weekday reason always comes before the mansion reason, and the two are joined with
        // "／".
        if (varaMatch)
        {
            reasons.Add($"曜日の支配星{JyotishGlossary.JapaneseName(varaGraha)}がテーマの支配星と一致");
        }
        if (nakshatraMatch)
        {
            reasons.Add($"ナクシャトラ「{panchanga.Nakshatra.JapaneseKana}」の支配星{JyotishGlossary.JapaneseName(nakshatraGraha)}がテーマの支配星と一致");
        }
        return new TakujitsuDayEvaluation(varaMatch, nakshatraMatch, mark, string.Join("／", reasons));
    }
}

/// <summary>
/// Theme keys must match exactly. A DayOfWeek value outside the named seven maps to Sun.
/// </summary>
public static class ThemeSignificatorCatalog
{
    /// <summary>テーマ（目的）が主に絡む部屋（ハウス 1〜12）。</summary>
    public static int[] Houses(string theme) => theme switch
    {
        "恋愛・結婚" or "恋愛" or "結婚" => [5, 7],
        "仕事・転職" or "仕事" or "転職" => [10, 6],
        "対人" or "人間関係" => [7, 11, 3],
        "金運" => [2, 11],
        "健康" => [1, 6, 8],
        _ => [1, 9, 10],  // 総合運
    };

    /// <summary>テーマの吉凶を支配する惑星（カーラカ）。</summary>
    public static Graha[] Karakas(string theme) => theme switch
    {
        "恋愛・結婚" or "恋愛" or "結婚" => [Graha.Venus, Graha.Jupiter],
        "仕事・転職" or "仕事" or "転職" => [Graha.Saturn, Graha.Sun, Graha.Mercury],
        "対人" or "人間関係" => [Graha.Mercury, Graha.Moon],
        "金運" => [Graha.Jupiter, Graha.Venus],
        "健康" => [Graha.Sun, Graha.Mars, Graha.Saturn],
        _ => [Graha.Sun, Graha.Moon],  // 総合運
    };

    /// <summary>曜日の支配星。</summary>
    public static Graha VaraRulingGraha(DayOfWeek vara) =>
        vara switch
        {
            DayOfWeek.Sunday => Graha.Sun,
            DayOfWeek.Monday => Graha.Moon,
            DayOfWeek.Tuesday => Graha.Mars,
            DayOfWeek.Wednesday => Graha.Mercury,
            DayOfWeek.Thursday => Graha.Jupiter,
            DayOfWeek.Friday => Graha.Venus,
            DayOfWeek.Saturday => Graha.Saturn,
            _ => Graha.Sun,
        };
}
