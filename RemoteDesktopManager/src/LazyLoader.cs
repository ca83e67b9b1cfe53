/*
 * Produces items from a caller-supplied sequence of Lazy values and hands them out through the
 * BatchLoaded event, either one item per event with LoadAllAsync or in BatchSize slices with
 * LoadNextAsync. LoadNext turns the sequence into an array on first use and walks it by moving
 * StartBatchIndex and EndBatchIndex forward, setting EndReached on the last slice. IsLoading
 * guards both entry points, so a call made while work is running returns without doing anything.
 * Events are raised on background threads, so handlers that touch UI must marshal back themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager
{
    public class LazyLoader<T>
    {
        protected const int DEFAULT_BATCH_SIZE = 25;

        public class BatchLoadedEventArgs : EventArgs
        {
            public required IEnumerable<T> Items { get; init; }
        }

        /// <summary>
        /// Filled once from LoadFunc by LoadNext and kept across Reset, so later batches reuse the
        /// same items without calling LoadFunc again.
        /// </summary>
        Lazy<T>[] loadedLazyItems;

        public event EventHandler<BatchLoadedEventArgs>? BatchLoaded;
        public event EventHandler? Finished;

        /// <summary>
        /// LoadFunc should return a IEnumerable of item to be loaded.
        /// Batches will be managed internally.
        /// </summary>
        public required Func<IEnumerable<Lazy<T>>>? LoadFunc { get; init; }
        public int BatchSize { get; set; } = DEFAULT_BATCH_SIZE;

        public int EndBatchIndex { get; set; }
        public int StartBatchIndex { get; set; }
        public bool EndReached { get; private set; }
        public bool IsLoading { get; private set; }

        public LazyLoader(int batchSize = DEFAULT_BATCH_SIZE)
        {
            BatchSize = batchSize;
            EndBatchIndex = 0;
        }

        /// <summary>
        /// Enumerates LoadFunc afresh and raises one BatchLoaded per item, ignoring the batch
        /// indexes and the cached array. Finished is raised after the work ends even if it threw,
        /// because the AggregateException from Wait is swallowed.
        /// </summary>
        public void LoadAllAsync()
        {
            if (IsLoading)
                return;

            IsLoading = true;

            Thread thread = new Thread((o) =>
            {
                var task = Task.Run(() =>
                {
                    IsLoading = true;
                    try
                    {
                        foreach (var item in LoadFunc!())
                        {
                            var value = item.Value;
                            InvokeBatchLoaded(new BatchLoadedEventArgs() { Items = new[] { value } });
                        }
                    }
                    finally
                    {
                        IsLoading = false;
                    }
                });
                
                try
                {
                    task.Wait();
                }
                catch (AggregateException)
                {
                }
                Finished?.Invoke(this, EventArgs.Empty);
            });
            thread.Start();
        }

        public void LoadNextAsync()
        {
            if (IsLoading)
                return;

            // Set before the task is queued, so a second call made right away returns at the check
            // above.
            IsLoading = true;
            Task.Run(() =>
            {
                IsLoading = true;
                IEnumerable<T>? items;
                try
                {
                    items = LoadNext();
                }
                finally
                {
                    IsLoading = false;
                }
                // Null only when EndReached was already set, in which case neither event is
                // raised; if LoadNext throws, the exception stays inside the unobserved task.
                if (items == null)
                    return;
                InvokeBatchLoaded(new BatchLoadedEventArgs() { Items = items });

                // Finished follows the batch that reached the end, within the same task.
                if (EndReached)
                    Finished?.Invoke(this, EventArgs.Empty);
            });
        }

        protected void InvokeBatchLoaded(BatchLoadedEventArgs items)
        {
            BatchLoaded?.Invoke(this, items);
        }

        protected IEnumerable<T>? LoadNext()
        {
            if (EndReached)
                return null;
            
            if (loadedLazyItems == null)
            {
                loadedLazyItems = LoadFunc!().ToArray();
            }

            StartBatchIndex = EndBatchIndex;
            EndBatchIndex += BatchSize;
       
            // Clamping makes the final slice short: with 60 items and BatchSize 25 the slices are
            // 0 to 25, 25 to 50 and 50 to 60, and the third one sets EndReached. With no items,
            // the first call returns an empty array and sets EndReached at once.
            EndBatchIndex = Math.Min(EndBatchIndex, loadedLazyItems.Length);

            if (EndBatchIndex == loadedLazyItems.Length)
                EndReached = true;

            // Reading Value runs each Lazy factory when its batch is loaded, and ToArray hands
            // handlers values that are already computed.
            return loadedLazyItems[StartBatchIndex..EndBatchIndex].Select(item => item.Value).ToArray();
        }

        /// <summary>
        /// Rewinds so the next LoadNextAsync starts again at index 0; IsLoading is left unchanged.
        /// </summary>
        public void Reset()
        {
            EndBatchIndex = 0;
            StartBatchIndex = 0;
            EndReached = false;
        }
    }
}
