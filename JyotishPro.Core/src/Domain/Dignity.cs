/*
 * Immutable dignity result for one graha, including retrograde and combust flags.
 */
namespace JyotishPro.Core.Domain;

public sealed record Dignity(
    Graha Graha,
    DignityStatus Status,
    double? ExaltationOrDebilitationDegree,
    bool IsRetrograde,
    bool IsCombust,
    string Notes);
