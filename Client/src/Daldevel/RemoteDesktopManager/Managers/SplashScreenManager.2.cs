/*
 * Shows and hides at most one splash window, kept in a static field, with both actions run through
 * ThreadManager.Invoke. Showing also starts a background thread that polls every 100 ms until
 * UIManager.Ready turns true or the window is gone, then hides the window. Any exception on that
 * thread is logged instead of escaping.
 */
using System;
using System.Threading;
using Client;
using Client.Windows;
using Gtk;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class SplashScreenManager
    {
        private static Window splashWindow;

        /// <summary>
        /// True only while the field holds a window, which is not the same as GTK visibility.
        /// </summary>
        public static bool IsSplashScreenVisible => splashWindow != null;

        public static void HideSplashScreen()
        {
            ThreadManager.Invoke(() =>
            {
                if (splashWindow == null)
                {
                    return;
                }

                lock (splashWindow)
                {
                    // GtkSharp 3.1.2's Dispose only drops the managed reference: the window is destroyed to close it.
                    splashWindow.Destroy();
                    splashWindow.Dispose();
                    // Clearing the field stops the polling loop in OnShowSplashScreen and lets the
                    // next ShowSplashScreen call create a new window.
                    splashWindow = null;
                }
            });
        }

        public static void ShowSplashScreen(Window parent)
        {
            ThreadManager.Invoke(() =>
            {
                // A second call while a window exists is ignored, so at most one splash window and
                // one polling thread exist at a time.
                if (splashWindow != null)
                {
                    return;
                }

                var newSplashWindow = new SplashScreenWindow(parent);

                // The field is set before the thread starts, so the loop's splashWindow != null
                // check holds on its first pass.
                splashWindow = newSplashWindow;

                lock (newSplashWindow)
                {
                    new Thread(OnShowSplashScreen)
                    {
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
                    // The loop ends either when the UI reports ready or when HideSplashScreen has
                    // already cleared the window elsewhere.
                    while (!UIManager.Ready && splashWindow != null)
                    {
                        Thread.Sleep(100);
                    }
                }
                finally
                {
                    // Runs even if the wait throws; if the window is already gone,
                    // HideSplashScreen just returns.
                    HideSplashScreen();
                }
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
            }
        }
    }
}
