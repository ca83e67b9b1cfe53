/*
 * Keeps undo entries in a linked list and redo entries in a stack. Record appends and clears redo,
 * UndoAsync moves the newest entry to redo after its StartAsync, and RedoAsync moves it back after
 * StopAsync. Capacity bounds the undo list, and Limit separately bounds how many of its entries
 * report IsRunning, dropping the oldest such entries first. HistoryChanged fires after a change,
 * and isRunning blocks recording and overlapping undo or redo while one is awaited.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// Bounded history of undoable actions.
/// </summary>
internal sealed class UndoRedoHistory
{
    /// <summary>
    /// A linked list, so the oldest entry can be removed from the front and a limited entry from
    /// the middle.
    /// </summary>
    private readonly LinkedList<IDocumentSource> undoStack = new LinkedList<IDocumentSource>();
    private readonly Stack<IDocumentSource> redoStack = new Stack<IDocumentSource>();
    private int capacity;
    /// <summary>
    /// int.MaxValue means no limit applies until Limit is set.
    /// </summary>
    private int limit = int.MaxValue;
    private bool isRunning;

    public event EventHandler? HistoryChanged;

    public UndoRedoHistory(int capacity)
    {
        // A negative capacity is clamped to 0, which makes Record ignore every action.
        this.capacity = Math.Max(0, capacity);
    }

    public int Limit
    {
        get => limit;
        set
        {
            int newValue = Math.Max(0, value);
            if (newValue == limit)
            {
                return;
            }
            limit = newValue;
            // The event fires only if lowering the limit removed entries.
            if (TrimLimited())
            {
                OnChanged();
            }
        }
    }

    /// <summary>
    /// Counts only undo entries, walking the whole list on each call.
    /// </summary>
    public int LimitedCount
    {
        get
        {
            int count = 0;
            foreach (IDocumentSource action in undoStack)
            {
                if (action.IsRunning)
                {
                    count++;
                }
            }
            return count;
        }
    }

    public int Capacity
    {
        get => capacity;
        set
        {
            int newValue = Math.Max(0, value);
            if (newValue == capacity)
            {
                return;
            }
            capacity = newValue;
            bool changed = false;
            // Lowering the capacity drops the oldest entries, and a capacity of 0 also empties
            // redo.
            while (undoStack.Count > capacity)
            {
                undoStack.RemoveFirst();
                changed = true;
            }
            if (capacity == 0 && redoStack.Count > 0)
            {
                redoStack.Clear();
                changed = true;
            }
            if (changed)
            {
                OnChanged();
            }
        }
    }

    public bool CanUndo => undoStack.Count > 0;

    public bool CanRedo => redoStack.Count > 0;

    public bool IsRunning => isRunning;

    public void Record(IDocumentSource action)
    {
        ArgumentNullException.ThrowIfNull(action);
        // Actions recorded while an undo or redo is being awaited are ignored.
        if (isRunning || capacity == 0)
        {
            return;
        }
        if (action.IsRunning && limit == 0)
        {
            return;
        }
        undoStack.AddLast(action);
        // Example: with capacity 3, [A, B, C] plus D leaves [B, C, D]; if the limit is 1 and B and
        // D report IsRunning, B is then removed, leaving [C, D].
        while (undoStack.Count > capacity)
        {
            undoStack.RemoveFirst();
        }
        TrimLimited();
        redoStack.Clear();
        OnChanged();
    }

    public async Task UndoAsync()
    {
        if (isRunning || undoStack.Last == null)
        {
            return;
        }
        IDocumentSource action = undoStack.Last.Value;
        // The entry is removed before awaiting; if StartAsync throws, it is left in neither stack,
        // yet HistoryChanged still fires.
        undoStack.RemoveLast();
        isRunning = true;
        try
        {
            await action.StartAsync();
            redoStack.Push(action);
        }
        finally
        {
            isRunning = false;
            OnChanged();
        }
    }

    public async Task RedoAsync()
    {
        if (isRunning || redoStack.Count == 0)
        {
            return;
        }
        IDocumentSource action = redoStack.Pop();
        isRunning = true;
        try
        {
            await action.StopAsync();
            undoStack.AddLast(action);
            // Re-adding can exceed a capacity or limit lowered since the undo, so both trims run
            // again.
            while (undoStack.Count > capacity)
            {
                undoStack.RemoveFirst();
            }
            TrimLimited();
        }
        finally
        {
            isRunning = false;
            OnChanged();
        }
    }

    public void Clear()
    {
        if (undoStack.Count == 0 && redoStack.Count == 0)
        {
            return;
        }
        undoStack.Clear();
        redoStack.Clear();
        OnChanged();
    }

    private bool TrimLimited()
    {
        bool removed = false;
        // Each pass removes the oldest limited entry, and the count is recomputed every time.
        while (LimitedCount > limit)
        {
            LinkedListNode<IDocumentSource>? node = undoStack.First;
            while (node != null && !node.Value.IsRunning)
            {
                node = node.Next;
            }
            if (node == null)
            {
                break;
            }
            undoStack.Remove(node);
            removed = true;
        }
        return removed;
    }

    private void OnChanged()
    {
        HistoryChanged?.Invoke(this, EventArgs.Empty);
    }
}
