using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Client.Tests;

/// <summary>
/// Quitting, as a user ends the program: its own process, started as `dotnet run` starts it and ended with SIGTERM
/// (Ctrl+C and the Quit item end it the same way, through NSApplication.Terminate).
/// </summary>
public class QuitTests
{
    [DllImport("libc", SetLastError = true)]
    static extern int kill(int pid, int sig);

    /// <summary>
    /// Runs the program until its launch made the local data source, quits it, and answers the data source's ID in
    /// the saved options.
    /// </summary>
    static string StartAndQuit(string home)
    {
        // In its own session, as from another terminal: the single-instance check (a named mutex) is per session, and
        // the program this test run started holds it.
        var start = new ProcessStartInfo("setsid", new[] { "dotnet", typeof(global::RemoteDesktopManager.Client).Assembly.Location }) { RedirectStandardOutput = true, RedirectStandardError = true };
        start.Environment["XDG_CONFIG_HOME"] = home;
        var folder = Path.Combine(home, "RemoteDesktopManager");
        var written = Directory.Exists(folder) ? Directory.GetFiles(folder).Max(File.GetLastWriteTimeUtc) : DateTime.MinValue;
        using var program = Process.Start(start)!;
        program.BeginOutputReadLine();
        program.BeginErrorReadLine();
        try
        {
            Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(folder, "Connections.db")) && File.GetLastAccessTimeUtc(Path.Combine(folder, "Connections.db")) >= written, TimeSpan.FromMinutes(2)));
            Thread.Sleep(3000);
            Assert.Equal(0, kill(program.Id, 15));
            Assert.True(program.WaitForExit(60_000));
            Assert.Equal(0, program.ExitCode);
        }
        finally
        {
            if (!program.HasExited)
            {
                program.Kill();
            }
        }

        var sensitive = Directory.GetFiles(folder, "*.xml").Concat(Directory.GetFiles(folder)).Select(f => { try { return XDocument.Load(f); } catch { return null; } })
            .FirstOrDefault(x => x?.Descendants("DataSources").Any() == true);
        return sensitive?.Descendants("ID").FirstOrDefault()?.Value;
    }

    [Fact]
    public void QuitSavesTheOptionsSoTheNextStartIsNoFirstLaunch()
    {
        var home = Directory.CreateTempSubdirectory("quit").FullName;

        var first = StartAndQuit(home);
        Assert.NotEmpty(Directory.GetFiles(Path.Combine(home, "RemoteDesktopManager"), "RemoteDesktopManager.*"));
        var second = StartAndQuit(home);

        // A first launch would add a new local data source; the next start reads the saved one.
        Assert.NotNull(first);
        Assert.Equal(first, second);
    }
}
