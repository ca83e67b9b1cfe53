/*
 * A Gtk Paned that holds at most two children and grows into a tree of nested panes when more are
 * added. Notebooks added to it are wrapped in AdvancedPanedChild and registered with
 * EmbeddedViewManager. Requests to enable or disable drag and drop always climb to the root pane,
 * which walks the whole tree and toggles the drop zone of each AdvancedPanedChild. When a Remove
 * leaves the pane empty, the removed widget and the pane are disposed and the pane is detached
 * from its parent. Add, Init and ReorderChildren set isAdding so that their own internal removals
 * do not trigger this teardown.
 */
using System;
using System.Linq;
using Client.Managers;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Controls;

public class AdvancedPaned : Paned
{
    /// <summary>
    /// While true, Remove never disposes anything, even if it empties the pane.
    /// </summary>
    private bool isAdding;
    /// <summary>
    /// Unlike the orientation constructor, this one does not centre the divider on first
    /// allocation.
    /// </summary>
    public AdvancedPaned(IntPtr raw) : base(raw)
    {
        Init();
    }
    public AdvancedPaned(Orientation orientation = Orientation.Horizontal) : base(orientation)
    {
        Init();
        SizeAllocated += OnSizeAllocated;
    }

    // Allow Drag and Drop for all children
    private static void EnableDragAndDrop(AdvancedPaned paned)
    {
        foreach (var child in paned.Children)
        {
            switch (child)
            {
                case AdvancedPanedChild panedChild:
                    panedChild.EnableDragAndDrop();
                    break;
                case AdvancedPaned advancedPaned:
                    EnableDragAndDrop(advancedPaned);
                    break;
            }
        }
    }

    // Disable Drag and Drop for all children
    private static void DisableDragAndDrop(AdvancedPaned paned)
    {
        foreach (var child in paned.Children)
        {
            switch (child)
            {
                case AdvancedPanedChild panedChild:
                    panedChild.DisableDragAndDrop();
                    break;
                case AdvancedPaned advancedPaned:
                    DisableDragAndDrop(advancedPaned);
                    break;
            }
        }
    }

    private bool IsEmpty => Children.Length == 0;

    /// <summary>
    /// Follows the Parent chain while each parent is an AdvancedPaned; a pane whose parent is any
    /// other widget is its own root.
    /// </summary>
    private AdvancedPaned RootPaned
    {
        get
        {
            var parent = this;
            while (true)
            {
                if (parent.Parent is not AdvancedPaned paned)
                {
                    break;
                }

                parent = paned;
            }

            return parent;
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

    /// <summary>
    /// Showing a pane always starts with every drop zone in its tree hidden.
    /// </summary>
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
    /// If only Child2 is set, the widget is moved back into Child1: with Child1 empty, Add places
    /// it through Add1.
    /// </summary>
    public void ReorderChildren()
    {
        isAdding = true;
        // Make sure that the notebook is at position 0
        if (Child1 == null && Child2 != null)
        {
            var child = Child2;
            Remove(child);
            AddRight(child);
        }

        isAdding = false;
    }
    
    /// <summary>
    /// Teardown cascades upward: the parent's Remove gets this pane, and if the parent is an
    /// AdvancedPaned that is now empty, it tears itself down as well.
    /// </summary>
    public new void Remove(Widget widget)
    {
        base.Remove(widget);

        if (!IsEmpty || isAdding)
        {
            return;
        }

        widget.Dispose();
        if (Parent is not Container parent)
        {
            Dispose();
        }
        else
        {
            parent.Remove(this);
            Dispose();
        }
    }
    
    /// <summary>
    /// Example: if both slots are free, the widget goes into Child1. If only Child1 is taken and
    /// addRight is false, the old Child1 moves to Child2 and the new widget takes Child1. If both
    /// slots are full, the widget is added only when Child2 is an AdvancedPanedChild and addRight
    /// is true; otherwise it is dropped.
    /// </summary>
    public void Add(Widget widget, bool addRight = true)
    {
        isAdding = true;
        // Only notebooks are wrapped; other widgets, including nested panes, are added unchanged.
        if (widget is not AdvancedPanedChild)
        {
            if (widget is Notebook notebook)
            {
                widget = new AdvancedPanedChild(widget);
                EmbeddedViewManager.AddTabContainer(notebook);
            }
        }
        if (Child1 == null)
        {
            Add1(widget);
        }
        else if (Child2 == null)
        {
            var newchild = widget;
            if (!addRight)
            {
                newchild = Child1;
                // This removal empties the pane for a moment; isAdding keeps Remove from disposing
                // it.
                Remove(Child1);
                Add1(widget);
            }
            Add2(newchild);
        }
        else
        {
            if (Child2 is AdvancedPanedChild child && addRight)
            {
                 // Split puts Child2 in a new nested pane in its place, and the widget becomes
                 // that pane's second child.
                 child.Split().Add(widget);
            }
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
    /// Takes out any existing children and adds them back through AddRight so that notebooks get
    /// wrapped and registered.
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
    /// Example: a horizontal pane allocated 800 pixels wide gets its divider at 400. The handler
    /// then unsubscribes, so later resizes keep whatever position the divider has.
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
