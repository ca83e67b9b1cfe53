using System.Collections.Generic;
using Avalonia.Controls.Documents.Undo;

namespace Avalonia.Controls.Documents.Tests;

/// <summary>
/// The editor's undo history: units grouped by a scope undo together, in reverse order, and a new
/// edit drops what could be redone.
/// </summary>
public class UndoTests
{
    private sealed class Edit(string name, List<string> log) : IMergeableUndoUnit
    {
        public string Description => name;
        public void Undo() => log.Add("undo " + name);
        public void Redo() => log.Add("redo " + name);
        public bool CanMergeWith(IMergeableUndoUnit other) => false;
    }

    [Fact]
    public void AGroupIsUndoneAndRedoneAsOneStepInOrder()
    {
        var log = new List<string>();
        var manager = new UndoManager();
        using (manager.BeginUndoUnit("Typing"))
        {
            manager.Record(new Edit("a", log));
            manager.Record(new Edit("b", log));
        }

        Assert.Single(manager.UndoUnits);
        manager.Undo();
        Assert.Equal(new[] { "undo b", "undo a" }, log);
        Assert.True(manager.CanRedo);

        manager.Redo();
        Assert.Equal(new[] { "undo b", "undo a", "redo a", "redo b" }, log);
    }

    [Fact]
    public void ANewEditDropsTheRedoHistoryAndEmptyGroupsLeaveNothing()
    {
        var log = new List<string>();
        var manager = new UndoManager();
        manager.Record(new Edit("a", log));
        manager.Undo();
        Assert.True(manager.CanRedo);

        manager.Record(new Edit("b", log));
        Assert.False(manager.CanRedo);

        using (manager.BeginUndoUnit("Nothing"))
        {
        }
        Assert.Single(manager.UndoUnits);

        manager.IsEnabled = false;
        manager.Record(new Edit("c", log));
        Assert.False(manager.CanUndo);
    }
}
