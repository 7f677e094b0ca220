namespace JyotishPro.Presentation.Models;

/// <summary>鑑定履歴の1行。</summary>
public sealed record ReadingSessionRow(
    string When,
    string Theme,
    string RulesetLabel,
    string Summary,
    string ChartSnapshotJson,
    string ReadingText);
