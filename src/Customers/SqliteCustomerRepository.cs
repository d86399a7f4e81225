/*
 * Keeps customers and their reading sessions in two tables of the SQLite database. Ids are new
 * GUID strings and the times are set here; an unknown id on fetch or update throws. Search is
 * newest update first, and each row carries the theme of the customer's newest session.
 */
using FortuneKit.Domain;
using Microsoft.Data.Sqlite;

namespace FortuneKit.Application.Customers;

public sealed class SqliteCustomerRepository(string connectionString) : SqliteRepository(connectionString), ICustomerRepository
{
    private const string CustomerColumns = "id, display_name, kana, birth_date, birth_time, gender, birth_place, memo, created_at, updated_at";

    private const string SessionColumns = "id, customer_id, rule_set_id, theme, created_at, customer_name, birth_date, gender, reading_text, chart_snapshot_json";

    public Task InitializeAsync(CancellationToken cancellationToken = default)
        => ExecuteAsync(
            $"""
            CREATE TABLE IF NOT EXISTS customers ({CustomerColumns}, PRIMARY KEY (id));
            CREATE TABLE IF NOT EXISTS reading_sessions ({SessionColumns}, PRIMARY KEY (id));
            """,
            cancellationToken);

    public async Task<int> CountAsync(CancellationToken cancellationToken = default)
        => (await QueryAsync("SELECT COUNT(*) FROM customers", reader => reader.GetInt32(0), cancellationToken))[0];

    public async Task<CustomerDetailDto> CreateAsync(CreateCustomerRequest request, CancellationToken cancellationToken = default)
    {
        var id = Guid.NewGuid().ToString();
        await ExecuteAsync(
            $"INSERT INTO customers ({CustomerColumns}) VALUES ($0, $1, $2, $3, $4, $5, $6, $7, $8, $8)",
            cancellationToken, id, request.DisplayName, request.Kana, request.BirthDate, request.BirthTime,
            request.Gender.ToString(), request.BirthPlace, request.Memo, DateTimeOffset.UtcNow);
        return await GetByIdAsync(id, cancellationToken);
    }

    public async Task<CustomerDetailDto> UpdateAsync(UpdateCustomerRequest request, CancellationToken cancellationToken = default)
    {
        await ExecuteAsync(
            """
            UPDATE customers SET display_name = $1, kana = $2, birth_date = $3, birth_time = $4, gender = $5,
                birth_place = $6, memo = $7, updated_at = $8
            WHERE id = $0
            """,
            cancellationToken, request.CustomerId, request.DisplayName, request.Kana, request.BirthDate, request.BirthTime,
            request.Gender.ToString(), request.BirthPlace, request.Memo, DateTimeOffset.UtcNow);
        return await GetByIdAsync(request.CustomerId, cancellationToken);
    }

    public Task DeleteAsync(string customerId, CancellationToken cancellationToken = default)
        => ExecuteAsync("DELETE FROM customers WHERE id = $0", cancellationToken, customerId);

    public async Task<CustomerDetailDto> GetByIdAsync(string customerId, CancellationToken cancellationToken = default)
        => (await QueryAsync(
                $"SELECT {CustomerColumns} FROM customers WHERE id = $0",
                reader => new CustomerDetailDto(
                    reader.GetString(0), Text(reader, 1), Text(reader, 2), reader.GetFieldValue<DateOnly>(3), BirthTime(reader),
                    Enum.Parse<Gender>(reader.GetString(5)), Text(reader, 6), Text(reader, 7), reader.GetDateTimeOffset(8),
                    reader.GetDateTimeOffset(9)),
                cancellationToken, customerId))
            .FirstOrDefault() ?? throw new KeyNotFoundException($"顧客が見つかりません: {customerId}");

    public async Task<IReadOnlyList<CustomerListItemDto>> SearchAsync(CustomerSearchQuery query, CancellationToken cancellationToken = default)
        => await QueryAsync(
            """
            SELECT c.id, c.display_name, c.kana, c.birth_date, c.birth_time, c.gender, c.updated_at, c.birth_place,
                COALESCE((SELECT s.theme FROM reading_sessions s WHERE s.customer_id = c.id
                    ORDER BY s.created_at DESC, s.rowid DESC LIMIT 1), '')
            FROM customers c
            WHERE $0 = '' OR c.display_name LIKE $1 OR c.kana LIKE $1 OR c.birth_place LIKE $1 OR c.memo LIKE $1
            ORDER BY c.updated_at DESC, c.rowid DESC
            LIMIT $2 OFFSET $3
            """,
            reader => new CustomerListItemDto(
                reader.GetString(0), Text(reader, 1), Text(reader, 2), reader.GetFieldValue<DateOnly>(3), BirthTime(reader),
                Enum.Parse<Gender>(reader.GetString(5)), Text(reader, 8), reader.GetDateTimeOffset(6), Text(reader, 7)),
            cancellationToken, query.Keyword ?? "", $"%{query.Keyword}%", query.Limit, query.Offset);

    public async Task<ReadingSessionDto> CreateReadingSessionAsync(CreateReadingSessionRequest request, CancellationToken cancellationToken = default)
    {
        var session = new ReadingSessionDto(
            Guid.NewGuid().ToString(), request.CustomerId, request.RuleSetId, request.Theme, DateTimeOffset.UtcNow,
            request.CustomerName, request.BirthDate, request.Gender, request.ReadingText, request.ChartSnapshotJson);
        await ExecuteAsync(
            $"INSERT INTO reading_sessions ({SessionColumns}) VALUES ($0, $1, $2, $3, $4, $5, $6, $7, $8, $9)",
            cancellationToken, session.ReadingSessionId, session.CustomerId, session.RuleSetId, session.Theme, session.CreatedAt,
            session.CustomerName, session.BirthDate, session.Gender, session.ReadingText, session.ChartSnapshotJson);
        return session;
    }

    public Task<IReadOnlyList<ReadingSessionDto>> ListReadingSessionsAsync(string customerId = "", int limit = 100, CancellationToken cancellationToken = default)
        => ListReadingSessionsPageAsync(customerId, limit, 0, cancellationToken);

    // Newest first; an empty customer id lists the sessions of every customer.
    public async Task<IReadOnlyList<ReadingSessionDto>> ListReadingSessionsPageAsync(string customerId, int limit, int offset, CancellationToken cancellationToken = default)
        => await QueryAsync(
            $"""
            SELECT {SessionColumns} FROM reading_sessions WHERE $0 = '' OR customer_id = $0
            ORDER BY created_at DESC, rowid DESC LIMIT $1 OFFSET $2
            """,
            reader => new ReadingSessionDto(
                reader.GetString(0), Text(reader, 1), Text(reader, 2), Text(reader, 3), reader.GetDateTimeOffset(4),
                Text(reader, 5), Text(reader, 6), Text(reader, 7), Text(reader, 8), Text(reader, 9)),
            cancellationToken, customerId ?? "", limit, offset);

    private static TimeOnly? BirthTime(SqliteDataReader reader)
        => reader.IsDBNull(4) ? null : reader.GetFieldValue<TimeOnly>(4);
}
