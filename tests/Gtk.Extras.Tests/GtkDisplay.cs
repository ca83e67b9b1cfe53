using System.Diagnostics;
using System.Runtime.InteropServices;
using Gtk;

[assembly: AssemblyFixture(typeof(Gtk.Extras.Tests.GtkDisplay))]

namespace Gtk.Extras.Tests;

/// <summary>
/// A private Xvfb display (Debian's xvfb) and a thread that owns GTK and runs its main loop: tests hand their
/// GTK work to that thread with Run, and wait there for signals while the loop runs.
/// </summary>
public sealed class GtkDisplay : IDisposable
{
    private readonly Process server;
    private readonly Thread thread;

    public GtkDisplay()
    {
        // Xvfb picks a free display and writes its number to stdout (-displayfd 1) once it accepts clients.
        server = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -screen 0 1280x1024x24 -nolisten tcp") { RedirectStandardOutput = true });
        var display = server.StandardOutput.ReadLine() ?? throw new InvalidOperationException("Xvfb did not start");
        setenv("DISPLAY", ":" + display, 1);
        setenv("NO_AT_BRIDGE", "1", 1);

        using var ready = new ManualResetEventSlim();
        thread = new Thread(() =>
        {
            GtkExtras.Init();
            Application.Init();
            ready.Set();
            Application.Run();
        }) { IsBackground = true, Name = "GTK" };
        thread.Start();
        ready.Wait();
    }

    /// <summary>Runs the function on the GTK thread and returns its result.</summary>
    public T Run<T>(Func<T> function)
    {
        if (Thread.CurrentThread == thread) return function();
        var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Application.Invoke((_, _) =>
        {
            try { result.SetResult(function()); }
            catch (Exception e) { result.SetException(e); }
        });
        return result.Task.WaitAsync(TimeSpan.FromSeconds(10)).GetAwaiter().GetResult();
    }

    public void Run(System.Action action) => Run(() => { action(); return 0; });

    /// <summary>Shows the widget in a toplevel window.</summary>
    public Window Show(Widget child) => Run(() =>
    {
        var window = new Window("test") { DefaultWidth = 400, DefaultHeight = 300 };
        window.Add(child);
        window.ShowAll();
        return window;
    });

    /// <summary>Lets the main loop handle what is pending (mapping, drawing, timers that are due).</summary>
    public void Settle(int milliseconds = 100)
    {
        Thread.Sleep(milliseconds);
        Run(() => 0);
    }

    // GTK reads the native environment, which Environment.SetEnvironmentVariable leaves alone.
    [DllImport("libc")] private static extern int setenv(string name, string value, int overwrite);
    [DllImport("libc")] private static extern int kill(int pid, int signal);

    public void Dispose()
    {
        // GDK exits the process when its X server goes away under a running loop: the loop ends first.
        try { Run(Application.Quit); thread.Join(TimeSpan.FromSeconds(10)); }
        finally
        {
            kill(server.Id, 15); // SIGTERM: Xvfb removes its lock and socket
            server.WaitForExit();
        }
        server.Dispose();
    }
}
