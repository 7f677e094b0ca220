namespace JyotishPro.Presentation.Navigation;

/// <summary>
/// Customer-facing display name for the active master-DB license's
/// <c>tier</c>, surfaced in the macOS sidebar header and on FirstRun.
/// </summary>
public enum FortuneEditionKind
{
    /// <summary>"Fortune+ Pro": Practice tier (and any unrecognized tier).</summary>
    Pro = 0,
    /// <summary>"Fortune+": Student / Standard tier.</summary>
    Standard,
    /// <summary>"Fortune+ Learning": Learning tier.</summary>
    Learning,
    /// <summary>"Fortune+ Trial": Trial tier.</summary>
    Trial,
    /// <summary>"Fortune+ Premium": Premium tier.</summary>
    Premium
}
