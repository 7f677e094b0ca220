/*
 * Customer, reading-session, appointment and revenue jobs of FortuneKit's SQLite data layer,
 * each on its own temporary database, wired as the desktop app registers them.
 */
using FortuneKit.Application.Customers;
using FortuneKit.Application.Practice;
using FortuneKit.Data.Customers;
using FortuneKit.Data.Practice;
using FortuneKit.Data.Sqlite;
using FortuneKit.Domain;

namespace JyotishPro.Tests;

public sealed class FortuneKitDataTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("fkdata-").FullName;
    private readonly SqliteCustomerRepository _customers;
    private readonly SqlitePracticeRepository _practice;

    public FortuneKitDataTests()
    {
        var connections = new SqliteConnectionFactory(new SqliteDataOptions(Path.Combine(_dir, "data", "app.db")));
        _customers = new SqliteCustomerRepository(connections);
        _practice = new SqlitePracticeRepository(connections);
    }

    public void Dispose() => Directory.Delete(_dir, true);

    private static CreateCustomerRequest Request(string name, string kana, TimeOnly? time = null) =>
        new(name, kana, new DateOnly(1990, 1, 15), time, Gender.Female, "東京都 千代田区", "");

    [Fact]
    public async Task Customer_is_created_searched_read_updated_and_deleted()
    {
        await new InitializeCustomerStoreUseCase(_customers).ExecuteAsync();
        var create = new CreateCustomerUseCase(_customers);
        var hanako = await create.ExecuteAsync(Request("山田 花子", "ヤマダ ハナコ", new TimeOnly(8, 30)));
        var taro = await create.ExecuteAsync(Request("鈴木 太郎", "スズキ タロウ"));
        var search = new SearchCustomersUseCase(_customers);
        var get = new GetCustomerUseCase(_customers);

        Assert.Equal([taro.CustomerId, hanako.CustomerId], (await search.ExecuteAsync(new CustomerSearchQuery("", 100, 0))).Select(c => c.CustomerId));
        Assert.Equal([hanako.CustomerId], (await search.ExecuteAsync(new CustomerSearchQuery("ハナコ", 100, 0))).Select(c => c.CustomerId));
        Assert.Equal([hanako.CustomerId], (await search.ExecuteAsync(new CustomerSearchQuery("", 1, 1))).Select(c => c.CustomerId));
        Assert.Equal(new CustomerDetailDto(hanako.CustomerId, "山田 花子", new DateOnly(1990, 1, 15), new TimeOnly(8, 30), Gender.Female, "東京都 千代田区"),
            await get.ExecuteAsync(hanako.CustomerId));
        Assert.Null((await get.ExecuteAsync(taro.CustomerId))!.BirthTime);

        var updated = await new UpdateCustomerUseCase(_customers).ExecuteAsync(taro.CustomerId,
            new CreateCustomerRequest("鈴木 次郎", "スズキ ジロウ", new DateOnly(1985, 6, 15), new TimeOnly(12, 0), Gender.Male, "大阪府 大阪市", "メモ"));
        Assert.Equal(new CustomerDetailDto(taro.CustomerId, "鈴木 次郎", new DateOnly(1985, 6, 15), new TimeOnly(12, 0), Gender.Male, "大阪府 大阪市"), updated);

        var delete = new DeleteCustomerUseCase(_customers);
        Assert.True(await delete.ExecuteAsync(hanako.CustomerId));
        Assert.Null(await get.ExecuteAsync(hanako.CustomerId));
        Assert.Equal([taro.CustomerId], (await search.ExecuteAsync(new CustomerSearchQuery("", 100, 0))).Select(c => c.CustomerId));
    }

    [Fact]
    public async Task Unknown_customer_id_gives_null_or_false()
    {
        await _customers.InitializeAsync();
        Assert.Null(await new GetCustomerUseCase(_customers).ExecuteAsync("missing"));
        Assert.Null(await new UpdateCustomerUseCase(_customers).ExecuteAsync("missing", Request("x", "x")));
        Assert.False(await new DeleteCustomerUseCase(_customers).ExecuteAsync("missing"));
    }

    [Fact]
    public async Task Reading_sessions_are_listed_newest_first_and_go_with_their_customer()
    {
        await _customers.InitializeAsync();
        var customer = await _customers.CreateAsync(Request("山田 花子", "ヤマダ ハナコ"));
        var other = await _customers.CreateAsync(Request("鈴木 太郎", "スズキ タロウ"));
        var save = new CreateReadingSessionUseCase(_customers);
        var first = await save.ExecuteAsync(new CreateReadingSessionRequest(customer.CustomerId, "STANDARD_LAHIRI", "総合", "山田 花子", "1990/01/15", "女", "本文1", "{\"Year\":1990}"));
        var second = await save.ExecuteAsync(new CreateReadingSessionRequest(customer.CustomerId, "KP", "仕事・転職", "山田 花子", "1990/01/15", "女", "本文2", "{}"));
        var list = new ListReadingSessionsUseCase(_customers);

        Assert.Equal([second, first], await list.ExecuteAsync(customer.CustomerId, 50));
        Assert.Equal([second], await list.ExecuteAsync(customer.CustomerId, 1));
        Assert.Empty(await list.ExecuteAsync(other.CustomerId, 50));
        var summaries = await _customers.SearchAsync(new CustomerSearchQuery("", 10, 0));
        Assert.Equal(["仕事・転職", null], summaries.OrderBy(s => s.CustomerId == other.CustomerId).Select(s => s.LastReadingTheme));

        await _customers.DeleteAsync(customer.CustomerId);
        Assert.Empty(await list.ExecuteAsync(customer.CustomerId, 50));
    }

    [Fact]
    public async Task Appointments_are_created_and_listed_latest_first()
    {
        await new InitializePracticeStoreUseCase(_practice).ExecuteAsync();
        var create = new CreateAppointmentUseCase(_practice);
        var at = new DateTimeOffset(2025, 3, 1, 10, 0, 0, TimeSpan.FromHours(9));
        var early = await create.ExecuteAsync(new CreateAppointmentRequest("山田 花子", at, 5000, "総合", "予約", "初回"));
        var late = await create.ExecuteAsync(new CreateAppointmentRequest("鈴木 太郎", at.AddDays(2), 8000, "相性", "予約", ""));
        var middle = await create.ExecuteAsync(new CreateAppointmentRequest("佐藤", at.AddDays(1), 0, "", "予約", ""));

        Assert.Equal([late, middle], await new ListAppointmentsUseCase(_practice).ExecuteAsync(2));
        Assert.Equal([late, middle, early], await _practice.ListAppointmentsAsync(10));
        Assert.Equal(at, early.ScheduledAt);
    }

    [Fact]
    public async Task Revenue_is_summed_for_this_month_all_time_upcoming_and_the_last_months()
    {
        await _practice.InitializeAsync();
        var monthStart = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
        async Task Book(DateTime at, int fee) =>
            await _practice.CreateAppointmentAsync(new CreateAppointmentRequest("客", new DateTimeOffset(at), fee, "", "予約", ""));
        await Book(monthStart, 5000);                   // this month, first instant
        await Book(monthStart.AddMonths(1).AddTicks(-1), 3000); // this month, last instant (upcoming)
        await Book(monthStart.AddMonths(-1), 2000);     // last month
        await Book(monthStart.AddMonths(-3), 1000);     // outside a 3-month window
        await Book(monthStart.AddMonths(14), 7000);     // far future

        Assert.Equal(new RevenueSummaryDto(2, 8000, 5, 18000, 2), await new GetRevenueSummaryUseCase(_practice).ExecuteAsync());
        var prev = monthStart.AddMonths(-1);
        var prev2 = monthStart.AddMonths(-2);
        Assert.Equal(
            [new MonthlyRevenueDto(prev2.Year, prev2.Month, 0, 0), new MonthlyRevenueDto(prev.Year, prev.Month, 1, 2000), new MonthlyRevenueDto(monthStart.Year, monthStart.Month, 2, 8000)],
            await new GetMonthlyRevenueUseCase(_practice).ExecuteAsync(3));
    }
}
