using System;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// A queue that add-ons and the program hand items through: Dequeue waits for an item until the queue
    /// is stopped. BlockingQueue is the program's implementation.
    /// </summary>
    public interface IBlockingQueue<T>
    {
        bool HasItems { get; }

        bool IsStopped { get; }

        event EventHandler<EventArgsGeneric<T>> OnItemChanged;

        T Dequeue();

        bool Enqueue(T item);

        void Stop();
    }
}
