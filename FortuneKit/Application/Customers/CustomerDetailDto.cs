/*
 * One stored customer as read back by id. BirthPlace is the label given at registration
 * ("都道府県 市区町村" or free text).
 */
using FortuneKit.Domain;

namespace FortuneKit.Application.Customers;

/// <summary>顧客の詳細。</summary>
public sealed record CustomerDetailDto(
    string CustomerId,
    string DisplayName,
    DateOnly BirthDate,
    TimeOnly? BirthTime,
    Gender Gender,
    string BirthPlace);
