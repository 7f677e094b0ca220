/*
 * Decides which screens the current edition may open. IsAllowed admits every screen in Premium and
 * otherwise rejects only the screens in PremiumOnlyScreens.
 */
using System.Collections.Generic;

namespace JyotishPro.Presentation.Navigation;

public sealed record NavItem(AppScreen Screen, string Label, string Glyph);

/// <summary>現在の種別で画面に入れるかどうかの判定。</summary>
public static class AppScreenPolicy
{
    /// <summary>Premium なら全画面、それ以外では Premium 限定画面を除いて入場を許す。</summary>
    public static bool IsAllowed(AppScreen screen) =>
        AppEdition.IsPremium || !PremiumOnlyScreens.Contains(screen);

    /// <summary>
    /// Screens not listed here are open to every edition, and the list includes the life map and
    /// each theme detail screen.
    /// </summary>
    public static readonly IReadOnlySet<AppScreen> PremiumOnlyScreens = new HashSet<AppScreen>
    {
        AppScreen.ReportStudio,
        AppScreen.LibraryViewer,
        AppScreen.LiveCockpit,
        AppScreen.MailReadingPack,
        AppScreen.PresentationMode,
        AppScreen.ThemeLifeMap, AppScreen.ThemeWealth, AppScreen.ThemeHealth,
        AppScreen.ThemeRelationship, AppScreen.ThemeCareer, AppScreen.ThemeMoving,
    };
}
