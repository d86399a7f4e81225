/*
 * The startup route, settings, profile and report folder through the built start.
 */
namespace FortuneKit.Tests;

public sealed class StartupTests : DataRootTest
{
    [Fact]
    public void FirstRunShowsDiagnosticsThenTheDashboardAndStoresSettings()
    {
        // All runs share Root, so the first run records that it is done and the second opens
        // Dashboard.
        Assert.Contains("FirstRunDiagnostics", Run().Output);
        Assert.Contains("Dashboard", Run().Output);
        // settings-set prints the saved JSON; "none" falls back to washi-classic.
        Assert.Contains("\"reportDesignThemeId\": \"SUMI-MONO\"", Run("settings-set", "report-theme", "SUMI-MONO").Output);
        Assert.Contains("\"reportDesignThemeId\": \"washi-classic\"", Run("settings-set", "report-theme", "none").Output);
        Assert.Contains("Seiza", Run("profile-save", """{"brand":"Seiza"}""").Output);
        // An unknown customer id makes the process exit with 1.
        Assert.Equal(1, Run("customer-get", "missing").ExitCode);
    }

    [Fact]
    public void ReportWithoutFolderTakesTheLastExportFolderUnlessAskedEachTime()
    {
        var request = """{"customerName":"Hanako","outputDirectory":""}""";
        // An empty folder with no earlier export fails with exit code 1.
        Assert.Equal(1, Run("report-export", request).ExitCode);
        Run("report-export", $$"""{"customerName":"Hanako","outputDirectory":"{{Root}}/out"}""");
        // After an export to Root/out, an empty folder reuses Root/out for a reading-report- file.
        Assert.Contains(Root + "/out/reading-report-", Run("report-export", request).Output);
        Run("settings-set", "ask-pdf-location", "true");
        // With ask-pdf-location on, the output asks for a save folder instead of reusing the last
        // one.
        Assert.Contains("保存先フォルダ", Run("report-export", request).Output);
    }
}
