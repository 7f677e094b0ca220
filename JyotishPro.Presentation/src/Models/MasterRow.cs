namespace JyotishPro.Presentation.Models;

/// <summary>
/// Flat row shown by the read-only Master view. The view itself is
/// platform-neutral; it only renders what the ViewModel hands it.
/// </summary>
public sealed record MasterRow(
    string Group,
    string Label,
    string Value,
    string? Note = null);
