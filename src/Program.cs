/*
 * The console start: runs one command per use case over the data root and prints its result as JSON.
 */
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using FortuneKit.Application.Customers;
using FortuneKit.Application.Operations;
using FortuneKit.Application.Practice;
using FortuneKit.Application.Startup;

// Web defaults give camelCase names and case-insensitive reading for arguments and output; relaxed
// escaping prints Japanese as is, and enums are written and read by name.
var json = new JsonSerializerOptions(JsonSerializerDefaults.Web)
{
    WriteIndented = true,
    Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    Converters = { new JsonStringEnumConverter() },
};

// An empty FORTUNEKIT_DATA counts as unset, falling back to the user's local application data
// folder.
var dataRoot = Environment.GetEnvironmentVariable("FORTUNEKIT_DATA") is { Length: > 0 } root
    ? root
    : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FortuneKit");
var databaseFile = Path.Combine(dataRoot, "fortunekit.db");
// Both repositories share this one database file; with pooling off, each closed connection lets go
// of the file, which the zip backup of the data root relies on.
var connectionString = $"Data Source={databaseFile};Pooling=False";

ICustomerRepository customers = new SqliteCustomerRepository(connectionString);
IPracticeRepository practice = new SqlitePracticeRepository(connectionString);
IAppStateStore appState = new JsonAppStateStore(Path.Combine(dataRoot, "app-state.json"));
IPractitionerProfileStore profiles = new JsonPractitionerProfileStore(
    Path.Combine(dataRoot, "practitioner-profile.json"), new PractitionerProfile("", "", "", "", "", ""));
var reportRenderer = new SkiaReadingReportRenderer();
var backups = new ZipApplicationBackupService(dataRoot);
// The model client defaults to port 11434 on localhost and gemma3, each overridable by an
// environment variable.
var localModel = new OllamaChatClient(
    Environment.GetEnvironmentVariable("FORTUNEKIT_AI_URL") is { Length: > 0 } url ? url : "http://localhost:11434",
    Environment.GetEnvironmentVariable("FORTUNEKIT_AI_MODEL") is { Length: > 0 } model ? model : "gemma3");

try
{
    // The data root must exist before SQLite can create its database file there, and both stores'
    // tables are created on every run, so any command works on a fresh folder.
    Directory.CreateDirectory(dataRoot);
    await new InitializeCustomerStoreUseCase(customers).ExecuteAsync();
    await new InitializePracticeStoreUseCase(practice).ExecuteAsync();

    // No command runs the startup route; other commands read positional arguments from args, and a
    // missing one throws and ends as exit code 1 like any other error.
    object? result = Optional(0) switch
    {
        null => await StartupAsync(),
        "customer-create" => await new CreateCustomerUseCase(customers).ExecuteAsync(Read<CreateCustomerRequest>(1)),
        "customer-update" => await new UpdateCustomerUseCase(customers).ExecuteAsync(Read<UpdateCustomerRequest>(1)),
        "customer-delete" => await DeletedAsync(new DeleteCustomerUseCase(customers).ExecuteAsync(args[1])),
        "customer-get" => await new GetCustomerUseCase(customers).ExecuteAsync(args[1]),
        "customer-search" => await new SearchCustomersUseCase(customers).ExecuteAsync(Read(1, new CustomerSearchQuery())),
        "session-create" => await new CreateReadingSessionUseCase(customers).ExecuteAsync(Read<CreateReadingSessionRequest>(1)),
        "session-list" => await new ListReadingSessionsUseCase(customers).ExecuteAsync(Optional(1) ?? "", int.Parse(Optional(2) ?? "100")),
        "session-page" => await new ListReadingSessionsUseCase(customers).ExecutePageAsync(args[1], int.Parse(args[2]), int.Parse(args[3])),
        "appointment-create" => await new CreateAppointmentUseCase(practice).ExecuteAsync(Read<CreateAppointmentRequest>(1)),
        "appointment-update" => await new UpdateAppointmentUseCase(practice).ExecuteAsync(Read<UpdateAppointmentRequest>(1)),
        "appointment-delete" => await DeletedAsync(new DeleteAppointmentUseCase(practice).ExecuteAsync(args[1])),
        "appointment-list" => await new ListAppointmentsUseCase(practice).ExecuteAsync(int.Parse(Optional(1) ?? "50")),
        "appointment-search" => await new ListAppointmentsUseCase(practice).SearchAsync(Read(1, new AppointmentSearchQuery())),
        "revenue-summary" => await new GetRevenueSummaryUseCase(practice).ExecuteAsync(),
        "revenue-monthly" => await new GetMonthlyRevenueUseCase(practice).ExecuteAsync(int.Parse(Optional(1) ?? "12")),
        "report-export" => await ExportReportAsync(),
        "report-preview" => await PreviewReportAsync(),
        "backup-create" => await new CreateBackupUseCase(backups).ExecuteAsync(args[1]),
        "backup-restore" => await new RestoreBackupUseCase(backups).ExecuteAsync(args[1], args[2]),
        "backup-portable-create" => await backups.CreatePortableBackupAsync(args[1], args[2]),
        "backup-portable-restore" => await backups.RestorePortableBackupAsync(args[1], args[2], args[3]),
        "polish" => await new PolishReadingTextUseCase(new OllamaTextPolisher(localModel)).ExecuteAsync(args[1]),
        "ask" => await new AskAiAssistantUseCase(new OllamaAiChat(localModel)).ExecuteAsync(Read<AiChatRequest>(1)),
        "social-post" => await new GenerateSocialPostUseCase(new OllamaSocialPostGenerator(localModel)).ExecuteAsync(Read<SocialPostRequest>(1)),
        "profile" => profiles.Load(),
        "profile-save" => Then(() => profiles.Save(Read<PractitionerProfile>(1)), profiles.Load),
        "settings" => Settings(),
        "settings-set" => Then(
            args[1] switch
            {
                "pdf-folder" => () => appState.SetLastPdfFolder(args[2]),
                "ask-pdf-location" => () => appState.SetAskPdfLocationEachTime(bool.Parse(args[2])),
                "report-theme" => () => appState.SetReportDesignThemeId(args[2]),
                _ => throw new ArgumentException($"不明な設定です: {args[1]}"),
            },
            Settings),
        "first-run-reset" => Then(appState.ResetFirstRun, Settings),
        _ => throw new ArgumentException($"不明なコマンドです: {args[0]}"),
    };

    // Every result, including anonymous objects, is printed as indented JSON on standard output.
    Console.WriteLine(JsonSerializer.Serialize(result, json));
    return 0;
}
catch (Exception exception)
{
    // Only the message goes to standard error, and the process returns 1.
    Console.Error.WriteLine(exception.Message);
    return 1;
}

