/*
 * Immutable appointment search, create and update input, in the style of the customer requests.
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
