/*
 * Adapts a pair of delegates to IDocumentSource: StartAsync runs undo and StopAsync runs redo,
 * which is what UndoRedoHistory's UndoAsync and RedoAsync call. IsRunning is fixed at construction
 * and decides whether the entry counts toward the history's Limit.
 */
using System;
using System.Threading.Tasks;

/// <summary>
/// Undoable action backed by undo and redo delegates.
/// </summary>
internal sealed class UndoableAction : IDocumentSource
{
    private readonly Func<Task> undo;
    private readonly Func<Task> redo;
    private readonly string name;
    private readonly bool isRunning;

    public UndoableAction(string name, Func<Task> undo, Func<Task> redo, bool isRunning = false)
    {
        this.name = name;
        this.undo = undo ?? throw new ArgumentNullException(nameof(undo));
        this.redo = redo ?? throw new ArgumentNullException(nameof(redo));
        this.isRunning = isRunning;
    }

    public string Name => name;

    public bool IsRunning => isRunning;

    public Task StartAsync()
    {
        return undo();
    }

    public Task StopAsync()
    {
        return redo();
    }
}
