using System.Runtime.InteropServices;
using PririLix.IronVnc.Core.Tests;

namespace Daldevel.AuthBroker.Sdk.Tests;

/// <summary>
/// RunAsync against the broker built beside the tests, found through the locator's environment
/// override. The broker's window opens on an Xvnc display; the test closes it as a window manager
/// would, with WM_DELETE_WINDOW.
/// </summary>
public sealed class AuthBrokerClientTests : IDisposable
{
    private static readonly string ManagedBroker = Path.Combine(AppContext.BaseDirectory, "Daldevel.AuthBroker.dll");
    private static readonly string NativeBroker = Path.Combine(AppContext.BaseDirectory, "Daldevel.AuthBroker");
    private readonly string? display = Environment.GetEnvironmentVariable("DISPLAY");
    private readonly List<AuthBrokerEvent> events = new();
    private readonly TaskCompletionSource loaded = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("DISPLAY", this.display);
        Environment.SetEnvironmentVariable(AuthBrokerLocator.EnvironmentVariable, null);
    }

    [Fact]
    public async Task RunAsync_StartsTheLocatedBroker_AndReturnsTheResultItPrints()
    {
        using var xvnc = new XvncServer();
        Environment.SetEnvironmentVariable("DISPLAY", xvnc.Display);
        Environment.SetEnvironmentVariable(AuthBrokerLocator.EnvironmentVariable, ManagedBroker);
        var title = "Sign in " + Guid.NewGuid().ToString("N");

        var run = this.Client(AuthBrokerLocator.FindBrokerPath()!).RunAsync(
            new AuthBrokerRequest { Url = "https://login.example.test/start", Title = title }, TestContext.Current.CancellationToken);
        // Closed only once its first page has loaded (here: failed to): closed while WebKitGTK still
        // navigates, the web view's callbacks are cancelled with the app and the broker aborts (134).
        await this.loaded.Task.WaitAsync(TimeSpan.FromSeconds(60), TestContext.Current.CancellationToken);
        // The window carries the request's title.
        X11.CloseWindow(xvnc.Display, title);
        var result = await run.WaitAsync(TimeSpan.FromSeconds(30), TestContext.Current.CancellationToken);

        Assert.False(result.Ok);
        Assert.Equal(AuthBrokerErrorCodes.UserCancelled, result.Error);
        Assert.Equal("Window closed before any hook matched.", result.Message);
        Assert.Equal(AuthBrokerExitCodes.WindowClosed, result.ExitCode);
        Assert.Contains(this.events, e => e.Event == AuthBrokerEventNames.Result);
        Assert.Contains(this.events, e => e.Message == "broker post-launch signature check: Skipped");
    }

    [Fact]
    public async Task RunAsync_EndsCancelledOrTimedOut_WhenTheBrokerIsStopped()
    {
        using var xvnc = new XvncServer();
        Environment.SetEnvironmentVariable("DISPLAY", xvnc.Display);
        // The native launcher goes through the post-launch process check, which is skipped off macOS.
        using var cancel = new CancellationTokenSource();
        var run = this.Client(NativeBroker).RunAsync(new AuthBrokerRequest { Url = "https://login.example.test/" }, cancel.Token);
        await this.loaded.Task.WaitAsync(TimeSpan.FromSeconds(60), TestContext.Current.CancellationToken);
        cancel.Cancel();
        var cancelled = await run.WaitAsync(TimeSpan.FromSeconds(30), TestContext.Current.CancellationToken);

        Assert.False(cancelled.Ok);
        Assert.Equal(AuthBrokerErrorCodes.UserCancelled, cancelled.Error);
        Assert.Equal("Broker cancelled by caller.", cancelled.Message);
        Assert.Contains(this.events, e => e.Message == "broker post-launch signature check: Skipped");

        var timedOut = await this.Client(NativeBroker).RunAsync(
            new AuthBrokerRequest { Url = "https://login.example.test/", TimeoutSeconds = 3 }, TestContext.Current.CancellationToken);
        Assert.Equal(AuthBrokerErrorCodes.Timeout, timedOut.Error);
        Assert.Equal("Broker timed out after 3 seconds.", timedOut.Message);
    }

    [Fact]
    public async Task RunAsync_ReportsABrokerThatFailsOrCannotStart()
    {
        // With no display the broker's window cannot open and the broker dies before any result.
        Environment.SetEnvironmentVariable("DISPLAY", null);
        var failed = await this.Client(ManagedBroker).RunAsync(
            new AuthBrokerRequest { Url = "https://login.example.test/" }, TestContext.Current.CancellationToken);
        Assert.False(failed.Ok);
        Assert.Equal(AuthBrokerErrorCodes.NavigationError, failed.Error);
        Assert.StartsWith("Broker exited without a result event. stderr: ", failed.Message);
        Assert.Contains("XOpenDisplay", failed.Message);
        Assert.NotEqual(0, failed.ExitCode);

        var missing = await this.Client(Path.Combine(AppContext.BaseDirectory, "no-such-broker")).RunAsync(
            new AuthBrokerRequest(), TestContext.Current.CancellationToken);
        Assert.Equal(AuthBrokerErrorCodes.SpawnFailed, missing.Error);
        Assert.Equal(1, missing.ExitCode);
    }

    [Fact]
    public void FindBrokerPath_TakesAnExistingOverride_AndOtherwiseOnlyABrokerInsideTheHostBundle()
    {
        Environment.SetEnvironmentVariable(AuthBrokerLocator.EnvironmentVariable, NativeBroker);
        Assert.Equal(NativeBroker, AuthBrokerLocator.FindBrokerPath());

        // The broker stands beside the tests, but they run from no .app bundle.
        Environment.SetEnvironmentVariable(AuthBrokerLocator.EnvironmentVariable, NativeBroker + ".missing");
        Assert.Null(AuthBrokerLocator.FindBrokerPath());
    }

    private AuthBrokerClient Client(string path) => new(path, evt =>
    {
        lock (this.events)
        {
            this.events.Add(evt);
        }

        if (evt.Event == AuthBrokerEventNames.Navigated)
        {
            this.loaded.TrySetResult();
        }
    });

    /// <summary>Sends WM_DELETE_WINDOW to the top-level window of that name, through libX11.</summary>
    private static class X11
    {
        private const string Lib = "libX11.so.6";

        public static void CloseWindow(string display, string name)
        {
            var d = XOpenDisplay(display);
            try
            {
                var deadline = DateTime.UtcNow.AddSeconds(20);
                IntPtr window;
                while ((window = Find(d, name)) == IntPtr.Zero)
                {
                    Assert.True(DateTime.UtcNow < deadline, "no window named " + name);
                    Thread.Sleep(100);
                }

                var message = new XClientMessageEvent
                {
                    Type = 33, // ClientMessage
                    Window = window,
                    MessageType = XInternAtom(d, "WM_PROTOCOLS", false),
                    Format = 32,
                    Data0 = XInternAtom(d, "WM_DELETE_WINDOW", false),
                };
                XSendEvent(d, window, false, IntPtr.Zero, ref message);
                XFlush(d);
            }
            finally
            {
                XCloseDisplay(d);
            }
        }

        private static IntPtr Find(IntPtr d, string name)
        {
            XQueryTree(d, XDefaultRootWindow(d), out _, out _, out var children, out var count);
            try
            {
                for (var i = 0; i < count; i++)
                {
                    var child = Marshal.ReadIntPtr(children, i * IntPtr.Size);
                    if (XFetchName(d, child, out var text) != 0 && text != IntPtr.Zero)
                    {
                        var found = Marshal.PtrToStringUTF8(text) == name;
                        XFree(text);
                        if (found)
                        {
                            return child;
                        }
                    }
                }

                return IntPtr.Zero;
            }
            finally
            {
                if (children != IntPtr.Zero)
                {
                    XFree(children);
                }
            }
        }

        [StructLayout(LayoutKind.Sequential, Size = 192)]
        private struct XClientMessageEvent
        {
            public int Type;
            public IntPtr Serial;
            public int SendEvent;
            public IntPtr Display;
            public IntPtr Window;
            public IntPtr MessageType;
            public int Format;
            public IntPtr Data0;
        }

        [DllImport(Lib)] private static extern IntPtr XOpenDisplay(string name);
        [DllImport(Lib)] private static extern int XCloseDisplay(IntPtr display);
        [DllImport(Lib)] private static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport(Lib)] private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport(Lib)] private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);
        [DllImport(Lib)] private static extern int XFetchName(IntPtr display, IntPtr window, out IntPtr name);
        [DllImport(Lib)] private static extern int XFree(IntPtr data);
        [DllImport(Lib)] private static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, ref XClientMessageEvent e);
        [DllImport(Lib)] private static extern int XFlush(IntPtr display);
    }
}
