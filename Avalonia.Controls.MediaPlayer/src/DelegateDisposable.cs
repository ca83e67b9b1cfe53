/// <summary>
/// Wraps an action in an IDisposable whose Dispose runs that action at most once, even when Dispose
/// is called repeatedly or from several threads.
/// </summary>
internal static class DelegateDisposable
{
    public static IDisposable CreateDisposable(Action dispose)
    {
        ArgumentNullException.ThrowIfNull(dispose);
        return new DelegateDisposer(dispose);
    }

    private sealed class DelegateDisposer : IDisposable
    {
        private Action? _dispose;

        public DelegateDisposer(Action dispose)
        {
            _dispose = dispose;
        }

        public void Dispose()
        {
            Interlocked.Exchange(ref _dispose, null)?.Invoke();
        }
    }
}
