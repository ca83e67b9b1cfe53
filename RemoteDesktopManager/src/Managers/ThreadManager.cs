/*
 * Routes work between the thread pool and a main thread reached through a registered IThreadTool,
 * and runs delayed actions from a shared timer. Push queues a PushAction under pushActionsLock and
 * makes sure a 25 ms System.Timers.Timer is running. On each tick, the timer removes the actions
 * whose delay has passed and hands them to Invoke. Invoke and InvokeAndReturn run the action
 * inline when already on the main thread and not forced; otherwise they go through the tool, so
 * RegisterTool must run before any call that reads threadTool. RefreshConnections combines these:
 * it fetches connections on the pool and updates the view back on the main thread.
 */
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ThreadManager
    {
        #region Inner classes

        /// <summary>
        /// Pairs an action with the UTC time it was queued; the timer polls Ready and runs the
        /// action once its delay has passed.
        /// </summary>
        private class PushAction
        {
            private readonly int delay;
            private readonly DateTime createDate;

            public PushAction(Action action, int delay)
            {
                Action = action;
                createDate = DateTime.UtcNow;
                this.delay = delay;
            }

            public Action Action { get; private set; }

            /// <summary>
            /// The comparison is strictly greater than. With delay 100 the action is ready only
            /// after more than 100 ms, and it runs on the first timer tick after that, so up to
            /// about 125 ms with the 25 ms step.
            /// </summary>
            public bool Ready => (DateTime.UtcNow - createDate).TotalMilliseconds > delay;
        }

        #endregion

        #region Constants

        /// <summary>
        /// Ready is only checked on ticks, so this step is also the largest extra wait added on top
        /// of a push delay.
        /// </summary>
        private const int TIMER_INTERVAL_STEP = 25; // 25ms is a good ratio compromise between memory and cpu usage => 40Hz

        #endregion

        #region Properties

        /// <summary>
        /// Non-null while FetchConnections is loading; a second fetch that finds it set returns at
        /// once instead of loading in parallel.
        /// </summary>
        private static string backgroundRefreshDataSource;
        private static System.Timers.Timer pushTimer = new System.Timers.Timer();
        /// <summary>
        /// Shared by Push callers and the timer's thread; every access in this class goes through
        /// pushActionsLock.
        /// </summary>
        private static readonly List<PushAction> pushActions = new List<PushAction>();
        private static readonly object pushActionsLock = new object();

        private static IThreadTool threadTool;

        #endregion

        /// <summary>
        /// When the timer is not running, attaches PushTimer_Elapsed, sets the 25 ms interval and
        /// starts it. Once it is running, every path through the lock returns, so later calls leave
        /// it as is. Ticks that find nothing ready simply return early.
        /// </summary>
        private static void EnsureTimerInitialized()
        {
            if (pushTimer.Enabled)
            {
                lock (pushActionsLock)
                {
                    if (pushActions.Count < 1)
                        return;

                    if (pushTimer.Enabled)
                        return;
                    if (!pushTimer.Enabled)
                    {
                        pushTimer.Start();
                        return;
                    }
                    else
                    {
                        pushTimer.Elapsed -= PushTimer_Elapsed;
                        pushTimer.Dispose();
                        pushTimer = new System.Timers.Timer();
                    }
                }
            }

            pushTimer.Elapsed += PushTimer_Elapsed;
            pushTimer.Interval = TIMER_INTERVAL_STEP;
            pushTimer.Start();
        }

        /// <summary>
        /// System.Timers.Timer raises this on a pool thread. Ready actions are picked and removed
        /// in one locked step, so each one runs once. They are then invoked outside the lock, so an
        /// action may call Push again without waiting on this tick.
        /// </summary>
        private static void PushTimer_Elapsed(object sender, EventArgs e)
        {
            PushAction[] readyActions;

            lock (pushActionsLock)
            {
                readyActions = pushActions.Where(a => a.Ready).ToArray(); // Cache

                readyActions.ForEach(a => pushActions.Remove(a));
            }

            if (readyActions.IsNullOrEmpty())
                return;

            foreach(var action in readyActions)
            {
                // With propagateException left false, Invoke logs an action's exception instead of
                // throwing it, so one failing action does not stop the rest.
                Invoke(action.Action);
            }
        }

        /// <summary>
        /// ConfigureAwait(true) resumes on the captured synchronization context, so completed runs
        /// on the caller's context when there is one and on a pool thread otherwise. If task
        /// throws, completed is skipped, and because the method is async void, the exception is
        /// raised on that context instead of being returned to the caller.
        /// </summary>
        public static async void Execute(Action task, Action completed)
        {
            await Task.Run(task).ConfigureAwait(true);
            completed();
        }

        /// <summary>
        /// Fire and forget on the thread pool: any exception is logged at debug level and not
        /// rethrown, so the caller gets no signal of failure.
        /// </summary>
        public static void Execute(Action action)
        {
            ThreadPool.QueueUserWorkItem(state => {
                try
                {
                    action.Invoke();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }
            });
        }

        /// <summary>
        /// This QueueUserWorkItem overload passes a null state, so callback always receives null;
        /// failures go to LogSilentError.
        /// </summary>
        public static void ExecuteInBackground(WaitCallback callback)
        {
            ThreadPool.QueueUserWorkItem(state => {
                try
                {
                    callback.Invoke(state);
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                }
            });
        }

        /// <summary>
        /// Invokes an action after a certain delay, if this method is called many times, the function is executed only once.
        /// When the next push timeout is reached.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="delay"></param>
        /// <summary>
        /// As Push(action); the origin only tells where the call comes from.
        /// </summary>
        public static void Push(Action action, PushThreadOrigin origin)
        {
            // The origin is dropped and the default 100 ms delay applies.
            Push(action);
        }

        /// <summary>
        /// Each call adds its own entry with no check for an equal action already queued, so three
        /// calls run the action three times. The timer is started before the entry is added; a tick
        /// in between only finds nothing ready.
        /// </summary>
        public static void Push(Action action, int delay = 100)
        {
            EnsureTimerInitialized();

            var newAction = new PushAction(action, delay);

            lock (pushActionsLock)
            {
                pushActions.Add(newAction);
            }
        }

        /// <summary>
        /// Prompting is allowed only on the main thread, as reported by the registered tool.
        /// </summary>
        public static bool CanPromptFromCurrentThread => IsMainThread;

        public static bool IsMainThread => threadTool.IsMain;

        /// <summary>
        /// Null actions are ignored. On the main thread without force, the action starts as an
        /// asynchronous delegate call instead of running inline, so the catch only sees failures in
        /// starting it. Otherwise it goes through the tool's begin-invoke path inside a wrapper
        /// that logs its own exceptions, so that branch throws nothing from the action.
        /// </summary>
        public static void BeginInvoke(Action action, bool force = false, bool propagateException = false)
        {
            if (action == null)
                return;

            if (threadTool.IsMain && !force)
            {
                try
                {
                    action.BeginInvoke(null, null);
                }
                catch (Exception e)
                {
                    if (propagateException)
                        throw;

                    LogManager.LogSilentError(e);
                }
            }
            else
            {
                Exception propagatedException = null;

                BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        LogManager.LogSilentError(e);
                    }
                }, propagateException);

                if (propagateException && propagatedException != null)
                    throw propagatedException;
            }
        }

        /// <summary>
        /// Does nothing on an offline thread or for a null action. On the main thread without
        /// force, the action runs inline, and propagateException decides whether its exception is
        /// rethrown or logged. Otherwise the wrapper stores the exception caught on the main thread
        /// and it is rethrown here. That only works if the tool has run the action before
        /// DoInvokeOnMainThread returns.
        /// </summary>
        public static void Invoke(Action action, bool force = false, bool propagateException = false)
        {
            if (OfflineManager.IsOfflineThread)
                return;

            if (action == null)
                return;

            if (threadTool.IsMain && !force)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    if (propagateException)
                        throw;

                    LogManager.LogSilentError(e);
                }
            }
            else
            {
                Exception propagatedException = null;

                InvokeOnMainThread(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        if (propagateException)
                            propagatedException = e;
                        else
                            LogManager.LogSilentError(e);
                    }
                }, propagateException);

                if (propagateException && propagatedException != null)
                    throw propagatedException;
            }
        }

        /// <summary>
        /// The lambda writes into a captured local. If Invoke skips the action (offline thread) or
        /// logs its exception, the default is returned, so InvokeAndReturn(() =&gt; 5) gives 0
        /// there.
        /// </summary>
        public static T InvokeAndReturn<T>(Func<T> action, bool force = false, bool propagateException = false)
        {
            T returnValue = default(T);

            Invoke(() => returnValue = action(), force, propagateException);
            return returnValue;
        }

        /// <summary>
        /// Controls are disabled on the caller's thread before the pool work starts. The finally
        /// re-enables them through Invoke even when the fetch throws, and Execute then logs that
        /// exception.
        /// </summary>
        public static void RefreshConnections(bool checkOnline)
        {
            UIManager.FrmMain.DisableSetControlStates();
            Execute(() =>
            {
                try
                {
                    FetchConnections(checkOnline);
                }
                finally
                {
                    Invoke(() => UIManager.FrmMain.EnableSetControlStates(true));
                }
            });
        }

        #region Interfaces / Classes

        /// <summary>
        /// The main-thread bridge supplied through RegisterTool. IsMain tells whether the current
        /// thread is the main one, and the two methods run an action there. Exception capture in
        /// InvokeOnMainThread relies on DoInvokeOnMainThread waiting for the action to finish.
        /// </summary>
        public interface IThreadTool
        {
            bool IsMain { get; }

            void DoInvokeOnMainThread(Action action);
            void DoBeginInvokeOnMainThread(Action action);
        }

        #endregion

        /// <summary>
        /// Replaces any earlier tool. IsMainThread, BeginInvoke and the main-thread paths of Invoke
        /// read it, so it must be set before they run.
        /// </summary>
        public static void RegisterTool(IThreadTool tool)
        {
            threadTool = tool;
        }

        /// <summary>
        /// The first caller stores the data source's IDString as a busy marker, and later callers
        /// return until the finally clears it. When LoadConnections succeeds, the view is told on
        /// the main thread to finish refreshing, with checkOnline passed through.
        /// </summary>
        private static void FetchConnections(bool checkOnline)
        {
            if (backgroundRefreshDataSource == null)
                backgroundRefreshDataSource = ConnectionManager.DataSource.IDString;
            else
                return;

            try
            {
                var engine = ConnectionManager.DataSource.Engine;
                if (ConnectionManager.LoadConnections(ref engine))
                {
                    Invoke(() =>
                    {
                        ((IConnectionSource)UIManager.FrmMain).EndRefreshView(checkOnline);
                    });
                }
            }
            finally
            {
                backgroundRefreshDataSource = null;
            }
        }

        /// <summary>
        /// Wraps the action so its exception is either logged or stored, then rethrows the stored
        /// one after the tool returns. Invoke passes an action that already handles its own
        /// exceptions, so on that path this wrapper has nothing to catch.
        /// </summary>
        private static void InvokeOnMainThread(Action action, bool propagateException)
        {
            Exception propagatedException = null;

            threadTool.DoInvokeOnMainThread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    if (propagateException)
                        propagatedException = e;
                    else
                        LogManager.LogSilentError(e);
                }
            });

            if (propagateException && propagatedException != null)
                throw propagatedException;
        }

        /// <summary>
        /// Same capture pattern for the asynchronous path: a stored exception can be rethrown only
        /// if the tool ran the action before returning. The wrapper from BeginInvoke already logs
        /// its own exceptions.
        /// </summary>
        private static void BeginInvokeOnMainThread(Action action, bool propagateException)
        {
            Exception propagatedException = null;

            threadTool.DoBeginInvokeOnMainThread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    if (propagateException)
                        propagatedException = e;
                    else
                        LogManager.LogSilentError(e);
                }
            });

            if (propagateException && propagatedException != null)
                throw propagatedException;
        }
    }
}
