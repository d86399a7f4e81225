/*
 * Thin use cases that each store one injected service and forward a single call to it, returning
 * the service's task unchanged. The constructors store the dependency without checks, so a null
 * one only fails when ExecuteAsync runs. Nothing here validates arguments, awaits or keeps other
 * state, so results, exceptions and cancellation all come straight from the service.
 */
namespace FortuneKit.Application.Operations;

/// <summary>
/// One result shape is shared by backup creation and restore.
/// </summary>
public sealed record BackupResultDto(
    string OutputPath,
    long BytesWritten,
    DateTimeOffset CreatedAt,
    string Message);

public sealed record LocalTextPolishResultDto(
    string Text,
    bool UsedLocalModel,
    string Mode,
    IReadOnlyList<string> Notes);

public sealed class ExportPdfReportUseCase
{
    private readonly IReadingReportExporter ReportExporter;

    public ExportPdfReportUseCase(IReadingReportExporter exporter)
    {
        ReportExporter = exporter;
    }

    /// <summary>
    /// The request goes to the exporter as given, so any theme id in it is not passed through
    /// ReportDesignThemeCatalog.Normalize here.
    /// </summary>
    public Task<ReportExportResultDto> ExecuteAsync(
        ReportExportRequest request,
        CancellationToken cancellationToken = default)
        => ReportExporter.ExportAsync(request, cancellationToken);
}

public sealed class CreateBackupUseCase
{
    private readonly IApplicationBackupService BackupService;

    public CreateBackupUseCase(IApplicationBackupService backupService)
    {
        BackupService = backupService;
    }

    public Task<BackupResultDto> ExecuteAsync(
        string destinationDirectory,
        CancellationToken cancellationToken = default)
        => BackupService.CreateBackupAsync(destinationDirectory, cancellationToken);
}

public sealed class RestoreBackupUseCase
{
    private readonly IApplicationBackupService BackupService;

    public RestoreBackupUseCase(IApplicationBackupService backupService)
    {
        BackupService = backupService;
    }

    public Task<BackupResultDto> ExecuteAsync(
        string backupPath,
        string restoreDirectory,
        CancellationToken cancellationToken = default)
        => BackupService.RestoreBackupAsync(backupPath, restoreDirectory, cancellationToken);
}

public sealed class PolishReadingTextUseCase
{
    private readonly ILocalTextPolisher Polisher;

    public PolishReadingTextUseCase(ILocalTextPolisher polisher)
    {
        Polisher = polisher;
    }

    /// <summary>
    /// UsedLocalModel, Mode and Notes in the result are filled by the polisher, not by this class.
    /// </summary>
    public Task<LocalTextPolishResultDto> ExecuteAsync(
        string text,
        CancellationToken cancellationToken = default)
        => Polisher.PolishAsync(text, cancellationToken);
}
