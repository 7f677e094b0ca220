/*
 * Answers every edition question from one fixed Kind, so each check gives the same result for the
 * whole process. With Kind set to Premium, IsPremium and IsProLevel are true and the rest are
 * false.
 */

namespace JyotishPro.Presentation.Navigation;

/// <summary>アプリの種別（エディション）判定。</summary>
public static class AppEdition
{
    public static bool IsPro => Kind == FortuneEditionKind.Pro;

    public static bool IsStandard => Kind == FortuneEditionKind.Standard;

    public static bool IsLearning => Kind == FortuneEditionKind.Learning;

    public static bool IsTrial => Kind == FortuneEditionKind.Trial;

    public static bool IsPremium => Kind == FortuneEditionKind.Premium;

    // ＰＲＯ版とＳｔｕｄｉｏ版を同等に扱う判定（= IsPro || IsPremium）。
    public static bool IsProLevel => IsPro || IsPremium;

    // 値は既定の Premium（Studio）。
    public static FortuneEditionKind Kind { get; } = FortuneEditionKind.Premium;
}
