namespace JyotishPro.Presentation.ViewModels;

/// <summary>
/// Picker for the opt-in date-range focus inside
/// <see cref="ThemeLifeMapViewModel"/>.
///
/// <para>
/// The picker frames the range as an indicative bucket
/// around the customer's birth year (plus minus ten years for the
/// ten-and-twenty-year modes; wide open for the lifetime mode)
/// rather than a precise per-day driver.
/// </para>
/// </summary>
public enum ThemeLifeMapRangeMode
{
    /// <summary>Plus minus 10 years around the customer's age in
    /// <see cref="ThemeLifeMapViewModel.CurrentYear"/>.</summary>
    TenYears = 0,

    /// <summary>Plus minus 20 years around the current age.</summary>
    TwentyYears,

    /// <summary>The whole lifetime review: every Mahā Daśā row
    /// remains in scope; no range bucket.</summary>
    Lifetime,
}
