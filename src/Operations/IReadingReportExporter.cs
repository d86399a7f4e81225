/*
 * Turns a ReportExportRequest into a ReportExportResultDto asynchronously, with optional
 * cancellation.
 */
namespace FortuneKit.Application.Operations;

public interface IReadingReportExporter
{
    Task<ReportExportResultDto> ExportAsync(ReportExportRequest request, CancellationToken cancellationToken = default);
}
