/*
 * Splits space between two children and lets panes nest into a tree whose leaves are
 * AdvancedPanedChild wrappers around tab notebooks. Add wraps a notebook and registers it with
 * EmbeddedViewManager, then fills the first slot, the second, or splits the right child into a
 * nested pane. Drag-and-drop toggles start at the root pane and recurse through the tree. Remove
 * collapses a pane that becomes empty unless isAdding marks a rearrangement.
 */
using System.Linq;
using Gtk;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Controls;

using System;

public class AdvancedPaned : Paned
{
    /// <summary>
    /// True while children are being moved, so Remove does not dispose the pane or the removed
    /// widget mid-move.
    /// </summary>
    private bool isAdding;

    public AdvancedPaned(IntPtr raw) : base(raw)
    {
        Init();
    }

    public AdvancedPaned(Orientation orientation = Orientation.Horizontal) : base(orientation)
    {
        Init();
        SizeAllocated += OnSizeAllocated;
    }

    private static void EnableDragAndDrop(AdvancedPaned paned)
    {
        foreach (var widget in paned.Children)
        {
            if (widget is AdvancedPanedChild advancedPanedChild)
            {
                advancedPanedChild.EnableDragAndDrop();
            }
            else if (widget is AdvancedPaned childPaned)
            {
                EnableDragAndDrop(childPaned);
            }
        }
    }

    private static void DisableDragAndDrop(AdvancedPaned paned)
    {
        foreach (var widget in paned.Children)
        {
            if (widget is AdvancedPanedChild advancedPanedChild)
            {
                advancedPanedChild.DisableDragAndDrop();
            }
            else if (widget is AdvancedPaned childPaned)
            {
                DisableDragAndDrop(childPaned);
            }
        }
    }

    private bool IsEmpty => Children.Length == 0;

    /// <summary>
    /// Climbs parent links while they are AdvancedPaned; a pane with no AdvancedPaned parent is its
    /// own root.
    /// </summary>
    private AdvancedPaned RootPaned
    {
        get
        {
            var root = this;

            while (root.Parent is AdvancedPaned parentPaned)
            {
                root = parentPaned;
            }

            return root;
        }
    }

    public void DisableDragAndDrop()
    {
        if (this == RootPaned)
        {
            DisableDragAndDrop(this);
        }
        else
        {
            RootPaned.DisableDragAndDrop();
        }
    }

    public new void Show()
    {
        base.Show();
        DisableDragAndDrop();
    }

    public void AddRight(Widget widget)
    {
        Add(widget);
    }

    public void AddLeft(Widget widget)
    {
        Add(widget, false);
    }

    /// <summary>
    /// Moves a lone second child into the first slot: with Child1 empty, AddRight ends up in Add1.
    /// </summary>
    public void ReorderChildren()
    {
        isAdding = true;

        if (Child1 is null && Child2 is not null)
        {
            var child2 = Child2;
            Remove(child2);
            AddRight(child2);
        }

        isAdding = false;
    }

    public void Remove(Widget widget)
    {
        base.Remove(widget);

        if (!IsEmpty || isAdding)
        {
            return;
        }

        // Reached only when the last child is gone outside an add: the child is disposed, then
        // this pane takes itself out of its parent and disposes itself, so empty panes vanish from
        // the tree.
        widget.Dispose();

        if (Parent is not Container parent)
        {
            Dispose();
            return;
        }

        parent.Remove(this);

        Dispose();
    }

    public void Add(Widget widget, bool addRight = true)
    {
        isAdding = true;

        if (widget is not AdvancedPanedChild)
        {
            if (widget is Notebook notebook)
            {
                widget = new AdvancedPanedChild(widget);
                Daldevel.RemoteDesktopManager.Managers.EmbeddedViewManager.AddTabContainer(notebook);
            }
        }

        if (Child1 == null)
        {
            Add1(widget);
        }
        else if (Child2 == null)
        {
            var secondElement = widget;

            // Adding on the left moves the current first child into the second slot and puts the
            // new widget first; isAdding keeps that Remove from collapsing the pane.
            if (!addRight)
            {
                secondElement = Child1;
                Remove(Child1);
                Add1(widget);
            }

            Add2(secondElement);
        }
        else if (Child2 is AdvancedPanedChild advancedPanedChildRight && addRight)
        {
            // With both slots full, the right child is replaced by a nested pane holding it first
            // and the new widget second.
            advancedPanedChildRight.Split().Add(widget);
        }

        DisableDragAndDrop();
        isAdding = false;
    }

    public void EnableDragAndDrop()
    {
        if (this == RootPaned)
        {
            EnableDragAndDrop(this);
        }
        else
        {
            RootPaned.EnableDragAndDrop();
        }
    }

    /// <summary>
    /// Re-adds any children already present through AddRight so notebooks get wrapped and
    /// registered, with isAdding set so the removals dispose nothing.
    /// </summary>
    private void Init()
    {
        Expand = true;

        isAdding = true;
        var children = Children.ToList();
        foreach (var child in children)
        {
            Remove(child);
        }

        children.ForEach(AddRight);
        isAdding = false;
    }

    /// <summary>
    /// Runs once on the first allocation to centre the divider, e.g. an 800-pixel-wide horizontal
    /// pane gets Position 400, then unsubscribes so later resizes do not reset it.
    /// </summary>
    private void OnSizeAllocated(object sender, SizeAllocatedArgs args)
    {
        if (Orientation == Orientation.Horizontal)
        {
            Position = Allocation.Width / 2;
        }
        else
        {
            Position = Allocation.Height / 2;
        }

        SizeAllocated -= OnSizeAllocated;
    }
}
