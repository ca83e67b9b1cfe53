/*
 * Starts Sparkle's update check and brings its window to the front. Calls are coalesced through an
 * atomic flag, and the work runs on the main thread, where a repeating timer polls the app's
 * windows until one looks like an update window or the attempt limit is reached. A short timer set
 * in finally clears the flag, so a new request is accepted after that delay even if the search is
 * still running.
 */
using AppKit;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Resources;
using System;
using System.Linq;
using System.Threading;
using Daldevel.Sparkle;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Windows;

namespace Client.Helpers;

internal static class SparkleHelpers
{
    /// <summary>
    /// 1 while a request is in progress, 0 otherwise; changed only through Interlocked.
    /// </summary>
    private static int isRunning;

    public static void ShowOrFocusSparkleUpdateUI()
    {
        // single-flight
        if (Interlocked.Exchange(ref isRunning, 1) == 1)
            return;

        NSApplication.SharedApplication.InvokeOnMainThread(() =>
        {
            try
            {
                var app = NSApplication.SharedApplication;

                // Kick Sparkle.
                SUUpdater.SharedUpdater.CheckForUpdates(app);

                // Bring ourselves forward regardless of focus state.
                NSRunningApplication.CurrentApplication?.Activate(NSApplicationActivationOptions.ActivateAllWindows | NSApplicationActivationOptions.ActivateIgnoringOtherApps);

                // Find and focus the Sparkle window deterministically.
                const int maxAttempts = 15; // ~1.5s
                // Counts the immediate try as well, so 15 attempts are one direct call plus 14
                // timer ticks, about 1.4 seconds at 0.10 s apart.
                int attempts = 0;
                NSTimer timer = null;

                void TryFocusUpdateWindow()
                {
                    attempts++;
                    var windows = app.GetOrderedWindows();
                    // A window matches if its class name starts with SU or SPU, or if its title
                    // contains Update in any case.
                    var w = windows.FirstOrDefault(x =>
                        (x.Class?.Name?.StartsWith("SU", StringComparison.Ordinal) ?? false) ||
                        (x.Class?.Name?.StartsWith("SPU", StringComparison.Ordinal) ?? false) ||
                        x.Title?.IndexOf("Update", StringComparison.OrdinalIgnoreCase) >= 0);

                    if (w is not null)
                    {
                        // For a sheet, the parent window is raised first so the sheet is visible.
                        if (w.SheetParent != null)
                        {
                            w.SheetParent.MakeKeyAndOrderFront(null);
                        }

                        w.OrderFrontRegardless();
                        w.MakeKeyAndOrderFront(null);
                        NSRunningApplication.CurrentApplication?.Activate(NSApplicationActivationOptions.ActivateAllWindows | NSApplicationActivationOptions.ActivateIgnoringOtherApps);
                        timer?.Invalidate();
                    }
                    else if (attempts >= maxAttempts)
                    {
                        timer?.Invalidate();
                    }
                }

                // The timer is assigned before the first direct call, so a match on that call can
                // already stop it.
                timer = NSTimer.CreateRepeatingScheduledTimer(0.10, _ => TryFocusUpdateWindow());
                timer.Tolerance = 0.05;

                // Try once immediately too.
                TryFocusUpdateWindow();
            }
            finally
            {
                // Small guard window so repeated requests coalesce.
                NSTimer.CreateScheduledTimer(0.20, _ => Interlocked.Exchange(ref isRunning, 0));
            }
        });
    }
}
