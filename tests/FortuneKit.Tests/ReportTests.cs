/*
 * The PDF report and its page preview through SkiaReadingReportRenderer, and the start's join of
 * the request to the stored settings.
 */
using System.Text.RegularExpressions;
using FortuneKit.Application.Operations;
using SkiaSharp;

namespace FortuneKit.Tests;

public sealed class ReportTests : DataRootTest
{
    private readonly SkiaReadingReportRenderer _renderer = new();

    private ReportExportRequest Request(int sentences, string? theme = null, bool trial = false) => new(
        "Hanako", "love", "rules", string.Concat(Enumerable.Repeat("The stars favour a calm spring. ", sentences)),
        [new("chart", "day", "wood", "")], Path.Combine(Root, "out"),
        ChartSvgs: ["<svg xmlns='http://www.w3.org/2000/svg' width='20' height='10'><rect width='9' height='9'/></svg>"],
        IsTrial: trial, DesignThemeId: theme);

    [Fact]
    public async Task LongTextFlowsOntoMorePdfPagesAndAsManyPreviewPages()
    {
        var shortReport = await new ExportPdfReportUseCase(_renderer).ExecuteAsync(Request(1));
        var longReport = await new ExportPdfReportUseCase(_renderer).ExecuteAsync(Request(400));
        int PageCount(string path) => Regex.Matches(File.ReadAllText(path), "/Type /Page\n").Count;

        Assert.Equal(1, PageCount(shortReport.OutputPath));
        Assert.True(PageCount(longReport.OutputPath) > 2);
        Assert.Equal(new FileInfo(longReport.OutputPath).Length, longReport.BytesWritten);
        var pages = await _renderer.RenderPagesAsync(Request(400));
        Assert.Equal(PageCount(longReport.OutputPath), pages.Count);
        Assert.All(pages, page => Assert.Equal("PNG", System.Text.Encoding.ASCII.GetString(page, 1, 3)));
    }

    [Fact]
    public async Task ThemeSetsThePaperAndTrialStampsEveryPage()
    {
        async Task<SKColor> Paper(string? theme) => SKBitmap.Decode((await _renderer.RenderPagesAsync(Request(1, theme)))[0]).GetPixel(2, 2);
        Assert.Equal(SKColors.White, await Paper("SUMI-MONO"));
        Assert.Equal(await Paper(ReportDesignThemeCatalog.DefaultId), await Paper("no-such-theme"));

        var plain = await _renderer.RenderPagesAsync(Request(400));
        var trial = await _renderer.RenderPagesAsync(Request(400, trial: true));
        Assert.All(plain.Zip(trial), pair => Assert.NotEqual(pair.First, pair.Second));
    }

    [Fact]
    public void EmptyFolderTakesTheLastExportFolderUnlessAskedEachTime()
    {
        var request = System.Text.Json.JsonSerializer.Serialize(Request(1) with { OutputDirectory = "" });
        Assert.Equal(1, Run("report-export", request).ExitCode);
        Run("report-export", System.Text.Json.JsonSerializer.Serialize(Request(1)));
        Assert.Contains(Path.Combine(Root, "out", "reading-report-"), Run("report-export", request).Output);
        Run("settings-set", "ask-pdf-location", "true");
        Assert.Contains("保存先フォルダ", Run("report-export", request).Output);
    }
}
