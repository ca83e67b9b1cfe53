using System;
using System.Text.Json;
using System.Threading;
using Avalonia;
using Daldevel.AuthBroker.Sdk;

namespace Daldevel.AuthBroker;

/// <summary>
/// The broker's start: reads one AuthBrokerRequest from stdin, runs the sign-in window until it
/// closes, then prints the "result" event and exits with one of AuthBrokerExitCodes. Every event goes
/// to stdout as one JSON line.
/// </summary>
internal static class Program
{
    private static readonly object EmitLock = new();

    /// <summary>
    /// Checks the parent process on macOS; kept here so the timer is not collected.
    /// </summary>
    private static Timer? parentWatch;

    [STAThread]
    public static int Main(string[] args)
    {
        AuthBrokerRequest? request;
        try
        {
            // The host writes the whole request, then closes stdin.
            request = JsonSerializer.Deserialize<AuthBrokerRequest>(Console.In.ReadToEnd(), AuthBrokerJson.Options);
        }
        catch (JsonException)
        {
            request = null;
        }

        if (request is null)
        {
            EmitEventStatic(new AuthBrokerEvent
            {
                Event = AuthBrokerEventNames.Result,
                Ok = false,
                Error = AuthBrokerErrorCodes.BadConfig,
                Message = "The request on stdin could not be read.",
            });
            return AuthBrokerExitCodes.BadConfig;
        }

        if (OperatingSystem.IsMacOS())
        {
            WatchParentProcess();
        }

        App.Request = request;
        BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);

        // App opened the window for the request and kept its BrokerHost.
        var result = App.Host!.Result;
        EmitEventStatic(new AuthBrokerEvent
        {
            Event = AuthBrokerEventNames.Result,
            Ok = result.Ok,
            Data = result.Data,
            Error = result.Error,
            Message = result.Message,
        });

        if (result.Ok)
        {
            return AuthBrokerExitCodes.Success;
        }

        return result.Error == AuthBrokerErrorCodes.UserCancelled
            ? AuthBrokerExitCodes.WindowClosed
            : AuthBrokerExitCodes.GenericFailure;
    }

    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .AfterSetup(builder =>
            {
                // The process shows under the application's name rather than the executable's.
                if (OperatingSystem.IsMacOS() && builder.Instance?.Name is { } name)
                {
                    MacAppKitInterop.TrySetProcessName(name);
                }
            })
            .LogToTrace();

    /// <summary>
    /// Writes one event as a JSON line on stdout. Callable from any thread.
    /// </summary>
    public static void EmitEventStatic(AuthBrokerEvent evt)
    {
        var line = JsonSerializer.Serialize(evt, AuthBrokerJson.Options);
        lock (EmitLock)
        {
            Console.Out.WriteLine(line);
            Console.Out.Flush();
        }
    }

    /// <summary>
    /// When the host dies, the broker is handed to another parent: it then ends at once, with no
    /// result, since no one is left to read it.
    /// </summary>
    private static void WatchParentProcess()
    {
        var parentId = MacAppKitInterop.GetParentProcessId();
        parentWatch = new Timer(
            _ =>
            {
                if (MacAppKitInterop.GetParentProcessId() != parentId)
                {
                    Environment.Exit(AuthBrokerExitCodes.KilledByParent);
                }
            },
            null,
            TimeSpan.FromSeconds(1),
            TimeSpan.FromSeconds(1));
    }
}
