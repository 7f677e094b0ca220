/*
 * Builds a command on an open connection with named parameters (null becomes DBNull).
 */
using Microsoft.Data.Sqlite;

namespace FortuneKit.Data.Sqlite;

internal static class SqliteCommands
{
    public static SqliteCommand Create(SqliteConnection connection, string sql, params (string Name, object? Value)[] parameters)
    {
        var command = connection.CreateCommand();
        command.CommandText = sql;
        foreach (var (name, value) in parameters)
        {
            command.Parameters.AddWithValue(name, value ?? DBNull.Value);
        }

        return command;
    }
}
