/*
 * Opens an unpooled connection to the database file of SqliteDataOptions, creating its folder
 * first, with foreign keys enforced. Unpooled, so no handle stays open on the file between uses
 * (a restore can replace its contents and temporary databases can be deleted).
 */
using Microsoft.Data.Sqlite;

namespace FortuneKit.Data.Sqlite;

/// <summary><see cref="SqliteDataOptions.DatabasePath"/> への接続を開く。</summary>
public sealed class SqliteConnectionFactory(SqliteDataOptions options) : ISqliteConnectionFactory
{
    public async Task<SqliteConnection> OpenAsync()
    {
        var path = Path.GetFullPath(options.DatabasePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        var connection = new SqliteConnection(ConnectionString(path));
        await connection.OpenAsync();
        return connection;
    }

    /// <summary>プールしない、外部キーを有効にした接続文字列。</summary>
    public static string ConnectionString(string path) =>
        new SqliteConnectionStringBuilder { DataSource = path, Pooling = false, ForeignKeys = true }.ToString();
}
