/*
 * Turns Japanese planet and sign names from master table text into Graha and Rashi values, and
 * holds the result of a structural check of those tables. The single-name parsers cut off any
 * bracketed note with KeyBeforeParen, then look up the rest in a fixed shared table and throw
 * FormatException if the name is unknown. The list parsers map empty or placeholder text to an
 * empty array, then split the text and parse each piece, so one bad entry fails the whole list.
 */
namespace JyotishPro.Core.Domain;

/// <summary>正本全件の構造検証レポート。</summary>
public sealed record MasterIntegrityReport(
    bool IsValid,
    int NakshatraPadaCount,
    int DignityRowCount,
    int FriendshipRowCount,
    int YogaConditionCount,
    IReadOnlyList<string> Issues);

/// <summary>master 表記（「獅子座(レオ)」「太陽,土星」等）から正本の列挙値へ変換する堅牢パーサ。</summary>
public static class MasterTextParsing
{
    /// <summary>
    /// Keys are matched exactly with the default string comparer, so a name must appear with no
    /// extra characters once its note is removed.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, Graha> GrahaByJapanese =
        new Dictionary<string, Graha>
        {
            ["太陽"] = Graha.Sun, ["月"] = Graha.Moon, ["火星"] = Graha.Mars,
            ["水星"] = Graha.Mercury, ["木星"] = Graha.Jupiter, ["金星"] = Graha.Venus,
            ["土星"] = Graha.Saturn, ["ラーフ"] = Graha.Rahu, ["ケートゥ"] = Graha.Ketu,
        };

    private static readonly IReadOnlyDictionary<string, Rashi> RashiByJapanese =
        new Dictionary<string, Rashi>
        {
            ["牡羊座"] = Rashi.Mesha, ["牡牛座"] = Rashi.Vrishabha, ["双子座"] = Rashi.Mithuna,
            ["蟹座"] = Rashi.Karka, ["獅子座"] = Rashi.Simha, ["乙女座"] = Rashi.Kanya,
            ["天秤座"] = Rashi.Tula, ["蠍座"] = Rashi.Vrishchika, ["射手座"] = Rashi.Dhanu,
            ["山羊座"] = Rashi.Makara, ["水瓶座"] = Rashi.Kumbha, ["魚座"] = Rashi.Meena,
        };

    /// <summary>「太陽」「太陽(スーリヤ)」「太陽(Surya)」いずれも「太陽」として解く。</summary>
    public static Graha ParseGraha(string text)
    {
        // For example, "太陽(Surya)" gives the key "太陽" and so Graha.Sun.
        var key = KeyBeforeParen(text);
        return GrahaByJapanese.TryGetValue(key, out var graha)
            ? graha
            : throw new FormatException($"未知の惑星表記（master CSV）: '{text}'");
    }

    /// <summary>「(なし)」「なし」「-」は空リスト。区切りは ; ・ , 。</summary>
    public static IReadOnlyList<Graha> ParseGrahaList(string text)
    {
        var trimmed = text.Trim();
        // Checked before splitting because "(なし)" would otherwise reach KeyBeforeParen, give an
        // empty key and throw.
        if (trimmed.Length == 0 || trimmed == "(なし)" || trimmed == "なし" || trimmed == "-")
        {
            return Array.Empty<Graha>();
        }

        return trimmed.Split(new[] { ';', '・', ',' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(ParseGraha)
            .ToList();
    }

    /// <summary>「獅子座(レオ)」→ 獅子座。「魚座(ミーナ)」も同様。</summary>
    public static Rashi ParseRashi(string text)
    {
        var key = KeyBeforeParen(text);
        return RashiByJapanese.TryGetValue(key, out var rashi)
            ? rashi
            : throw new FormatException($"未知のラーシ表記（master CSV）: '{text}'");
    }

    public static IReadOnlyList<Rashi> ParseRashiList(string text)
    {
        var trimmed = text.Trim();
        // Only empty text and "-" count as none here, so "なし" would throw.
        if (trimmed.Length == 0 || trimmed == "-")
        {
            return Array.Empty<Rashi>();
        }

        // "+" also separates here, so "牡羊座+獅子座" yields Mesha then Simha, and empty pieces are
        // dropped.
        return trimmed.Split(new[] { '+', ';', '・', ',' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(ParseRashi)
            .ToList();
    }

    private static string KeyBeforeParen(string text)
    {
        var trimmed = text.Trim();
        // Either the ASCII or the full-width bracket starts the note, so "魚座（ミーナ）" gives "魚座".
        var parenIndex = trimmed.IndexOfAny(new[] { '(', '（' });
        // The second trim removes spaces before the bracket, as in "獅子座 (レオ)".
        return parenIndex < 0 ? trimmed : trimmed[..parenIndex].Trim();
    }
}
