/*
 * The fields of a customer to register (also used to overwrite one on update).
 */
using FortuneKit.Domain;

namespace FortuneKit.Application.Customers;

/// <summary>顧客登録（更新）の入力。</summary>
public sealed record CreateCustomerRequest(
    string DisplayName,
    string Kana,
    DateOnly BirthDate,
    TimeOnly? BirthTime,
    Gender Gender,
    string BirthPlace,
    string Notes);
