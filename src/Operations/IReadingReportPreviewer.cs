/*
 * Renders a ReportExportRequest asynchronously into a list of pages, each returned as a byte
 * array.
 */
namespace FortuneKit.Application.Operations;

public interface IReadingReportPreviewer
{
    Task<IReadOnlyList<byte[]>> RenderPagesAsync(ReportExportRequest request, CancellationToken cancellationToken = default);
}
