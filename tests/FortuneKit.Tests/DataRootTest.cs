/*
 * A temporary data root for each test, and the built start run over it.
 */
using System.Diagnostics;

namespace FortuneKit.Tests;

public abstract class DataRootTest : IDisposable
{
    /// <summary>
    /// xUnit builds a new test object for each test, so each test gets its own empty temporary
    /// folder.
    /// </summary>
    protected string Root { get; } = Directory.CreateTempSubdirectory().FullName;

    /// <summary>
    /// Pooling=False closes the SQLite file with each connection, so Dispose can delete the folder.
    /// </summary>
    protected string ConnectionString => $"Data Source={Root}/fortunekit.db;Pooling=False";

    protected (int ExitCode, string Output) Run(params string[] args)
    {
        // Runs the built FortuneKit.dll with FORTUNEKIT_DATA pointed at Root, so it uses this
        // test's data.
        var start = new ProcessStartInfo("dotnet", [AppContext.BaseDirectory + "FortuneKit.dll", .. args])
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            Environment = { ["FORTUNEKIT_DATA"] = Root },
        };
        using var process = Process.Start(start)!;
        // Standard output and standard error are joined into one string to check.
        var output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
        process.WaitForExit();
        return (process.ExitCode, output);
    }

    public void Dispose() => Directory.Delete(Root, true);
}
