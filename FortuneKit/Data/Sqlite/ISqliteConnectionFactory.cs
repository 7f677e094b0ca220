/*
 * Opens connections to the application's SQLite database.
 */
using Microsoft.Data.Sqlite;

namespace FortuneKit.Data.Sqlite;

/// <summary>SQLite 接続の生成。</summary>
public interface ISqliteConnectionFactory
{
    Task<SqliteConnection> OpenAsync();
}
