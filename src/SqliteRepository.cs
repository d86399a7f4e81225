/*
 * Base of the SQLite repositories: a connection per call, values as parameters $0, $1, ...
 */
using Microsoft.Data.Sqlite;

namespace FortuneKit.Application;

/// <summary>
/// Each call opens its own connection and disposes it before returning, so no connection or open
/// transaction carries over from one call to the next.
/// </summary>
public abstract class SqliteRepository(string connectionString)
{
    protected async Task<int> ExecuteAsync(string sql, CancellationToken cancellationToken, params object?[] values)
    {
        await using var connection = new SqliteConnection(connectionString);
        return await Command(connection, sql, values).ExecuteNonQueryAsync(cancellationToken);
    }

    /// <summary>
    /// Every row is passed through map before the method returns, because the reader and connection
    /// are disposed at the end of it; map must copy values out and not keep the reader.
    /// </summary>
    protected async Task<List<T>> QueryAsync<T>(string sql, Func<SqliteDataReader, T> map, CancellationToken cancellationToken, params object?[] values)
    {
        await using var connection = new SqliteConnection(connectionString);
        await using var reader = await Command(connection, sql, values).ExecuteReaderAsync(cancellationToken);
        var rows = new List<T>();

        while (await reader.ReadAsync(cancellationToken))
        {
            rows.Add(map(reader));
        }

        return rows;
    }

    // A NULL (a field the request left out) reads as "".
    protected static string Text(SqliteDataReader reader, int ordinal)
        => reader.IsDBNull(ordinal) ? "" : reader.GetString(ordinal);

    private static SqliteCommand Command(SqliteConnection connection, string sql, object?[] values)
    {
        // The connection is opened here, so callers pass a new, unopened one.
        connection.Open();
        var command = connection.CreateCommand();
        command.CommandText = sql;

        for (var i = 0; i < values.Length; i++)
        {
            // Values bind by position, so ExecuteAsync(sql, ct, "a", null) sets $0 to "a" and $1
            // to SQL NULL; a null must become DBNull.Value, since Microsoft.Data.Sqlite refuses a
            // parameter whose value is left null.
            command.Parameters.AddWithValue("$" + i, values[i] ?? DBNull.Value);
        }

        return command;
    }
}
