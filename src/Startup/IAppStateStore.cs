/*
 * Keeps startup and export settings synchronously: a first-run flag that can be marked or reset,
 * the last PDF folder, whether to ask for a PDF location each time, and a report theme id.
 */
namespace FortuneKit.Application.Startup;

public interface IAppStateStore
{
    bool IsFirstRunCompleted();
    void MarkFirstRunCompleted();
    void ResetFirstRun();

    string GetLastPdfFolder();
    void SetLastPdfFolder(string folder);

    bool GetAskPdfLocationEachTime();
    void SetAskPdfLocationEachTime(bool value);

    string GetReportDesignThemeId();
    void SetReportDesignThemeId(string themeId);
}
