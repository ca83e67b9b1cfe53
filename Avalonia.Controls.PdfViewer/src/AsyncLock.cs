/*
 * Provides a single-slot mutual-exclusion lock on top of SemaphoreSlim that callers can take
 * synchronously, with a timeout, or by awaiting. Each acquire path ends in SetHolder, which stores
 * a fresh tag object both in a flow-local slot and in a shared field, so IsHeld is true only in
 * the async flow that set the matching tag. LockAsync polls the semaphore with a zero-timeout
 * Wait; if the lock is taken, it waits on a signal task that Release completes and swaps out, then
 * polls again. WaitAsync instead wraps SemaphoreSlim.WaitAsync directly. Each successful
 * acquisition must be paired with one Release.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

internal sealed class AsyncLock
{
    /// <summary>
    /// Initial and maximum count of one make this a plain mutex with no reentrancy, so acquiring
    /// again from the holding flow blocks or waits.
    /// </summary>
    private readonly SemaphoreSlim _locker = new SemaphoreSlim(1, 1);

    // Records which async flow currently holds the lock
    private readonly AsyncLocal<object?> _lockerTag = new();
    /// <summary>
    /// Shared copy of the current holder's tag; a flow holds the lock only when its flow-local tag
    /// is this same object.
    /// </summary>
    private volatile object? _exclusiveHolder = null;

    // Completed and replaced on every Release() so that pending lock awaiters can retry.
    private TaskCompletionSource<bool> _freedSignal = new TaskCompletionSource<bool>(
        TaskCreationOptions.RunContinuationsAsynchronously);

    /// <summary>
    /// Compares by reference, so a flow whose tag is null, or whose tag belongs to an earlier
    /// acquisition, reports false.
    /// </summary>
    public bool IsHeld
    {
        get
        {
            var currentTag = _lockerTag.Value;
            return currentTag != null && currentTag == _exclusiveHolder;
        }
    }

    public void Acquire()
    {
        _locker.Wait();
        SetHolder();
    }

    /// <summary>
    /// A timeout of zero tests once without blocking. On timeout the holder tag is left unchanged.
    /// </summary>
    public bool TryAcquire(int millisecondsTimeout)
    {
        if (!_locker.Wait(millisecondsTimeout))
        {
            return false;
        }
        SetHolder();
        return true;
    }

    /// <summary>
    /// If the token is cancelled, Wait throws before SetHolder runs, so no tag is recorded.
    /// </summary>
    public void Acquire(CancellationToken cancellationToken)
    {
        _locker.Wait(cancellationToken);
        SetHolder();
    }

    public LockAwaitable LockAsync()
    {
        return new(this);
    }

    /// <summary>
    /// Returns true only when it actually takes the semaphore, so a true result leaves the caller
    /// holding the lock.
    /// </summary>
    private bool CheckIsFree()
    {
        return _locker.Wait(0); // Zero means do not wait
    }

    public WaitAwaitable WaitAsync(CancellationToken cancellationToken = default(CancellationToken))
    {
        return new(this, _locker.WaitAsync(cancellationToken));
    }

    /// <summary>
    /// A new object on every acquisition keeps a tag left over from a previous hold from ever
    /// matching.
    /// </summary>
    private void SetHolder()
    {
        object newTag = new object();

        _lockerTag.Value = newTag;
        _exclusiveHolder = newTag;
    }

    /// <summary>
    /// The tag is cleared before the semaphore is released, so the next holder's SetHolder cannot
    /// be overwritten by this null. Only the releasing flow's local tag is reset.
    /// </summary>
    public void Release()
    {
        _exclusiveHolder = null;
        _lockerTag.Value = null;
        _locker.Release();

        // The old signal is swapped for a new one before it is completed, so awaiters that wake
        // and find the lock taken again wait on the new signal. The pattern always matches, so
        // TrySetResult always runs.
        if (Interlocked.Exchange(
            ref _freedSignal,
            new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously))
            is var existingSignal)
        {
            existingSignal.TrySetResult(true);
        }
    }

    // Below implementation is to support the await keyword
    public readonly struct LockAwaitable
    {
        private readonly AsyncLock _asyncReentrantLock;

        internal LockAwaitable(AsyncLock semaphore)
        {
            _asyncReentrantLock = semaphore;
        }

        public LockAwaiter GetAwaiter()
        {
            return new(_asyncReentrantLock);
        }
    }

    public sealed class LockAwaiter : ICriticalNotifyCompletion
    {
        private readonly AsyncLock _asyncReentrantLock;
        private Task _freed = Task.CompletedTask;

        internal LockAwaiter(AsyncLock semaphore)
        {
            _asyncReentrantLock = semaphore;
        }

        /// <summary>
        /// The signal task is read before the semaphore is polled. A Release that lands between the
        /// failed poll and scheduling completes the task already captured, so the wakeup is not
        /// lost.
        /// </summary>
        public bool IsCompleted
        {
            get
            {
                _freed = _asyncReentrantLock._freedSignal.Task;
                return _asyncReentrantLock.CheckIsFree();
            }
        }

        public void OnCompleted(Action continuation) => UnsafeOnCompleted(continuation);

        public void UnsafeOnCompleted(Action continuation)
        {
            ContinuationRunner closure = new ContinuationRunner();
            closure.awaiter = this;
            closure.continuation = continuation;
            closure.context = SynchronizationContext.Current;
            
            closure.Schedule(_freed);
        }

        /// <summary>
        /// Runs only after IsCompleted or TryRun has taken the semaphore, and records this flow as
        /// the holder.
        /// </summary>
        public void GetResult()
        {
            _asyncReentrantLock.SetHolder();
        }
        
        internal sealed class ContinuationRunner
        {
            public SynchronizationContext? context;
            public LockAwaiter awaiter = null!;
            public Action? continuation;
            public SendOrPostCallback? postCallback;

            internal void Schedule(Task freed)
            {
                // Retry once the lock has been freed; the captured context, if any, runs the retry.
                freed.ContinueWith(
                    OnTaskCompleted, 
                    CancellationToken.None,
                    TaskContinuationOptions.ExecuteSynchronously,
                    TaskScheduler.Default);
            }

            internal void OnTaskCompleted(Task task)
            {
                if(context == null)
                {
                    TryRun();
                    return;
                }
                // The callback delegate is created once and cached, so later retries through the
                // context reuse it.
                context.Post(postCallback ??= RunOnContext, null);
            }

            internal void RunOnContext(object? state)
            {
                TryRun();
            }

            internal void TryRun()
            {
                // Same ordering as IsCompleted: take the current signal first, then poll. If the
                // poll fails, the retry waits on a signal that any later Release will complete.
                var latestFreedTask = awaiter._asyncReentrantLock._freedSignal.Task;
                if(awaiter._asyncReentrantLock.CheckIsFree())
                {
                    continuation!.Invoke();
                    return;
                }
                Schedule(latestFreedTask);
            }
        }
    }

    public readonly struct WaitAwaitable
    {
        private readonly AsyncLock _asyncReentrantLock;
        private readonly Task _waitTask;

        internal WaitAwaitable(AsyncLock semaphore, Task waitTask)
        {
            _asyncReentrantLock = semaphore;
            _waitTask = waitTask;
        }

        public WaitTaskAwaiter GetAwaiter()
        {
            return new(_asyncReentrantLock, _waitTask.GetAwaiter());
        }

        public ConfiguredWaitAwaitable ConfigureAwait(bool continueOnCapturedContext)
        {
            return new(_asyncReentrantLock, _waitTask.ConfigureAwait(continueOnCapturedContext));
        }
    }

    public readonly struct WaitTaskAwaiter : ICriticalNotifyCompletion
    {
        private readonly AsyncLock _asyncReentrantLock;
        private readonly TaskAwaiter _awaiter;

        internal WaitTaskAwaiter(AsyncLock semaphore, TaskAwaiter awaiter)
        {
            _asyncReentrantLock = semaphore;
            _awaiter = awaiter;
        }

        public bool IsCompleted { get { return _awaiter.IsCompleted; } }

        public void OnCompleted(Action continuation)
        {
            _awaiter.OnCompleted(continuation);
        }

        public void UnsafeOnCompleted(Action continuation)
        {
            _awaiter.UnsafeOnCompleted(continuation);
        }

        /// <summary>
        /// GetResult rethrows a cancelled or faulted wait first, so SetHolder runs only after the
        /// semaphore has really been entered.
        /// </summary>
        public void GetResult()
        {
            _awaiter.GetResult();
            _asyncReentrantLock.SetHolder();
        }
    }

    public readonly struct ConfiguredWaitAwaitable
    {
        private readonly AsyncLock _asyncReentrantLock;
        private readonly ConfiguredTaskAwaitable _awaitable;

        internal ConfiguredWaitAwaitable(AsyncLock semaphore, ConfiguredTaskAwaitable awaitable)
        {
            _asyncReentrantLock = semaphore;
            _awaitable = awaitable;
        }

        public ConfiguredWaitAwaiter GetAwaiter()
        {
            return new(_asyncReentrantLock, _awaitable.GetAwaiter());
        }
    }

    public readonly struct ConfiguredWaitAwaiter : ICriticalNotifyCompletion
    {
        private readonly AsyncLock _asyncReentrantLock;
        private readonly ConfiguredTaskAwaitable.ConfiguredTaskAwaiter _awaiter;

        internal ConfiguredWaitAwaiter(AsyncLock semaphore, ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter)
        {
            _asyncReentrantLock = semaphore;
            _awaiter = awaiter;
        }

        public bool IsCompleted { get { return _awaiter.IsCompleted; } }

        public void OnCompleted(Action continuation)
        {
            _awaiter.OnCompleted(continuation);
        }

        public void UnsafeOnCompleted(Action continuation)
        {
            _awaiter.UnsafeOnCompleted(continuation);
        }

        /// <summary>
        /// Same as WaitTaskAwaiter, except the continuation resumes on or off the captured context
        /// as chosen in ConfigureAwait.
        /// </summary>
        public void GetResult()
        {
            _awaiter.GetResult();
            _asyncReentrantLock.SetHolder();
        }
    }
}
