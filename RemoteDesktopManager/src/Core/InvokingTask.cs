using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Core
{
    /// <summary>
    /// Runs a job on a worker thread while the thread that started it carries out what the job hands
    /// back with InvokeAndWait, so a background sign-in can show its dialogs on the caller's thread.
    /// One instance serves one RunAndWait.
    /// </summary>
    public class InvokingTask
    {
        private readonly BlockingCollection<Action> invocations = new BlockingCollection<Action>();
        private int ownerThreadId = -1;

        /// <summary>
        /// Runs the job on a worker thread and, until it ends, runs on this thread the actions it
        /// hands back; an exception of the job is thrown here.
        /// </summary>
        public void RunAndWait(Action job)
        {
            ownerThreadId = Environment.CurrentManagedThreadId;
            var worker = Task.Run(() =>
            {
                try
                {
                    job();
                }
                finally
                {
                    invocations.CompleteAdding();
                }
            });

            foreach (var invocation in invocations.GetConsumingEnumerable())
                invocation();

            worker.GetAwaiter().GetResult();
        }

        public void InvokeAndWait(Action action)
        {
            InvokeAndWait(() =>
            {
                action();
                return true;
            });
        }

        /// <summary>
        /// Runs the function on the thread that called RunAndWait and waits for its result; called from
        /// that thread, or outside RunAndWait, it runs at once. Its exception is thrown to the caller.
        /// </summary>
        public T InvokeAndWait<T>(Func<T> function)
        {
            if (ownerThreadId == -1 || ownerThreadId == Environment.CurrentManagedThreadId || invocations.IsAddingCompleted)
                return function();

            T result = default;
            ExceptionDispatchInfo error = null;
            using var done = new ManualResetEventSlim();
            invocations.Add(() =>
            {
                try
                {
                    result = function();
                }
                catch (Exception e)
                {
                    error = ExceptionDispatchInfo.Capture(e);
                }
                finally
                {
                    done.Set();
                }
            });

            done.Wait();
            error?.Throw();
            return result;
        }
    }
}
