using System.Threading.Tasks;
using Avalonia.Input;

namespace Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// Base for editor commands. Each action is identified by its Id, which the registry uses for
/// lookup.
/// </summary>
public abstract class EditorAction : IEditorAction
{
    public abstract string Id { get; }

    public abstract string DisplayName { get; }

    public abstract bool CanExecute(ITextEditorHost host);

    public abstract void Execute(ITextEditorHost host);

    /// <summary>
    /// Default shortcut for this action, or <c>null</c> when not bound.
    /// </summary>
    public virtual KeyGesture? Gesture => null;

    /// <summary>
    /// Awaitable form of Execute for actions that need asynchronous work (such as clipboard access).
    /// The default implementation just calls <see cref="Execute"/> on the calling thread and
    /// returns a completed task; actions that need real awaits override this with an async method.
    /// </summary>
    public virtual Task ExecuteAsync(ITextEditorHost host)
    {
        // This method is not async, so an exception from Execute is thrown directly to the caller
        // instead of being stored in the returned task.
        Execute(host);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Null means the action exposes no state. Toggles return a bool, and value pickers return
    /// their current value.
    /// </summary>
    public virtual object? GetState(ITextEditorHost host) => null;
}
