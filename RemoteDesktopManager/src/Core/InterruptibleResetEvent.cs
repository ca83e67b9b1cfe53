using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Core
{
    /// <summary>
    /// A reset event whose waiter can be interrupted: while a thread waits in WaitOne, another thread can
    /// hand it an action (a prompt) through Interrupt; the waiter runs it, the caller of Interrupt gets
    /// control back once it has run, and the time it took doesn't count against the wait's timeout.
    /// </summary>
    public class InterruptibleResetEvent
    {
        private readonly object gate = new object();
        private readonly Queue<(Action Action, ManualResetEventSlim Done)> actions = new Queue<(Action, ManualResetEventSlim)>();
        private bool isSet;
        private bool isWaiting;

        public void Set()
        {
            lock (this.gate)
            {
                this.isSet = true;
                Monitor.PulseAll(this.gate);
            }
        }

        /// <summary>Waits until Set is called or the timeout ends; false on timeout.</summary>
        public bool WaitOne(int millisecondsTimeout)
        {
            var remaining = TimeSpan.FromMilliseconds(millisecondsTimeout);
            var clock = Stopwatch.StartNew();
            lock (this.gate)
            {
                this.isWaiting = true;
                try
                {
                    while (!this.isSet)
                    {
                        if (this.actions.Count > 0)
                        {
                            var (action, done) = this.actions.Dequeue();
                            var elapsed = clock.Elapsed;
                            Monitor.Exit(this.gate);
                            try
                            {
                                action();
                            }
                            finally
                            {
                                done.Set();
                                Monitor.Enter(this.gate);
                            }
                            remaining += clock.Elapsed - elapsed;
                            continue;
                        }

                        var left = remaining - clock.Elapsed;
                        if (left <= TimeSpan.Zero)
                            return false;
                        Monitor.Wait(this.gate, left);
                    }
                    return true;
                }
                finally
                {
                    this.isWaiting = false;
                }
            }
        }

        /// <summary>Runs the action on the waiting thread (or here, when nobody waits) and returns once it has run.</summary>
        public void Interrupt(Action action)
        {
            using var done = new ManualResetEventSlim(false);
            lock (this.gate)
            {
                if (!this.isWaiting)
                {
                    done.Set();
                }
                else
                {
                    this.actions.Enqueue((action, done));
                    Monitor.PulseAll(this.gate);
                }
            }

            if (done.IsSet)
                action();
            else
                done.Wait();
        }
    }
}
