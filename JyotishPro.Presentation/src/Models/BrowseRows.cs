/*
 * Defines immutable grid rows for the nakshatra and yoga dictionaries, the school comparison table
 * and the school choices. Both dictionary rows build one lowercase search string when the record
 * is created, joining the number (formatted with invariant culture) and text fields with spaces.
 * Callers can then match a lowercased query by substring without rebuilding the string each time.
 */
using System.Globalization;

namespace JyotishPro.Presentation.Models;

/// <summary>二十七宿辞書画面のグリッド1行。</summary>
public sealed record NakshatraDictionaryRow(
    int NakshatraNo,
    string SanskritName,
    string JapaneseKana,
    string RulingPlanetName,
    int Pada,
    string PadaNavamshaSign,
    string Description)
{
    /// <summary>番号・サンスクリット名・読み・支配星を1文字列へまとめた小文字の検索用文字列。</summary>
    public string SearchHaystack { get; } = string.Join(
        ' ',
        NakshatraNo.ToString(CultureInfo.InvariantCulture),
        SanskritName,
        JapaneseKana,
        RulingPlanetName).ToLowerInvariant();
}

/// <summary>ヨーガ一覧/辞書画面のグリッド1行。部分一致検索用の文字列を持つ。</summary>
public sealed record YogaDictionaryRow(
    int No,
    string Name,
    string Category,
    string ConditionExpression,
    string Remarks)
{
    /// <summary>
    /// ConditionExpression is left out, so a search matches only number, name, category and
    /// remarks; for example, No 12 yields a string that begins with "12 ".
    /// </summary>
    public string SearchHaystack { get; } = string.Join(
        ' ',
        No.ToString(CultureInfo.InvariantCulture),
        Name,
        Category,
        Remarks).ToLowerInvariant();
}

/// <summary>流儀比較表の1行。</summary>
public sealed record RulesetAxisRow(
    string Axis,
    string StandardLahiri,
    string Raman,
    string KpAyanamsa,
    string SouthStyle,
    string Current);

/// <summary>既定流儀の選択肢1件。</summary>
public sealed record RulesetOptionItem(string RulesetId, string DisplayName, string Description);
