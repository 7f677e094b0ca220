namespace JyotishPro.Pdf;

/// <summary>
/// 鑑定結果の既定見出しの正本。
/// </summary>
public static class PdfHeadingContract
{
    /// <summary>個人鑑定の既定見出し。</summary>
    public static readonly string[] PersonalReadingHeadings =
    [
        "総論",
        "ラグナとチャート概観",
        "ナクシャトラ",
        "今のダシャー",
        "ヨーガ",
        "サデサティ・ゴーチャラ",
        "テーマ別深掘り",
        "開運のヒント",
        "鑑定にあたって"
    ];

    /// <summary>相性鑑定の既定見出し。</summary>
    public static readonly string[] CompatibilityReadingHeadings =
    [
        "総合所見",
        "クータ別詳細",
        "マンガル・ドーシャ",
        "関係を深めるヒント",
        "鑑定にあたって"
    ];

    /// <summary>要約用の見出し（総論 ⇒ 今のダシャー ⇒ 開運）。</summary>
    public static readonly string[] SummaryOnlyHeadings =
    [
        "総論",
        "今のダシャー",
        "開運のヒント"
    ];

    /// <summary>個人鑑定の先頭節名。</summary>
    public const string PersonalSummaryHeading = "総論";

    /// <summary>相性鑑定の先頭節名。</summary>
    public const string CompatibilitySummaryHeading = "総合所見";
}
