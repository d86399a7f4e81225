/*
 * Thin application-layer entry points for appointment bookkeeping and revenue reporting. Each use
 * case holds one IPracticeRepository and passes its arguments and cancellation token straight to a
 * single repository method. It returns that task unchanged, with no validation, mapping or error
 * handling of its own. Results cross the layer boundary as the immutable DTO records declared
 * here.
 */
namespace FortuneKit.Application.Practice;

/// <summary>
/// Theme and Status are plain strings, so this layer enforces no set of allowed values.
/// </summary>
public sealed record AppointmentDto(
    string AppointmentId,
    string CustomerName,
    DateTimeOffset ScheduledAt,
    int Fee,
    string Theme,
    string Status,
    string Memo);

/// <summary>
/// Counts are int but revenue sums are long, so a total of many int fees can exceed the int range
/// without overflowing.
/// </summary>
public sealed record RevenueSummaryDto(
    int MonthCount,
    long MonthRevenue,
    int TotalCount,
    long TotalRevenue,
    int UpcomingCount);

/// <summary>
/// Month is a string label whose format comes entirely from the repository.
/// </summary>
public sealed record MonthlyRevenueDto(string Month, int Count, long Revenue);

public sealed class InitializePracticeStoreUseCase(IPracticeRepository repository)
{
    public Task ExecuteAsync(CancellationToken cancellationToken = default)
        => repository.InitializeAsync(cancellationToken);
}

public sealed class CreateAppointmentUseCase(IPracticeRepository repository)
{
    public Task<AppointmentDto> ExecuteAsync(CreateAppointmentRequest request, CancellationToken cancellationToken = default)
        => repository.CreateAsync(request, cancellationToken);
}

public sealed class ListAppointmentsUseCase(IPracticeRepository repository)
{
    /// <summary>
    /// The default limit of 50 is forwarded as is; nothing here rejects a zero or negative limit.
    /// </summary>
    public Task<IReadOnlyList<AppointmentDto>> ExecuteAsync(int limit = 50, CancellationToken cancellationToken = default)
        => repository.ListUpcomingAsync(limit, cancellationToken);

    public Task<IReadOnlyList<AppointmentDto>> SearchAsync(AppointmentSearchQuery query, CancellationToken cancellationToken = default)
        => repository.SearchAsync(query, cancellationToken);
}

public sealed class UpdateAppointmentUseCase(IPracticeRepository repository)
{
    public Task<AppointmentDto> ExecuteAsync(UpdateAppointmentRequest request, CancellationToken cancellationToken = default)
        => repository.UpdateAsync(request, cancellationToken);
}

public sealed class DeleteAppointmentUseCase(IPracticeRepository repository)
{
    public Task ExecuteAsync(string appointmentId, CancellationToken cancellationToken = default)
        => repository.DeleteAsync(appointmentId, cancellationToken);
}

public sealed class GetRevenueSummaryUseCase(IPracticeRepository repository)
{
    public Task<RevenueSummaryDto> ExecuteAsync(CancellationToken cancellationToken = default)
        => repository.GetRevenueSummaryAsync(cancellationToken);
}

public sealed class GetMonthlyRevenueUseCase(IPracticeRepository repository)
{
    /// <summary>
    /// The default of 12 months is forwarded unchecked, just like the list limit.
    /// </summary>
    public Task<IReadOnlyList<MonthlyRevenueDto>> ExecuteAsync(int months = 12, CancellationToken cancellationToken = default)
        => repository.GetMonthlyRevenueAsync(months, cancellationToken);
}
