/*
 * A thread-safe first-in, first-out queue whose Dequeue blocks until an item arrives or the queue
 * is stopped. Every access to the inner Queue<T> locks on that same object, which is also the
 * Monitor used for waiting and pulsing. Enqueue pulses one waiting consumer. Stop sets the stopped
 * flag and pulses all waiters, so each blocked Dequeue returns default(T). Once stopped, Enqueue
 * refuses items and Dequeue returns default(T) even if items remain. OnItemChanged is raised
 * inside the lock for each item, once when it is enqueued and once when it is dequeued.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class BlockingQueue<T> : IBlockingQueue<T>
    {
        private readonly Queue<T> _queue = new Queue<T>();
        /// <summary>
        /// Volatile so that the unlocked early checks see a Stop made on another thread; it is only
        /// ever set inside the lock.
        /// </summary>
        private volatile bool _stopped;

        public int Count
        {
            get
            {
                lock (this._queue)
                {
                    return this._queue.Count;
                }
            }
        }

        public bool HasItems
        {
            get
            {
                lock (this._queue)
                {
                    return this._queue.Count > 0;
                }
            }
        }

        public bool IsStopped
        {
            get
            {
                if (this._stopped)
                    return true;
                lock (this._queue)
                {
                    return this._stopped;
                }
            }
        }

        public T Dequeue()
        {
            if (this._stopped)
                return default(T);

            T result;
            lock (this._queue)
            {
                if (this._stopped)
                    return default(T);
                // The loop rechecks the count after every wake-up, and a stop that happens during
                // the wait ends the call with default(T).
                while (this._queue.Count == 0)
                {
                    Monitor.Wait(this._queue);
                    if (this._stopped)
                        return default(T);
                }

                result = this._queue.Dequeue();
                this.EventItemChanged(result);
            }
            return result;
        }

        public bool Enqueue(T item)
        {
            if (this._stopped)
                return false;

            lock (this._queue)
            {
                if (this._stopped)
                    return false;
                this.EventItemChanged(item);
                this._queue.Enqueue(item);
                Monitor.Pulse(this._queue);
            }
            return true;
        }

        public event EventHandler<EventArgsGeneric<T>> OnItemChanged;

        public void Stop()
        {
            if (this._stopped)
                return;

            lock (this._queue)
            {
                if (this._stopped)
                    return;

                this._stopped = true;
                Monitor.PulseAll(this._queue);
            }
        }

        private void EventItemChanged(T item)
        {
            if (this.OnItemChanged == null)
                return;
            EventArgsGeneric<T> eventArgsGeneric = new EventArgsGeneric<T>(item);
            this.OnItemChanged(this, eventArgsGeneric);
        }
    }
}
