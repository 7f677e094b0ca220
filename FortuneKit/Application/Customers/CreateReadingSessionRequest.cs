/*
 * One reading to record in a customer's history, with the intake as shown and the chart snapshot JSON.
 */
namespace FortuneKit.Application.Customers;

/// <summary>鑑定履歴の保存内容。</summary>
public sealed record CreateReadingSessionRequest(
    string CustomerId,
    string RuleSetId,
    string Theme,
    string DisplayName,
    string BirthDateText,
    string GenderText,
    string ReadingText,
    string ChartSnapshotJson);
