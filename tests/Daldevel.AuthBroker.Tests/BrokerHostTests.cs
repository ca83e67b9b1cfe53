using System.Diagnostics;
using System.Reflection;
using Avalonia;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Daldevel.AuthBroker.Sdk;
using Daldevel.AuthBroker.Views;

[assembly: AvaloniaTestApplication(typeof(Daldevel.AuthBroker.Tests.BrokerHostTests))]

namespace Daldevel.AuthBroker.Tests;

/// <summary>
/// The broker's run: its window's events (what the web view reports) go through the request's hooks
/// into the result and the event lines on stdout.
/// </summary>
public sealed class BrokerHostTests
{
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());

    [AvaloniaFact]
    public void Hooks_AccumulateAndResolve_OnTheNavigationsTheWindowReports()
    {
        var request = new AuthBrokerRequest
        {
            Url = "https://login.example.com/start",
            Hooks =
            [
                new DeclarativeHook
                {
                    Hosts = ["login.example.com"], Pattern = "/mfa", Outcome = AuthBrokerHookOutcomes.Accumulate,
                    Extract = [new HookExtraction { Kind = AuthBrokerExtractionKinds.Url, As = "mfaUrl" }],
                },
                // Subdomain-wide hosts are refused for a success hook.
                new DeclarativeHook
                {
                    Hosts = ["*.example.com"], Pattern = "/done",
                    Extract = [new HookExtraction { Kind = AuthBrokerExtractionKinds.Url, As = "wide" }],
                },
                new DeclarativeHook
                {
                    Hosts = ["login.example.com"], Pattern = "/done",
                    Extract =
                    [
                        new HookExtraction { Kind = AuthBrokerExtractionKinds.Url, As = "doneUrl" },
                        new HookExtraction { Kind = AuthBrokerExtractionKinds.CookiePresent, Name = "session", As = "cookie" },
                    ],
                },
            ],
        };
        var (host, window) = Start(request);

        var lines = CaptureEvents(() =>
        {
            Raise(window, "NavigationCompleted", "https://evil.example.net/done");
            Raise(window, "NavigationCompleted", "https://login.example.com/mfa?step=2");
            Assert.False(host.Result.Ok);
            Raise(window, "NavigationCompleted", "https://login.example.com/done?code=abc#frag");
            Raise(window, "NavigationCompleted", "https://login.example.com/done?code=late");
        });

        Assert.True(host.Result.Ok);
        Assert.Equal(["doneUrl", "mfaUrl"], host.Result.Data!.Keys.Order());
        Assert.Equal("https://login.example.com/done?code=abc#frag", host.Result.Data["doneUrl"].GetString());
        Assert.Equal("https://login.example.com/mfa?step=2", host.Result.Data["mfaUrl"].GetString());
        // Query and fragment never reach the event stream; nothing runs once resolved.
        Assert.Contains("{\"event\":\"navigated\",\"url\":\"https://login.example.com/done?[redacted]#[redacted]\"}", lines);
        Assert.Single(lines, line => line.Contains("login.example.com/done"));
        Assert.Contains(lines, line => line.Contains("evil.example.net is not a declared origin"));
    }

    [AvaloniaFact]
    public void WebMessages_NeedTheLaunchNonce_AndNavigationStartedHooksCanCancel()
    {
        var message = new AuthBrokerRequest
        {
            Url = "https://login.example.com/start",
            MessageNonce = "n0nce",
            Hooks =
            [
                new DeclarativeHook
                {
                    On = AuthBrokerHookTriggers.WebMessage, Hosts = ["login.example.com"], Pattern = "token",
                    Extract = [new HookExtraction { Kind = AuthBrokerExtractionKinds.Message, As = "body" }],
                },
            ],
        };
        var (host, window) = Start(message);
        var lines = CaptureEvents(() =>
        {
            window.WebView.Source = new Uri("https://login.example.com/page");
            Raise(window, "WebMessageReceived", "{\"token\":\"forged\"}");
            Raise(window, "WebMessageReceived", "n0nce|{\"token\":\"t1\"}");
        });
        Assert.Contains(lines, line => line.Contains("web-message rejected"));
        Assert.True(host.Result.Ok);
        Assert.Equal("{\"token\":\"t1\"}", host.Result.Data!["body"].GetString());

        var started = new AuthBrokerRequest
        {
            Url = "https://login.example.com/start",
            Hooks =
            [
                new DeclarativeHook
                {
                    On = AuthBrokerHookTriggers.NavigationStarted, UrlPrefix = "https://login.example.com/cb", CancelNavigation = true,
                    Extract = [new HookExtraction { Kind = AuthBrokerExtractionKinds.Url, As = "redirect" }],
                },
            ],
        };
        (host, window) = Start(started);
        var args = new AuthBrokerNavigationStartingEventArgs(new Uri("https://login.example.com/cb?code=9"));
        CaptureEvents(() => Raise(window, "NavigationStarted", args));
        Assert.True(args.Cancel);
        Assert.Equal("https://login.example.com/cb?code=9", host.Result.Data!["redirect"].GetString());
    }

    [Fact]
    public void Program_RejectsARequestItCannotRead()
    {
        var start = new ProcessStartInfo("dotnet", [Path.Combine(AppContext.BaseDirectory, "Daldevel.AuthBroker.dll")])
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        using var broker = Process.Start(start)!;
        broker.StandardInput.Write("{not json");
        broker.StandardInput.Close();
        var output = broker.StandardOutput.ReadToEnd();
        broker.WaitForExit();

        Assert.Equal(AuthBrokerExitCodes.BadConfig, broker.ExitCode);
        Assert.Equal(
            "{\"event\":\"result\",\"message\":\"The request on stdin could not be read.\",\"ok\":false,\"error\":\"bad-config\"}",
            output.Trim());
    }

    private static (BrokerHost Host, AuthBrokerWindow Window) Start(AuthBrokerRequest request)
    {
        var host = new BrokerHost(request);
        return (host, host.CreateWindow());
    }

    /// <summary>Raises one of the window's events as its web view would.</summary>
    private static void Raise(AuthBrokerWindow window, string name, object args)
    {
        var handler = (Delegate)typeof(AuthBrokerWindow).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(window)!;
        handler.DynamicInvoke(window, args);
        Dispatcher.UIThread.RunJobs();
    }

    private static string[] CaptureEvents(Action action)
    {
        var original = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(original);
        }

        return writer.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
    }
}
