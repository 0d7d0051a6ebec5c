/*
 * Runs the JspPrecompiler tool as a separate dotnet process and checks its exit codes and
 * messages, both when it is given page names and when it is given none.
 */
using System.Diagnostics;

namespace fenvozo.Tests;

public class JspPrecompilerTests
{
    /// <summary>
    /// Starts the tool's dll from the test output directory with the given arguments and waits for
    /// it to exit. Returns the exit code together with the standard output followed by the standard
    /// error.
    /// </summary>
    static (int code, string output) Run(params string[] args)
    {
        var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "JspPrecompiler.dll"));
        foreach (string arg in args) info.ArgumentList.Add(arg);
        using var process = Process.Start(info);
        // The two streams are joined, so an expected text may appear in either of them.
        string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
        process.WaitForExit();
        return (process.ExitCode, output);
    }

    [Fact]
    public void ReportsEachPageItWasGivenAndThatItIsNotTranslated()
    {
        var (code, output) = Run("index.jsp", "news/list.jsp");
        Assert.Equal(1, code);
        Assert.Contains("index.jsp: not translated", output);
        Assert.Contains("news/list.jsp: not translated", output);
    }

    [Fact]
    public void WithoutPagesItPrintsUsageAndExitsWithTwo()
    {
        var (code, output) = Run();
        Assert.Equal(2, code);
        Assert.Contains("Usage", output);
    }
}
