/*
 * One saved reading session of a customer: when it was saved, its theme and ruleset, the chart
 * snapshot JSON and the reading text.
 */
namespace FortuneKit.Application.Customers;

/// <summary>保存済みの鑑定履歴 1 件。</summary>
public sealed record ReadingSessionDto(
    DateTimeOffset CreatedAt,
    string Theme,
    string RuleSetId,
    string ChartSnapshotJson,
    string ReadingText);
