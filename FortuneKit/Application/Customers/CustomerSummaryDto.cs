/*
 * One row of a customer search: identity, kana, birth date and time, gender and the theme of the
 * customer's latest reading session (null when none was saved).
 */
using FortuneKit.Domain;

namespace FortuneKit.Application.Customers;

/// <summary>顧客検索結果の 1 件。</summary>
public sealed record CustomerSummaryDto(
    string CustomerId,
    string DisplayName,
    string Kana,
    DateOnly BirthDate,
    TimeOnly? BirthTime,
    Gender Gender,
    string? LastReadingTheme);
