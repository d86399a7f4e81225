/*
 * The start run as the built program: the startup route and the stored settings and profile.
 */
using FortuneKit.Application.Operations;
using FortuneKit.Application.Startup;

namespace FortuneKit.Tests;

public sealed class StartupTests : DataRootTest
{
    [Fact]
    public void FirstRunShowsDiagnosticsThenTheDashboard()
    {
        Assert.Contains("\"route\": \"FirstRunDiagnostics\"", Run().Output);
        Assert.Contains("\"route\": \"Dashboard\"", Run().Output);
        Run("first-run-reset");
        Assert.Contains("\"route\": \"FirstRunDiagnostics\"", Run().Output);
        Assert.Equal(1, Run("customer-get", "missing").ExitCode);
    }

    [Fact]
    public void SettingsAndProfileAreStoredWithTheThemeNormalized()
    {
        Run("settings-set", "report-theme", "sumi-mono");
        Assert.Contains("\"reportDesignThemeId\": \"sumi-mono\"", Run("settings-set", "pdf-folder", "/tmp/pdf").Output);
        var state = new JsonAppStateStore(Path.Combine(Root, "app-state.json"));
        state.SetReportDesignThemeId("unknown");
        Assert.Equal(("/tmp/pdf", ReportDesignThemeCatalog.DefaultId), (state.GetLastPdfFolder(), state.GetReportDesignThemeId()));

        Run("profile-save", """{"brand":"星読み堂","logoGlyph":"☆"}""");
        Assert.Equal("星読み堂", new JsonPractitionerProfileStore(Path.Combine(Root, "practitioner-profile.json"), null!).Load().Brand);
    }
}
