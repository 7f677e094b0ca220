namespace JyotishPro.Presentation.Models;

/// <summary>
/// One row in the read-only Glossary inspector.
/// </summary>
public sealed record GlossaryEntry(string Label, string Value);
