/*
 * Runs the change timeline for one customer from today up to one to three months ahead and keeps
 * only the dasha and Sade Sati changes. It adds the next birthday when that falls within the same
 * span. A missing birth record or a failed chart calculation returns an empty list, with no
 * birthday either. Results are ordered by date.
 */
using JyotishPro.Core.Domain;
using JyotishPro.Core.Services;

namespace JyotishPro.Application.Operations;

/// <summary>「要フォロー客」の一覧に表示する1件の事象（例：来月にサデサティ始まり、ラーフ期の切り替わり、誕生日）。</summary>
public sealed record JyotishFollowUpEvent(
    string CustomerId,
    string CustomerName,
    DateOnly Date,
    string Kind,
    string Title,
    string Detail);

public static class JyotishFollowUpKinds
{
    public const string MahaDasha = "マハーダシャー";
    public const string AntarDasha = "アンタルダシャー";
    public const string SadeSati = "サデサティ";
    public const string Birthday = "誕生日";

    public static readonly IReadOnlyList<string> All =
        [MahaDasha, AntarDasha, SadeSati, Birthday];
}

/// <summary>
/// 客1人分の <see cref="JyotishChangeTimelineBuilder"/> の結果を、フォロー観点
/// （<see cref="JyotishFollowUpKinds"/>）に絞り込み、今日〜months か月先（1〜3）の範囲で返す。
/// </summary>
public static class JyotishFollowUpDetector
{
    public static IReadOnlyList<JyotishFollowUpEvent> Detect(
        IJyotishEngine engine,
        ChartSettings settings,
        string customerId,
        string customerName,
        BirthData? birth,
        DateOnly birthDateForAnniversary,
        DateOnly today,
        int months)
    {
        var events = new List<JyotishFollowUpEvent>();
        if (birth is null)
        {
            return events;
        }

        // Months outside 1–3 are clamped: 6 becomes 3 and 0 becomes 1.
        var horizonMonths = Math.Clamp(months, 1, 3);
        // The window runs from UTC midnight today to UTC midnight on the same day horizonMonths
        // later. DateOnly.AddMonths clamps the day, so Jan 31 plus one month gives the last day of
        // February.
        var fromUtc = new DateTimeOffset(today.Year, today.Month, today.Day, 0, 0, 0, TimeSpan.Zero);
        var toUtc = new DateTimeOffset(today.AddMonths(horizonMonths).Year, today.AddMonths(horizonMonths).Month, today.AddMonths(horizonMonths).Day, 0, 0, 0, TimeSpan.Zero);

        JyotishReading reading;
        // Any exception from the calculation is caught, and the method returns no events for this
        // customer.
        try
        {
            reading = engine.Calculate(birth, settings);
        }
        catch
        {
            return events;
        }

        foreach (var change in JyotishChangeTimelineBuilder.Build(engine, reading, fromUtc, toUtc))
        {
            // Pratyantardasha and gochara categories map to null and are dropped.
            var kind = ResolveKind(change.Category);
            if (kind is null)
            {
                continue;
            }

            // The date is taken in the machine's local time zone, so an event near UTC midnight
            // can land on a neighbouring day.
            events.Add(new JyotishFollowUpEvent(
                customerId,
                customerName,
                DateOnly.FromDateTime(change.Date.LocalDateTime),
                kind,
                change.Title,
                change.Detail));
        }

        // 誕生日アニバーサリー（生年月日ベース）
        var nextBirthday = NextBirthday(birthDateForAnniversary, today);
        // The limit, today plus horizonMonths, is inclusive and matches the timeline's end date.
        if (nextBirthday <= today.AddMonths(horizonMonths))
        {
            // Age is the difference in years: someone born in 1990 whose next birthday falls in
            // 2026 gets 36.
            var age = nextBirthday.Year - birthDateForAnniversary.Year;
            events.Add(new JyotishFollowUpEvent(
                customerId,
                customerName,
                nextBirthday,
                JyotishFollowUpKinds.Birthday,
                $"{age}歳の誕生日",
                $"{nextBirthday:M月d日}"));
        }

        return events.OrderBy(e => e.Date).ToList();
    }

    /// <summary>未来タイムラインのカテゴリ名をフォロー観点の種別へ写像する。ゴーチャラ・プラティアンタルダシャーは null。</summary>
    private static string? ResolveKind(string category) => category switch
    {
        "マハーダシャー" => JyotishFollowUpKinds.MahaDasha,
        "アンタルダシャー" => JyotishFollowUpKinds.AntarDasha,
        "サデサティ" => JyotishFollowUpKinds.SadeSati,
        _ => null,
    };

    /// <summary>今日より後の直近の誕生日。年をまたいで1年以内に来る最初の誕生日を返す。</summary>
    private static DateOnly NextBirthday(DateOnly birthDate, DateOnly today)
    {
        // The day is clamped to the month's length. For a Feb 29 birth with today 2025-03-01,
        // 2025-02-28 is not after today, so 2026-02-28 is returned. A birthday that falls on today
        // also moves to next year.
        var candidateDay = Math.Min(birthDate.Day, DateTime.DaysInMonth(today.Year, birthDate.Month));
        var candidate = new DateOnly(today.Year, birthDate.Month, candidateDay);
        if (candidate <= today)
        {
            candidateDay = Math.Min(birthDate.Day, DateTime.DaysInMonth(today.Year + 1, birthDate.Month));
            candidate = new DateOnly(today.Year + 1, birthDate.Month, candidateDay);
        }

        return candidate;
    }
}
