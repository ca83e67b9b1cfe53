/*
 * Shows one splash window at a time and closes it once UIManager reports ready. ShowSplashScreen
 * stores the new window in the shared static field and starts a background thread that checks
 * every 100 ms. When UIManager.Ready becomes true or the field is cleared, that thread calls
 * HideSplashScreen, which disposes the window and sets the field back to null. Both public methods
 * run their work through ThreadManager.Invoke.
 */
using Client.Windows;
using System;
using System.Threading;
using Gtk;

#nullable enable
namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class SplashScreenManager
    {
        private static Gtk.Window? splashWindow = null;

        /// <summary>
        /// True from the moment ShowSplashScreen creates the window until HideSplashScreen clears
        /// the field.
        /// </summary>
        public static bool IsSplashScreenVisible => splashWindow is not null;
            
        public static void HideSplashScreen()
        {
            ThreadManager.Invoke(() =>
            {
                if (splashWindow is null)
                {
                    return;
                }

                lock (splashWindow)
                {
                    splashWindow.Dispose();
                    splashWindow = null;
                }
            });
        }
            
        public static void ShowSplashScreen(Gtk.Window parent)
        {
            ThreadManager.Invoke(() =>
            {
                // A call made while a splash is already open does nothing.
                if (splashWindow is not null)
                {
                    return;
                }

                lock (splashWindow = new SplashScreenWindow(parent))
                {
                    new Thread(OnShowSplashScreen)
                    {
                        // As a background thread, a splash that is still waiting does not keep the
                        // process alive on exit.
                        IsBackground = true
                    }.Start();
                    
                    splashWindow.Show();
                }
            });
        }

        private static void OnShowSplashScreen()
        {
            try
            {
                try
                {
                    while (!UIManager.Ready && splashWindow is not null)
                    {
                        Thread.Sleep(100);
                    }
                }
                finally
                {
                    // The finally block hides the splash even if the wait loop throws.
                    // HideSplashScreen returns early when the field is already null.
                    HideSplashScreen();
                }
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e, false, true);
            }
        }
    }
}
