/*
 * The PDF report and its page preview through SkiaReadingReportRenderer.
 */
using System.Text.RegularExpressions;
using FortuneKit.Application.Operations;
using SkiaSharp;

namespace FortuneKit.Tests;

public sealed class ReportTests : DataRootTest
{
    private readonly SkiaReadingReportRenderer _renderer = new();

    /// <summary>
    /// The text is sentences copies of one sentence; the theme is null unless given, which gives
    /// the default paper.
    /// </summary>
    private ReportExportRequest Request(int sentences, string theme = null, bool trial = false) => new(
        "Hanako", "love", "rules", string.Concat(Enumerable.Repeat("The stars favour a calm spring. ", sentences)),
        [new("chart", "day", "wood", "")], Root + "/out", ChartSvgs: ["<svg xmlns='http://www.w3.org/2000/svg'><rect width='9' height='9'/></svg>"],
        IsTrial: trial, DesignThemeId: theme);

    [Fact]
    public async Task LongTextFlowsOntoMorePagesThemeSetsThePaperAndTrialStampsEveryPage()
    {
        // The trailing "\n" counts page objects but not the "/Type /Pages" tree node.
        int Pages(ReportExportResultDto result) => Regex.Matches(File.ReadAllText(result.OutputPath), "/Type /Page\n").Count;
        Assert.Equal(1, Pages(await new ExportPdfReportUseCase(_renderer).ExecuteAsync(Request(1))));
        var pages = Pages(await new ExportPdfReportUseCase(_renderer).ExecuteAsync(Request(400)));
        var preview = await _renderer.RenderPagesAsync(Request(400));
        // 400 sentences fill more than two pages, and the preview must give one image for each PDF
        // page.
        Assert.True(pages > 2 && preview.Count == pages);
        // Every trial page must differ from its normal page, so the stamp has to be on every page.
        Assert.All((await _renderer.RenderPagesAsync(Request(400, trial: true))).Zip(preview), pair => Assert.NotEqual(pair.First, pair.Second));

        // The pixel at (2,2) near the corner of the first page is taken as the paper colour.
        async Task<SKColor> Paper(string theme) => SKBitmap.Decode((await _renderer.RenderPagesAsync(Request(1, theme)))[0]).GetPixel(2, 2);
        Assert.Equal(SKColors.White, await Paper("SUMI-MONO"));
        // The unknown id "none" must look the same as the default theme.
        Assert.Equal(await Paper(ReportDesignThemeCatalog.DefaultId), await Paper("none"));
    }
}
