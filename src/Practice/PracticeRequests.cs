/*
 * Immutable records carrying appointment search, create and update input, with defaults giving an
 * empty keyword and a 100-item page from offset 0, as the customer requests do.
 */
namespace FortuneKit.Application.Practice;

public sealed record AppointmentSearchQuery(
    string Keyword = "",
    int Limit = 100,
    int Offset = 0);

public sealed record CreateAppointmentRequest(
    string CustomerName,
    DateTimeOffset ScheduledAt,
    int Fee,
    string Theme,
    string Status,
    string Memo);

public sealed record UpdateAppointmentRequest(
    string AppointmentId,
    string CustomerName,
    DateTimeOffset ScheduledAt,
    int Fee,
    string Theme,
    string Status,
    string Memo);
