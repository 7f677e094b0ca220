/*
 * Encrypted backup and restore of the SQLite database, and the JSON practitioner profile store.
 */
using System.Security.Cryptography;
using FortuneKit.Application.Customers;
using FortuneKit.Application.Operations;
using FortuneKit.Data.Customers;
using FortuneKit.Data.Practice;
using FortuneKit.Data.Sqlite;
using FortuneKit.Domain;
using FortuneKit.Security;

namespace JyotishPro.Tests;

public sealed class FortuneKitBackupTests : IDisposable
{
    private static readonly EncryptedBackupFormat Format = new("JyotishPro", ".jpbackup");
    private readonly string _dir = Directory.CreateTempSubdirectory("fkbackup-").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    private (SqliteCustomerRepository Customers, SqlitePracticeRepository Practice, string Path) Store(string name)
    {
        var path = Path.Combine(_dir, name);
        var connections = new SqliteConnectionFactory(new SqliteDataOptions(path));
        return (new SqliteCustomerRepository(connections), new SqlitePracticeRepository(connections), path);
    }

    private static async Task<CustomerDetailDto> Seed(SqliteCustomerRepository customers)
    {
        await customers.InitializeAsync();
        return await customers.CreateAsync(new CreateCustomerRequest("山田 花子", "", new DateOnly(1990, 1, 15), null, Gender.Female, "東京都 千代田区", ""));
    }

    [Fact]
    public async Task Backup_restores_the_same_data_into_a_fresh_database()
    {
        var source = Store("source.db");
        var customer = await Seed(source.Customers);
        await source.Practice.InitializeAsync();
        var appointment = await source.Practice.CreateAppointmentAsync(new("山田 花子", DateTimeOffset.Now, 5000, "総合", "予約", ""));

        var file = await new CreateBackupUseCase(new EncryptedBackupService(source.Path, Format)).ExecuteAsync(Path.Combine(_dir, "backups"));
        Assert.EndsWith(".jpbackup", file);
        Assert.Equal(-1, File.ReadAllBytes(file).AsSpan().IndexOf("山田"u8));

        var target = Store("fresh.db");
        await new RestoreBackupUseCase(new EncryptedBackupService(target.Path, Format)).ExecuteAsync(file);
        Assert.Equal(customer, await target.Customers.GetAsync(customer.CustomerId));
        Assert.Equal([appointment], await target.Practice.ListAppointmentsAsync(10));
    }

    [Theory]
    [InlineData("garbage")]
    [InlineData("tampered")]
    public async Task Restore_from_a_file_that_is_not_a_backup_fails_and_leaves_the_database(string kind)
    {
        var db = Store("live.db");
        var customer = await Seed(db.Customers);
        var service = new EncryptedBackupService(db.Path, Format);
        string file;
        if (kind == "garbage")
        {
            file = Path.Combine(_dir, "notes.jpbackup");
            File.WriteAllText(file, "SQLite format 3 ではないただのテキスト");
        }
        else
        {
            file = await service.CreateBackupAsync(_dir);
            var bytes = File.ReadAllBytes(file);
            bytes[^1] ^= 0xFF;
            File.WriteAllBytes(file, bytes);
        }

        await db.Customers.DeleteAsync(customer.CustomerId);
        var other = await db.Customers.CreateAsync(new CreateCustomerRequest("鈴木", "", new DateOnly(1980, 1, 1), null, Gender.Male, "", ""));
        var before = File.ReadAllBytes(db.Path);

        var error = await Record.ExceptionAsync(() => service.RestoreBackupAsync(file));
        Assert.IsAssignableFrom(kind == "garbage" ? typeof(InvalidDataException) : typeof(CryptographicException), error);
        Assert.Equal(before, File.ReadAllBytes(db.Path));
        Assert.NotNull(await db.Customers.GetAsync(other.CustomerId));
    }

    [Fact]
    public void Profile_store_gives_the_default_until_saved_then_the_saved_profile()
    {
        var fallback = new PractitionerProfile("既定", "", "", "#3B2E1A", "梵", "免責");
        var path = Path.Combine(_dir, "settings", "profile.json");
        var store = new JsonPractitionerProfileStore(path, fallback);
        Assert.Equal(fallback, store.Load());

        var mine = fallback with { Brand = "星読み舎", PractitionerName = "花子", ContactEmail = "a@example.jp" };
        store.Save(mine);
        Assert.Equal(mine, new JsonPractitionerProfileStore(path, fallback).Load());
    }
}
