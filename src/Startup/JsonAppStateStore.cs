/*
 * Persists the startup and export settings as JSON, in the manner of JsonPractitionerProfileStore.
 */
using System.Text.Json;
using FortuneKit.Application.Operations;

namespace FortuneKit.Application.Startup;

/// <summary>
/// No state is cached: every getter reads the file again, and every setter reads it, changes one
/// field and writes the whole file back, so the other settings are kept.
/// </summary>
public sealed class JsonAppStateStore(string path) : IAppStateStore
{
    public bool IsFirstRunCompleted() => Load().FirstRunCompleted;

    public void MarkFirstRunCompleted() => Save(Load() with { FirstRunCompleted = true });

    public void ResetFirstRun() => Save(Load() with { FirstRunCompleted = false });

    public string GetLastPdfFolder() => Load().LastPdfFolder;

    public void SetLastPdfFolder(string folder) => Save(Load() with { LastPdfFolder = folder });

    public bool GetAskPdfLocationEachTime() => Load().AskPdfLocationEachTime;

    public void SetAskPdfLocationEachTime(bool value) => Save(Load() with { AskPdfLocationEachTime = value });

    public string GetReportDesignThemeId() => Load().ReportDesignThemeId;

    /// <summary>
    /// The id is stored only after ReportDesignThemeCatalog.Normalize; StartupTests expects "none"
    /// to be saved as washi-classic.
    /// </summary>
    public void SetReportDesignThemeId(string themeId)
        => Save(Load() with { ReportDesignThemeId = ReportDesignThemeCatalog.Normalize(themeId) });

    // A missing or malformed file reads as the defaults.
    private AppState Load()
    {
        try
        {
            // A file holding the JSON null deserializes to null, which also falls back to the
            // defaults; the catch also covers read errors, not just bad JSON.
            return JsonSerializer.Deserialize<AppState>(File.ReadAllText(path), Options) ?? new AppState();
        }
        catch
        {
            return new AppState();
        }
    }

    private void Save(AppState state)
    {
        // The parent folder is created first so that the first save works on a fresh data root.
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);

        File.WriteAllText(path, JsonSerializer.Serialize(state, Options));
    }

    /// <summary>
    /// System.Text.Json fills a property missing from the file with its constructor default here,
    /// so an older file without ReportDesignThemeId reads as DefaultId.
    /// </summary>
    private sealed record AppState(
        bool FirstRunCompleted = false,
        string LastPdfFolder = "",
        bool AskPdfLocationEachTime = false,
        string ReportDesignThemeId = ReportDesignThemeCatalog.DefaultId);

    /// <summary>
    /// Web defaults write camelCase names such as "reportDesignThemeId", which StartupTests looks
    /// for, and read names without regard to case.
    /// </summary>
    private static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web)
    {
        WriteIndented = true
    };
}
