using WaykSharee;

namespace WaykSharee.Tests;

/// <summary>
/// The viewer's Logger: its type filter, its file output and how it walks inner exceptions.
/// Logger is static, so these tests share one class and restore its settings.
/// </summary>
public class LoggerTests : IDisposable
{
    readonly string path = Path.Combine(Path.GetTempPath(), Logger.CreateFileNameWithTime("wayk-logger-"));
    readonly List<LogEntry> entries = new();

    public LoggerTests()
    {
        Logger.Settings.LogFilePath = path;
        Logger.Settings.LogTime = false;
        Logger.Settings.LogThread = false;
        Logger.OnLog += entries.Add;
    }

    public void Dispose()
    {
        Logger.OnLog -= entries.Add;
        Logger.ClearLogFile();
        Logger.Settings.LogFilePath = null;
        Logger.Settings.LogFilter = LogType.All;
        Logger.Settings.LogTime = Logger.Settings.LogThread = true;
    }

    [Fact]
    public void DisabledTypesAreDroppedAndTheRestReachTheFileAndTheEvent()
    {
        Logger.DisableLogType(LogType.Info | LogType.Debug);
        Logger.Info("hidden");
        Logger.Debug("hidden too");
        Logger.Warning("disk low");
        Logger.EnableLogType(LogType.Info);
        Logger.Info("shown");

        Assert.Equal(new[] { "[Warning]disk low", "[Info]shown" }, File.ReadAllLines(path));
        Assert.Equal(new[] { LogType.Warning, LogType.Info }, entries.Select(e => e.Type));
    }

    [Fact]
    public void ExceptionsAreLoggedWithTheirInnerOnesAndEachOfAnAggregate()
    {
        Logger.Exception(new AggregateException(new Exception("first", new Exception("cause")), new Exception("second")));

        var lines = File.ReadAllLines(path).Where(l => l != "[Exception]").ToArray();
        Assert.Equal(new[] { "[Exception]One or more errors occurred. (first) (second)", "[Exception]InnerExceptions :",
            "[Exception]first", "[Exception]InnerException :", "[Exception]cause", "[Exception]second" }, lines);
    }
}
