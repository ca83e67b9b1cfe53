using System;
using System.Threading.Tasks;
using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Logging;

/// <summary>
/// Fire-and-forget runner for asynchronous actions with exception logging. Used by
/// UI click handlers, which can't await without making the click handler async.
/// </summary>
internal static class EditorActionRunner
{
    /// <summary>
    /// With no action given, the log entry names the failure "action".
    /// </summary>
    public static void RunAction(Func<Task> operation, IEditorAction? action, object? source = null)
        => RunNamedAction(operation, action?.Id ?? "action", source);

    /// <summary>
    /// Being async void, this method must catch everything itself. Any exception that escapes would
    /// be raised on the synchronization context with no caller to observe it.
    /// </summary>
    public static async void RunNamedAction(Func<Task> operation, string name, object? source = null)
    {
        try
        {
            // Exceptions thrown synchronously by the operation are caught here as well, because
            // the call is inside the try.
            await operation();
        }
        catch (Exception ex)
        {
            // TryGet returns null when no sink accepts Error for this area, and then the failure
            // goes unlogged.
            Logger.TryGet(LogEventLevel.Error, LogArea.Control)?.Log(
                source,
                "Editor action '{Action}' failed: {Exception}",
                name,
                ex);
        }
    }
}
