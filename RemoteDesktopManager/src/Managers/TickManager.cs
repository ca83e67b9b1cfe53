/*
 * Keeps a locked list of one-shot and repeating actions driven by an external clock through Tick.
 * Each Tick raises TickCount, runs the due actions from a snapshot of the list, then ticks the
 * embedded view and data source services. A TickAction fires once TickCount reaches its FireTick
 * and is then removed; a RepeatTickAction counts its own ticks and fires every IntervalTick ticks.
 * Each action runs either on the thread pool through ThreadManager.Execute or inline on the
 * ticking thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class TickManager
    {
        public class BaseTickAction
        {
            public Action Action { get; set; }
            public bool ExecuteInThread { get; set; }
        }

        /// <summary>
        /// Counts ticks since its last run. ExecuteTickActions calls IncrementTick before
        /// CanExecute on every Tick, so with IntervalTick 3 the counter goes 1, 2, 3 and the action
        /// fires on the third tick, then again three ticks later.
        /// </summary>
        public class RepeatTickAction : BaseTickAction
        {
            public int IntervalTick { get; set; }
            public string Name { get; set; }

            private int tickCounter;

            /// <summary>
            /// Restarts the count, which pushes the next run a full interval away.
            /// </summary>
            public void Reset()
            {
                tickCounter = 0;
            }

            internal bool CanExecute()
            {
                if (tickCounter >= IntervalTick)
                {
                    tickCounter = 0;
                    return true;
                }

                return false;
            }

            internal void IncrementTick()
            {
                tickCounter++;
            }
        }

        public class TickAction : BaseTickAction
        {
            /// <summary>
            /// An absolute TickCount, not an offset: a value at or below the current count fires on
            /// the next Tick.
            /// </summary>
            public int FireTick { get; set; }
        }

        private static readonly List<BaseTickAction> tickActions = new List<BaseTickAction>();

        public static int TickCount { get; private set; }

        /// <summary>
        /// A tick of zero or less drops the action. The check comes before clamping, so tick 0 with
        /// minTick 5 is still dropped, while tick 2 with minTick 5 fires every 5 ticks.
        /// </summary>
        public static void AddRepeatTickAction(string name, int tick, int minTick, Action action, bool executeInThread = true)
        {
            if (tick <= 0)
                return;

            lock (tickActions)
            {
                if (tick < minTick)
                    tick = minTick;

                var tickAction = new RepeatTickAction() { Name = name, IntervalTick = tick, Action = action, ExecuteInThread = executeInThread };
                tickActions.Add(tickAction);
            }
        }

        public static void AddTickAction(int tick, Action action, bool executeInThread = true)
        {
            lock (tickActions)
            {
                tickActions.Add(new TickAction() { FireTick = tick, Action = action, ExecuteInThread = executeInThread });
            }
        }


        /// <summary>
        /// Null or empty names are ignored, and only the first repeating action with that name is
        /// reset.
        /// </summary>
        public static void ResetTickCounter(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            lock (tickActions)
            {
                foreach (var tickAction in tickActions)
                {
                    if (tickAction is RepeatTickAction repeatTick && repeatTick.Name == name)
                    {
                        repeatTick.Reset();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// If an inline action throws, the exception escapes from here and both service ticks are
        /// skipped for this call.
        /// </summary>
        public static void Tick()
        {
            ++TickCount;
            ExecuteTickActions();
            EmbeddedViewService.Tick();
            DataSourceService.Tick();
        }

        /// <summary>
        /// The list is copied under the lock, so actions can be added or removed while the copy
        /// runs; anything added now waits for the next Tick. A due TickAction is removed before it
        /// runs, so it fires once even if it throws.
        /// </summary>
        private static void ExecuteTickActions()
        {
            BaseTickAction[] executingTickActions = null;

            lock (tickActions)
            {
                if (tickActions.Any())
                    executingTickActions = tickActions.ToArray(); // For cache
            }

            if (executingTickActions != null)
            {
                foreach (var tickAction in executingTickActions)
                {
                    if (tickAction is TickAction ta && ta.FireTick <= TickCount)
                    {
                        lock (tickActions)
                        {
                            tickActions.Remove(tickAction);
                        }

                        // On the pool, ThreadManager.Execute logs failures; inline calls let them
                        // propagate.
                        if (ta.ExecuteInThread)
                            ThreadManager.Execute(ta.Action);
                        else
                            ta.Action();
                    }

                    if (tickAction is RepeatTickAction rta)
                    {
                        rta.IncrementTick();
                        if (rta.CanExecute())
                        {
                            if (rta.ExecuteInThread)
                                ThreadManager.Execute(rta.Action);
                            else
                                rta.Action();
                        }
                    }
                }
            }
        }
    }
}
