/*
 * Lists the screens the shell moves between. ShellViewModel.CurrentScreenTitle maps each value by
 * name to its header text, and Compatibility gets its title from a ruleset label instead of a
 * fixed string.
 */
namespace JyotishPro.Presentation.Navigation;

/// <summary>
/// ジョーティシュ鑑定アプリケーションの画面。
/// </summary>
public enum AppScreen
{
    /// <summary>初回起動・自動診断</summary>
    FirstRun,

    /// <summary>手動認証（オフライン認証）</summary>
    Activation,

    /// <summary>
    /// These members have no doc text and get their titles only from CurrentScreenTitle. A new
    /// member added without a case there is titled with ProductName.
    /// </summary>
    Dashboard,
    Customers,
    Intake,
    Chart,
    Details,
    Dasha,
    Fortune,
    Comparison,
    Compatibility,
    Group,
    Editor,
    Pdf,
    Practice,
    Tools,
    RulesetSettings,
    Master,
    Settings,

    /// <summary>AIアシスタント（使い方・用語の案内）</summary>
    Ai,

    /// <summary>解説文庫のビューア</summary>
    LibraryViewer,

    /// <summary>ライブ鑑定コックピット</summary>
    LiveCockpit,

    /// <summary>メール鑑定パック</summary>
    MailReadingPack,

    /// <summary>プレゼンモード</summary>
    PresentationMode,

    /// <summary>テーマ別ライフマップ</summary>
    ThemeLifeMap,

    /// <summary>金運（テーマ別ライフマップ）</summary>
    ThemeWealth,

    /// <summary>健康・体調（テーマ別ライフマップ）</summary>
    ThemeHealth,

    /// <summary>恋愛・結婚（テーマ別ライフマップ）</summary>
    ThemeRelationship,

    /// <summary>仕事・転職（テーマ別ライフマップ）</summary>
    ThemeCareer,

    /// <summary>住まい・移動（テーマ別ライフマップ）</summary>
    ThemeMoving
}
