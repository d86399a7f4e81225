/*
 * Persists the startup and export settings as indented JSON using web defaults (camelCase names),
 * in the manner of JsonPractitionerProfileStore: a missing, unreadable or malformed file reads as
 * the defaults, and every change rewrites the whole file. The theme id is stored through
 * ReportDesignThemeCatalog.Normalize.
 */
using System.Text.Json;
using FortuneKit.Application.Operations;

namespace FortuneKit.Application.Startup;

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

    public void SetReportDesignThemeId(string themeId)
        => Save(Load() with { ReportDesignThemeId = ReportDesignThemeCatalog.Normalize(themeId) });

    private AppState Load()
    {
        try
        {
            if (File.Exists(path))
            {
                var state = JsonSerializer.Deserialize<AppState>(File.ReadAllText(path), Options);

                if (state is not null)
                {
                    return state;
                }
            }
        }
        catch
        {
        }

        return new AppState();
    }

    private void Save(AppState state)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);

        File.WriteAllText(path, JsonSerializer.Serialize(state, Options));
    }

    private sealed record AppState(
        bool FirstRunCompleted = false,
        string LastPdfFolder = "",
        bool AskPdfLocationEachTime = false,
        string ReportDesignThemeId = ReportDesignThemeCatalog.DefaultId);

    private static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web)
    {
        WriteIndented = true
    };
}
