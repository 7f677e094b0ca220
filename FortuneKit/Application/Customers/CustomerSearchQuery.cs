/*
 * A customer search: text matched against name and kana (empty = all), page size and offset.
 */
namespace FortuneKit.Application.Customers;

/// <summary>顧客検索の条件。</summary>
public sealed record CustomerSearchQuery(string Text, int Limit, int Offset);
