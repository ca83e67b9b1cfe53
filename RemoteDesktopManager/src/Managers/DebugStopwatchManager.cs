/*
 * Hands out DebugStopwatch instances and keeps a list of the open ones for each thread, in
 * creation order, so each new stopwatch is indented one level deeper than those still open. Create
 * checks the application's profiling switch and level and returns an inert stopwatch when either
 * is off. Otherwise it subscribes Remove to the stopwatch's Disposing event, so disposing the
 * stopwatch takes it off the list. Suspend and Resume pause and restart the open stopwatches of
 * the current thread, and IndentMessage lines other debug text up beneath the innermost one.
 * Output from any thread other than the one that first used this class is prefixed with its
 * managed thread id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class DebugStopwatchManager
    {
        private static readonly Dictionary<Thread, List<DebugStopwatch>> _stopwatchByThread = new Dictionary<Thread, List<DebugStopwatch>>();
        /// <summary>
        /// Set when the class's static fields are initialized, so it holds whichever thread first
        /// touches this class.
        /// </summary>
        private static readonly Thread _mainThread = Thread.CurrentThread;

        public static bool IsProfilingEnabled
        {
            get
            {
                if (Kernel.ApplicationService != null)
                {
                    return Kernel.ApplicationService.IsProfileEnabled;
                }
                return false;
            }
        }

        /// <summary>
        /// Creates the calling thread's list on first use under the lock; the returned list is then
        /// used outside the lock by that same thread.
        /// </summary>
        private static List<DebugStopwatch> _myStopwatch
        {
            get
            {
                lock (_stopwatchByThread)
                {
                    if (!_stopwatchByThread.ContainsKey(Thread.CurrentThread))
                    {
                        _stopwatchByThread.Add(Thread.CurrentThread, new List<DebugStopwatch>());
                    }

                    return _stopwatchByThread[Thread.CurrentThread];
                }
            }
        }

        public static string AppendThreadId(string message)
        {
            // Example: on thread 7, 'x' becomes 'Thread 7 : x'; main-thread messages pass through
            // unchanged.
            if (Thread.CurrentThread == _mainThread)
            {
                return message;
            }

            return string.Format("Thread {0} : {1}", Thread.CurrentThread.ManagedThreadId, message);
        }

        /// <summary>
        /// Without a name, the calling member's name is used; a prefix is put before the name.
        /// </summary>
        public static DebugStopwatch Create([CallerMemberName] string name = null, bool start = true, ProfilerLevel level = ProfilerLevel.Debug,
            bool writeStartMessage = false, bool showRunCount = false, string prefix = null)
        {
            if (!IsProfilingEnabled)
            {
                return new DebugStopwatch();
            }

            if (!CanProfile(level))
            {
                return new DebugStopwatch();
            }

            var myStopwatches = _myStopwatch;
            // count is the nesting depth: with two stopwatches open, the new one gets Indent 2.
            // The innermost open stopwatch prints its start line first, so nested lines appear
            // below it.
            int count = myStopwatches.Count;
            if (count > 0)
            {
                myStopwatches[count - 1].WriteStartMessage();
            }

            // A null prefix concatenates as an empty string, so the name is used alone.
            DebugStopwatch watch = new DebugStopwatch(prefix + name, writeStartMessage, start, count, null, showRunCount);
            watch.Disposing += Remove;
            myStopwatches.Add(watch);
            return watch;
        }

        /// <summary>
        /// Child stopwatches are neither added to the thread list nor wired to Remove, so they do
        /// not shift indentation for later Create calls. Their indent is one past the parent's, and
        /// by default they do not start until Run is called.
        /// </summary>
        public static DebugStopwatch Create(string name, DebugStopwatch parent, bool start = false, bool showRunCount = false, ProfilerLevel level = ProfilerLevel.Debug)
        {
            if (parent == null)
            {
                // Without a parent the call falls back to the top-level Create, passing only name,
                // start and level.
                return Create(name, start, level);
            }

            if (!CanProfile(level))
            {
                return new DebugStopwatch();
            }

            parent.WriteStartMessage();
            return new DebugStopwatch(name, false, start, parent.Indent + 1, parent, showRunCount);
        }

        /// <summary>
        /// Pauses the stopwatch, or with null every open stopwatch of this thread, while the user answers
        /// a prompt, so the wait is not timed.
        /// </summary>
        public static void Suspend(DebugStopwatch stopwatch)
        {
            foreach (var watch in stopwatch != null ? new[] { stopwatch } : _myStopwatch.ToArray())
                watch.Pause();
        }

        /// <summary>
        /// Runs again what Suspend paused.
        /// </summary>
        public static void Resume(DebugStopwatch stopwatch)
        {
            // Run also adds one to each stopwatch's run count, so a resumed stopwatch that shows
            // run counts reports one more run.
            foreach (var watch in stopwatch != null ? new[] { stopwatch } : _myStopwatch.ToArray())
                watch.Run();
        }

        public static string IndentMessage(string message)
        {
            // Null or empty text is returned as it is, without a thread prefix.
            if (string.IsNullOrEmpty(message))
            {
                return message;
            }

            var stopwatches = _myStopwatch;
            // One level deeper than the innermost open stopwatch: an innermost Indent of 1 gives 8
            // spaces, and with none open the result is 4 spaces.
            int indent = ((stopwatches.Count > 0 ? stopwatches[stopwatches.Count - 1].Indent : 0) + 1) * 4;
            return AppendThreadId(new string(' ', indent) + message);
        }

        public static string IndentMessage(string message, object arg0)
        {
            return IndentMessage(string.Format(message, arg0));
        }

        public static string IndentMessage(string message, params object[] args)
        {
            return IndentMessage(string.Format(message, args));
        }

        public static void Remove(DebugStopwatch stopwatch)
        {
            // Reading _myStopwatch can create an empty list for a thread that had none; on
            // non-main threads the check below deletes that entry again.
            var stopwatches = _myStopwatch;

            if (stopwatches.Contains(stopwatch))
            {
                var success = stopwatches.Remove(stopwatch);
            }

            // The main thread's entry is kept. Other threads' entries are deleted once empty, so
            // finished threads do not linger as dictionary keys.
            if (Thread.CurrentThread == _mainThread)
            {
                return;
            }

            if (stopwatches.Count == 0)
            {
                // clean up for dead thread
                lock (_stopwatchByThread)
                {
                    if (_stopwatchByThread.ContainsKey(Thread.CurrentThread))
                    {
                        _stopwatchByThread.Remove(Thread.CurrentThread);
                    }
                }
            }
        }

        private static bool CanProfile(ProfilerLevel level)
        {
            if (Kernel.ApplicationService != null)
            {
                return Kernel.ApplicationService.IsProfileLevel(level);
            }

            return false;
        }
    }
}
