using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Unbounded first-in first-out queue whose readers wait asynchronously until an item is
    /// enqueued. Writers never block.
    /// </summary>
    internal class AsyncFifo<T>
    {
        private readonly Queue<T> items = new();

        private readonly Queue<TaskCompletionSource<T>> waiters = new();

        private readonly Lock mutex = new();

        public int Count
        {
            get
            {
                using Lock.Scope scope = this.mutex.EnterScope();
                return this.items.Count;
            }
        }

        /// <summary>
        /// Hands the item to the oldest waiting reader and returns true, or keeps it for the next
        /// reader and returns false.
        /// </summary>
        public bool Enqueue(T item)
        {
            while (true)
            {
                TaskCompletionSource<T> waiter;
                using (this.mutex.EnterScope())
                {
                    if (this.waiters.Count == 0)
                    {
                        this.items.Enqueue(item);
                        return false;
                    }

                    waiter = this.waiters.Dequeue();
                }

                // A waiter cancelled in the meantime refuses the item; the next one gets it.
                if (waiter.TrySetResult(item))
                {
                    return true;
                }
            }
        }

        public async Task<T> DequeueAsync(CancellationToken token = default)
        {
            TaskCompletionSource<T> waiter;
            using (this.mutex.EnterScope())
            {
                if (this.items.Count > 0)
                {
                    return this.items.Dequeue();
                }

                token.ThrowIfCancellationRequested();
                waiter = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
                this.waiters.Enqueue(waiter);
            }

            using (token.Register(() => waiter.TrySetCanceled(token)))
            {
                return await waiter.Task.ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Waits for at least one item, then returns the newest and drops the older ones.
        /// </summary>
        public async Task<T> DequeueLastAsync(CancellationToken token = default)
        {
            T item = await this.DequeueAsync(token).ConfigureAwait(false);
            foreach (T newer in this.DequeAll())
            {
                item = newer;
            }

            return item;
        }

        public bool TryDequeue(out T item)
        {
            using Lock.Scope scope = this.mutex.EnterScope();
            return this.items.TryDequeue(out item);
        }

        /// <summary>
        /// Removes and returns every queued item, oldest first.
        /// </summary>
        public T[] DequeAll()
        {
            using Lock.Scope scope = this.mutex.EnterScope();
            T[] all = this.items.ToArray();
            this.items.Clear();
            return all;
        }
    }
}
