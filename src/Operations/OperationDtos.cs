namespace FortuneKit.Application.Operations;

/// <summary>One displayable row in a reading (for on-screen summary).</summary>
public sealed record ReadingLineDto(string Group, string Label, string Value, string Note);

/// <summary>Operator profile shown in a digital report.</summary>
public sealed record PractitionerProfile(
    string Brand,
    string PractitionerName,
    string Contact,
    string AccentColorHex,
    string LogoGlyph,
    string Disclaimer);

/// <summary>Input to export a digital report.</summary>
/// <param name="ChartSvgs">Optional SVG chart summaries for the report.</param>
/// <param name="IsTrial">Marks the report as a trial.</param>
/// <param name="Profile">Optional operator identity.</param>
/// <param name="BirthOldCalendar">Optional traditional-calendar birth line for the cover profile.</param>
public sealed record ReportExportRequest(
    string CustomerName,
    string Theme,
    string RuleSetName,
    string ReadingText,
    IReadOnlyList<ReadingLineDto> SummaryLines,
    string OutputDirectory,
    ReportExportKind Kind = ReportExportKind.Standard,
    PractitionerProfile? Profile = null,
    IReadOnlyList<string>? ChartSvgs = null,
    bool IsTrial = false,
    string? DayCalendarSvg = null,
    string? DayCalendarTitle = null,
    string? BirthOldCalendar = null,
    string? DesignThemeId = null,
    string? BirthGregorian = null,
    string? GenderLabel = null);

/// <summary>Result of an export (file written to disk).</summary>
public sealed record ReportExportResultDto(
    string OutputPath,
    long BytesWritten,
    DateTimeOffset CreatedAt,
    string Message);
