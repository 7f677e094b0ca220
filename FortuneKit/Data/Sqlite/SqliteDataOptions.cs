/*
 * Where the application's SQLite database file lives.
 */
namespace FortuneKit.Data.Sqlite;

/// <summary>SQLite データベースの設定。</summary>
public sealed record SqliteDataOptions(string DatabasePath);
