/*
 * One customer's letter in the follow-up center PDF: the current dasha line, the upcoming events
 * and the filled greeting and closing.
 */
namespace JyotishPro.Application.Operations;

/// <summary>フォローセンターの便り1通分の入力。</summary>
public sealed record FollowUpLetterInput(
    string CustomerId,
    string CustomerName,
    string CurrentDashaLine,
    IReadOnlyList<JyotishFollowUpEvent> Events,
    string Greeting,
    string Closing);
