/*
 * Immutable records carrying client search, create, update and reading-session input, with
 * defaults giving an empty keyword, a 100-item page from offset 0, and empty optional session
 * strings.
 */
using FortuneKit.Domain;

namespace FortuneKit.Application.Customers;

public sealed record CustomerSearchQuery(
    string Keyword = "",
    int Limit = 100,
    int Offset = 0);

public sealed record CreateCustomerRequest(
    string DisplayName,
    string Kana,
    DateOnly BirthDate,
    TimeOnly? BirthTime,
    Gender Gender,
    string BirthPlace,
    string Memo);

public sealed record UpdateCustomerRequest(
    string CustomerId,
    string DisplayName,
    string Kana,
    DateOnly BirthDate,
    TimeOnly? BirthTime,
    Gender Gender,
    string BirthPlace,
    string Memo);

/// <summary>
/// Name, birth date and gender are plain strings here, unlike the typed fields of the customer
/// requests.
/// </summary>
public sealed record CreateReadingSessionRequest(
    string CustomerId,
    string RuleSetId,
    string Theme,
    string CustomerName = "",
    string BirthDate = "",
    string Gender = "",
    string ReadingText = "",
    string ChartSnapshotJson = "");
