using Foundation;

namespace Daldevel.NativeSessions;

/// <summary>
/// Runs work on the application's main thread, where the pasteboard is used.
/// </summary>
internal static class MainThread
{
    private static readonly NSObject Invoker = new NSObject();

    /// <summary>
    /// Returns once the action has run.
    /// </summary>
    public static void InvokeOnMainThread(Action action) => Invoker.InvokeOnMainThread(action);

    /// <summary>
    /// Queues the action and returns at once.
    /// </summary>
    public static void BeginInvokeOnMainThread(Action action) => Invoker.BeginInvokeOnMainThread(action);
}
