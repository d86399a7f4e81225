/*
 * Immutable records that carry customer and reading-session data back from the repository: one row
 * per search result, one full customer detail, and one session row.
 */
using FortuneKit.Domain;

namespace FortuneKit.Application.Customers;

/// <summary>
/// BirthPlace defaults to an empty string, so code that builds a row without it still gets a
/// non-null value.
/// </summary>
public sealed record CustomerListItemDto(
    string CustomerId,
    string DisplayName,
    string Kana,
    DateOnly BirthDate,
    TimeOnly? BirthTime,
    Gender Gender,
    string LastReadingTheme,
    DateTimeOffset UpdatedAt,
    string BirthPlace = "");

public sealed record CustomerDetailDto(
    string CustomerId,
    string DisplayName,
    string Kana,
    DateOnly BirthDate,
    TimeOnly? BirthTime,
    Gender Gender,
    string BirthPlace,
    string Memo,
    DateTimeOffset CreatedAt,
    DateTimeOffset UpdatedAt);

/// <summary>
/// Unlike the customer records, BirthDate and Gender are plain strings here, and every trailing
/// field defaults to empty.
/// </summary>
public sealed record ReadingSessionDto(
    string ReadingSessionId,
    string CustomerId,
    string RuleSetId,
    string Theme,
    DateTimeOffset CreatedAt,
    string CustomerName = "",
    string BirthDate = "",
    string Gender = "",
    string ReadingText = "",
    string ChartSnapshotJson = "");
