/*
 * Appointments and revenue in a table of the SQLite database; times are stored in UTC.
 */
namespace FortuneKit.Application.Practice;

public sealed class SqlitePracticeRepository(string connectionString) : SqliteRepository(connectionString), IPracticeRepository
{
    public Task InitializeAsync(CancellationToken cancellationToken = default)
        => ExecuteAsync("CREATE TABLE IF NOT EXISTS appointments (id PRIMARY KEY, customer_name, scheduled_at, fee, theme, status, memo)", cancellationToken);

    /// <summary>
    /// The new GUID and the request fields form the DTO that is both stored and returned.
    /// </summary>
    public Task<AppointmentDto> CreateAsync(CreateAppointmentRequest request, CancellationToken cancellationToken = default)
        => SaveAsync(
            "INSERT INTO appointments VALUES ($0, $1, $2, $3, $4, $5, $6)",
            new AppointmentDto(Guid.NewGuid().ToString(), request.CustomerName, request.ScheduledAt, request.Fee, request.Theme, request.Status, request.Memo),
            cancellationToken);

    public Task<AppointmentDto> UpdateAsync(UpdateAppointmentRequest request, CancellationToken cancellationToken = default)
        => SaveAsync(
            "UPDATE appointments SET customer_name = $1, scheduled_at = $2, fee = $3, theme = $4, status = $5, memo = $6 WHERE id = $0",
            new AppointmentDto(request.AppointmentId, request.CustomerName, request.ScheduledAt, request.Fee, request.Theme, request.Status, request.Memo),
            cancellationToken);

    public Task DeleteAsync(string appointmentId, CancellationToken cancellationToken = default)
        => ExecuteAsync("DELETE FROM appointments WHERE id = $0", cancellationToken, appointmentId);

    /// <summary>
    /// An empty or null keyword makes $0 = '' true and lists every appointment; otherwise %keyword%
    /// is matched against four text columns, latest scheduled first.
    /// </summary>
    public Task<IReadOnlyList<AppointmentDto>> SearchAsync(AppointmentSearchQuery query, CancellationToken cancellationToken = default)
        => ListAsync(
            "WHERE $0 = '' OR customer_name LIKE $1 OR theme LIKE $1 OR status LIKE $1 OR memo LIKE $1 ORDER BY scheduled_at DESC LIMIT $2 OFFSET $3",
            cancellationToken, query.Keyword ?? "", $"%{query.Keyword}%", query.Limit, query.Offset);

    /// <summary>
    /// Upcoming means scheduled now or later, soonest first.
    /// </summary>
    public Task<IReadOnlyList<AppointmentDto>> ListUpcomingAsync(int limit = 50, CancellationToken cancellationToken = default)
        => ListAsync("WHERE scheduled_at >= $0 ORDER BY scheduled_at LIMIT $1", cancellationToken, DateTimeOffset.UtcNow, limit);

    public async Task<RevenueSummaryDto> GetRevenueSummaryAsync(CancellationToken cancellationToken = default)
    {
        // Three totals: this local month up to the start of the next, all appointments, and those
        // from now on, of which only the count is reported.
        var month = await TotalAsync(MonthStart(0), MonthStart(1), cancellationToken);
        var total = await TotalAsync(DateTimeOffset.MinValue, DateTimeOffset.MaxValue, cancellationToken);
        var upcoming = await TotalAsync(DateTimeOffset.UtcNow, DateTimeOffset.MaxValue, cancellationToken);
        return new RevenueSummaryDto(month.Count, month.Revenue, total.Count, total.Revenue, upcoming.Count);
    }

    // Exactly `months` entries, oldest first, with 0 for a month that has no appointment.
    public async Task<IReadOnlyList<MonthlyRevenueDto>> GetMonthlyRevenueAsync(int months = 12, CancellationToken cancellationToken = default)
    {
        var series = new List<MonthlyRevenueDto>();

        // back counts down, so months = 3 in May yields March, April and May in that order.
        for (var back = months - 1; back >= 0; back--)
        {
            var (count, revenue) = await TotalAsync(MonthStart(-back), MonthStart(1 - back), cancellationToken);
            // The label is the local month's start in yyyy-MM form.
            series.Add(new MonthlyRevenueDto(MonthStart(-back).ToString("yyyy-MM"), count, revenue));
        }

        return series;
    }

    private async Task<AppointmentDto> SaveAsync(string sql, AppointmentDto appointment, CancellationToken cancellationToken)
    {
        // ExecuteAsync reports the changed row count; the time goes in as UTC so every stored
        // value shares one offset, keeping comparisons and ORDER BY on scheduled_at in step with
        // time order.
        var changed = await ExecuteAsync(
            sql, cancellationToken, appointment.AppointmentId, appointment.CustomerName, appointment.ScheduledAt.ToUniversalTime(),
            appointment.Fee, appointment.Theme, appointment.Status, appointment.Memo);
        // Zero changed rows arise for an UPDATE whose id matches nothing; the returned DTO keeps
        // the caller's offset, not the stored UTC one.
        return changed == 0 ? throw new KeyNotFoundException($"予約が見つかりません: {appointment.AppointmentId}") : appointment;
    }

    /// <summary>
    /// Every list query shares this column mapping; times come back converted to local time and the
    /// fee as a 32-bit int.
    /// </summary>
    private async Task<IReadOnlyList<AppointmentDto>> ListAsync(string whereAndOrder, CancellationToken cancellationToken, params object?[] values)
        => await QueryAsync(
            $"SELECT * FROM appointments {whereAndOrder}",
            reader => new AppointmentDto(
                reader.GetString(0), Text(reader, 1), reader.GetDateTimeOffset(2).ToLocalTime(), reader.GetInt32(3),
                Text(reader, 4), Text(reader, 5), Text(reader, 6)),
            cancellationToken, values);

    /// <summary>
    /// COALESCE turns the NULL sum of an empty range into 0, read as 64-bit; the range is
    /// half-open, so an appointment at exactly the next month's start counts in the next month.
    /// </summary>
    private async Task<(int Count, long Revenue)> TotalAsync(DateTimeOffset from, DateTimeOffset to, CancellationToken cancellationToken)
        => (await QueryAsync(
            "SELECT COUNT(*), COALESCE(SUM(fee), 0) FROM appointments WHERE scheduled_at >= $0 AND scheduled_at < $1",
            reader => (reader.GetInt32(0), reader.GetInt64(1)),
            cancellationToken, from.ToUniversalTime(), to.ToUniversalTime()))[0];

    // The first moment of the local calendar month `monthsAhead` months from this one.
    private static DateTimeOffset MonthStart(int monthsAhead)
        => new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1, 0, 0, 0, DateTimeKind.Local).AddMonths(monthsAhead);
}
