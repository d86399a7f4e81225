/*
 * Declares the asynchronous store for appointments and revenue figures. Appointments can be
 * created, updated, deleted, searched and listed as upcoming, and the writes return an
 * AppointmentDto. Revenue is read either as a single summary or as a monthly series.
 */
namespace FortuneKit.Application.Practice;

public interface IPracticeRepository
{
    Task InitializeAsync(CancellationToken cancellationToken = default);
    Task<AppointmentDto> CreateAsync(CreateAppointmentRequest request, CancellationToken cancellationToken = default);
    Task<AppointmentDto> UpdateAsync(UpdateAppointmentRequest request, CancellationToken cancellationToken = default);
    Task DeleteAsync(string appointmentId, CancellationToken cancellationToken = default);
    Task<IReadOnlyList<AppointmentDto>> SearchAsync(AppointmentSearchQuery query, CancellationToken cancellationToken = default);
    /// <summary>
    /// With no argument this lists at most 50 upcoming appointments.
    /// </summary>
    Task<IReadOnlyList<AppointmentDto>> ListUpcomingAsync(int limit = 50, CancellationToken cancellationToken = default);
    Task<RevenueSummaryDto> GetRevenueSummaryAsync(CancellationToken cancellationToken = default);
    /// <summary>
    /// The months argument defaults to 12 and sets how many MonthlyRevenueDto entries are
    /// requested.
    /// </summary>
    Task<IReadOnlyList<MonthlyRevenueDto>> GetMonthlyRevenueAsync(int months = 12, CancellationToken cancellationToken = default);
}