string? Optional(int index) => args.Length > index ? args[index] : null;

// A missing argument yields the given default, such as an empty search query, or else an
// ArgumentException; present text is parsed with the shared options.
T Read<T>(int index, T? whenMissing = null) where T : class
    => args.Length > index ? JsonSerializer.Deserialize<T>(args[index], json)! : whenMissing ?? throw new ArgumentException("JSON の引数が必要です。");

async Task<object> DeletedAsync(Task deletion)
{
    await deletion;
    // The reply echoes the id that was deleted.
    return new { Deleted = args[1] };
}

object? Then(Action action, Func<object?> result)
{
    // The action runs first so the returned result reflects the saved state, as profile-save reads
    // the profile back.
    action();
    return result();
}

object Settings() => new
{
    FirstRunCompleted = appState.IsFirstRunCompleted(),
    LastPdfFolder = appState.GetLastPdfFolder(),
    AskPdfLocationEachTime = appState.GetAskPdfLocationEachTime(),
    ReportDesignThemeId = appState.GetReportDesignThemeId(),
    Themes = ReportDesignThemeCatalog.All,
};

// Fills the profile, theme and folder that a report request leaves out from the stored ones.
ReportExportRequest ReadReportRequest()
{
    var request = Read<ReportExportRequest>(1);
    // Stored profile and theme fill only the fields the request left null.
    request = request with
    {
        Profile = request.Profile ?? profiles.Load(),
        DesignThemeId = request.DesignThemeId ?? appState.GetReportDesignThemeId(),
    };

    // An explicit output directory wins; otherwise the last PDF folder is used, unless the user
    // asked to choose each time or none was stored yet, in which case the request fails.
    return !string.IsNullOrEmpty(request.OutputDirectory) ? request
        : appState.GetAskPdfLocationEachTime() || appState.GetLastPdfFolder() == ""
            ? throw new ArgumentException("保存先フォルダ（outputDirectory）を指定してください。")
            : request with { OutputDirectory = appState.GetLastPdfFolder() };
}

async Task<ReportExportResultDto> ExportReportAsync()
{
    var result = await new ExportPdfReportUseCase(reportRenderer).ExecuteAsync(ReadReportRequest());
    // The export's folder becomes the last PDF folder, so the next request without outputDirectory
    // lands there.
    appState.SetLastPdfFolder(Path.GetDirectoryName(Path.GetFullPath(result.OutputPath))!);
    return result;
}

async Task<List<string>> PreviewReportAsync()
{
    var request = ReadReportRequest();
    var pages = await reportRenderer.RenderPagesAsync(request);
    // Previews go into the request's output directory, created if needed, as page-1.png,
    // page-2.png and so on, replacing earlier files of the same name.
    var folder = Directory.CreateDirectory(request.OutputDirectory).FullName;
    return pages.Select((page, index) =>
    {
        var path = Path.Combine(folder, $"page-{index + 1}.png");
        File.WriteAllBytes(path, page);
        return path;
    }).ToList();
}

async Task<object> StartupAsync()
{
    // Once first run is done, the dashboard shows the customer count, the revenue summary and the
    // next five appointments.
    if (appState.IsFirstRunCompleted())
    {
        return new
        {
            Route = StartupRoute.Dashboard,
            CustomerCount = await customers.CountAsync(),
            Revenue = await new GetRevenueSummaryUseCase(practice).ExecuteAsync(),
            UpcomingAppointments = await new ListAppointmentsUseCase(practice).ExecuteAsync(5),
        };
    }

    var diagnostics = new
    {
        Route = StartupRoute.FirstRunDiagnostics,
        DataRoot = dataRoot,
        DatabaseFile = databaseFile,
        DatabaseExists = File.Exists(databaseFile),
        CustomerCount = await customers.CountAsync(),
        LocalModelAvailable = await localModel.IsAvailableAsync(),
    };

    // The flag is set only after every diagnostic has been gathered, so an exception above leaves
    // the next start on the diagnostics route.
    appState.MarkFirstRunCompleted();
    return diagnostics;
}
