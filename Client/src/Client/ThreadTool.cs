using System;
using System.Threading;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client
{
    /// <summary>
    /// ThreadManager's main-thread tool on Linux: GTK's main thread (the one that creates the tool, before the main
    /// loop runs), reached through Gtk.Application.Invoke.
    /// </summary>
    public class ThreadTool : ThreadManager.IThreadTool
    {
        private readonly int mainThreadId = Environment.CurrentManagedThreadId;

        public bool IsMain => Environment.CurrentManagedThreadId == mainThreadId;

        /// <summary>
        /// Runs the action on the main thread and returns once it has run (at once when called there).
        /// </summary>
        public void DoInvokeOnMainThread(Action action)
        {
            if (IsMain)
            {
                action();
                return;
            }

            using var done = new ManualResetEventSlim();
            Exception error = null;

            Gtk.Application.Invoke((_, _) =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
                finally
                {
                    done.Set();
                }
            });

            done.Wait();

            if (error != null)
            {
                throw error;
            }
        }

        public void DoBeginInvokeOnMainThread(Action action) => Gtk.Application.Invoke((_, _) => action());
    }
}
