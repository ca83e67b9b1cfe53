using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Observes background tasks and reports exceptions via PdfViewerLog so that
/// failures in fire-and-forget async work are not silently swallowed.
/// </summary>
internal static class TaskExtensions
{
    /// <summary>
    /// C# extension block: ObserveTaskFaults can be called as an instance method on any Task.
    /// </summary>
    extension(Task task)
    {
        // CallerMemberName fills in the calling member, so the log shows where the fire-and-forget
        // work started. Passing a value explicitly overrides it.
        public void ObserveTaskFaults([CallerMemberName] string? caller = null)
        {
            // The continuation runs only for faulted tasks, because success and cancellation are
            // excluded, so t.Exception is non-null there. Handling the AggregateException this way
            // also counts as observing it.
            task.ContinueWith(
                t => PdfViewerLog.LogOperationFailure(null, $"Background task started in {caller ?? "unknown"}", t.Exception!.GetBaseException()),
                CancellationToken.None,
                TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously,
                TaskScheduler.Default);
        }
    }
}
