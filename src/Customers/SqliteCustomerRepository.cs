/*
 * Customers and reading sessions in the SQLite database; a session is kept as JSON by its keys.
 */
using System.Text.Json;
using FortuneKit.Domain;
using Microsoft.Data.Sqlite;

namespace FortuneKit.Application.Customers;

/// <summary>
/// Both tables declare no column types, so SQLite keeps each value as bound; in each call the
/// arguments after the cancellation token line up with $0, $1, … in the SQL.
/// </summary>
public sealed class SqliteCustomerRepository(string connectionString) : SqliteRepository(connectionString), ICustomerRepository
{
    // Rows are written and read in the order of these columns.
    public Task InitializeAsync(CancellationToken cancellationToken = default)
        => ExecuteAsync(
            """
            CREATE TABLE IF NOT EXISTS customers (id PRIMARY KEY, display_name, kana, birth_date, birth_time, gender, birth_place, memo, created_at, updated_at);
            CREATE TABLE IF NOT EXISTS reading_sessions (id PRIMARY KEY, customer_id, theme, created_at, session);
            """,
            cancellationToken);

    /// <summary>
    /// COUNT(*) yields exactly one row, so element 0 of the list is always present.
    /// </summary>
    public async Task<int> CountAsync(CancellationToken cancellationToken = default)
        => (await QueryAsync("SELECT COUNT(*) FROM customers", reader => reader.GetInt32(0), cancellationToken))[0];

    public async Task<CustomerDetailDto> CreateAsync(CreateCustomerRequest request, CancellationToken cancellationToken = default)
    {
        var id = Guid.NewGuid().ToString();
        // Values follow the CREATE TABLE column order; $8 fills both created_at and updated_at
        // with one instant, and Gender is stored by its enum name for Detail to parse back.
        await ExecuteAsync(
            "INSERT INTO customers VALUES ($0, $1, $2, $3, $4, $5, $6, $7, $8, $8)",
            cancellationToken, id, request.DisplayName, request.Kana, request.BirthDate, request.BirthTime,
            request.Gender.ToString(), request.BirthPlace, request.Memo, DateTimeOffset.UtcNow);
        return await GetByIdAsync(id, cancellationToken);
    }

    public async Task<CustomerDetailDto> UpdateAsync(UpdateCustomerRequest request, CancellationToken cancellationToken = default)
    {
        // created_at stays as written; only updated_at moves, which puts the customer first in
        // SearchAsync's ordering.
        await ExecuteAsync(
            """
            UPDATE customers SET display_name = $1, kana = $2, birth_date = $3, birth_time = $4, gender = $5,
                birth_place = $6, memo = $7, updated_at = $8
            WHERE id = $0
            """,
            cancellationToken, request.CustomerId, request.DisplayName, request.Kana, request.BirthDate, request.BirthTime,
            request.Gender.ToString(), request.BirthPlace, request.Memo, DateTimeOffset.UtcNow);
        // An unknown CustomerId updates no row, and this read-back then throws
        // KeyNotFoundException.
        return await GetByIdAsync(request.CustomerId, cancellationToken);
    }

    public Task DeleteAsync(string customerId, CancellationToken cancellationToken = default)
        => ExecuteAsync("DELETE FROM customers WHERE id = $0", cancellationToken, customerId);

    public async Task<CustomerDetailDto> GetByIdAsync(string customerId, CancellationToken cancellationToken = default)
        => (await QueryAsync("SELECT * FROM customers WHERE id = $0", Detail, cancellationToken, customerId))
            .FirstOrDefault() ?? throw new KeyNotFoundException($"顧客が見つかりません: {customerId}");

    /// <summary>
    /// SELECT * yields the ten customer columns Detail reads, and the subquery adds column 10: the
    /// theme of the customer's newest session, ties on created_at broken by the later rowid, or ''
    /// if there is none. A null or empty keyword makes $0 = '' true and lists everyone; keyword
    /// "sun" becomes %sun% matched against four text columns.
    /// </summary>
    public async Task<IReadOnlyList<CustomerListItemDto>> SearchAsync(CustomerSearchQuery query, CancellationToken cancellationToken = default)
        => await QueryAsync(
            """
            SELECT *, COALESCE((SELECT s.theme FROM reading_sessions s WHERE s.customer_id = c.id
                ORDER BY s.created_at DESC, s.rowid DESC LIMIT 1), '')
            FROM customers c
            WHERE $0 = '' OR display_name LIKE $1 OR kana LIKE $1 OR birth_place LIKE $1 OR memo LIKE $1
            ORDER BY updated_at DESC, rowid DESC LIMIT $2 OFFSET $3
            """,
            reader =>
            {
                var customer = Detail(reader);
                return new CustomerListItemDto(customer.CustomerId, customer.DisplayName, customer.Kana, customer.BirthDate,
                    customer.BirthTime, customer.Gender, Text(reader, 10), customer.UpdatedAt, customer.BirthPlace);
            },
            cancellationToken, query.Keyword ?? "", $"%{query.Keyword}%", query.Limit, query.Offset);

    public async Task<ReadingSessionDto> CreateReadingSessionAsync(CreateReadingSessionRequest request, CancellationToken cancellationToken = default)
    {
        // The DTO is built first so the object stored as JSON is the one returned.
        var session = new ReadingSessionDto(
            Guid.NewGuid().ToString(), request.CustomerId, request.RuleSetId, request.Theme, DateTimeOffset.UtcNow,
            request.CustomerName, request.BirthDate, request.Gender, request.ReadingText, request.ChartSnapshotJson);
        // Only id, customer, theme and creation time get columns for filtering and ordering; the
        // rule set id, reading text and chart snapshot live only in the JSON.
        await ExecuteAsync(
            "INSERT INTO reading_sessions VALUES ($0, $1, $2, $3, $4)",
            cancellationToken, session.ReadingSessionId, session.CustomerId, session.Theme, session.CreatedAt, JsonSerializer.Serialize(session));
        return session;
    }

    public Task<IReadOnlyList<ReadingSessionDto>> ListReadingSessionsAsync(string customerId = "", int limit = 100, CancellationToken cancellationToken = default)
        => ListReadingSessionsPageAsync(customerId, limit, 0, cancellationToken);

    // Newest first; an empty customer id lists the sessions of every customer.
    public async Task<IReadOnlyList<ReadingSessionDto>> ListReadingSessionsPageAsync(string customerId, int limit, int offset, CancellationToken cancellationToken = default)
        => await QueryAsync(
            """
            SELECT session FROM reading_sessions WHERE $0 = '' OR customer_id = $0
            ORDER BY created_at DESC, rowid DESC LIMIT $1 OFFSET $2
            """,
            reader => JsonSerializer.Deserialize<ReadingSessionDto>(reader.GetString(0))!,
            cancellationToken, customerId ?? "", limit, offset);

    /// <summary>
    /// Reads by position in CREATE TABLE order: a NULL birth_time maps to null, gender is parsed
    /// from its stored name, and both timestamps come back as DateTimeOffset; a change in column
    /// order must be mirrored here and in the INSERT.
    /// </summary>
    private static CustomerDetailDto Detail(SqliteDataReader reader) => new(
        reader.GetString(0), Text(reader, 1), Text(reader, 2), reader.GetFieldValue<DateOnly>(3),
        reader.IsDBNull(4) ? null : reader.GetFieldValue<TimeOnly>(4), Enum.Parse<Gender>(reader.GetString(5)), Text(reader, 6),
        Text(reader, 7), reader.GetDateTimeOffset(8), reader.GetDateTimeOffset(9));
}
