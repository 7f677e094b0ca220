namespace JyotishPro.Presentation.Models;

/// <summary>
/// 顧客一覧の 1 行。
/// </summary>
public sealed record CustomerListItem(
    string CustomerId,
    string DisplayName,
    string Kana,
    DateOnly BirthDate,
    TimeOnly? BirthTime,
    string GenderLabel,
    string BirthPlaceLabel,
    string LastReading);
