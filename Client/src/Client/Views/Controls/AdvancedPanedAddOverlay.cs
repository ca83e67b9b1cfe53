/*
 * Wraps a notebook in a GTK Overlay loaded from a builder definition, with a drop zone and four
 * arrow images above it as targets for dragged notebook tabs. Dropping on the zone moves the tab
 * into the notebook underneath. Dropping on an arrow moves it into a new notebook placed beside
 * this one in that direction, splitting the AdvancedPaned tree as needed. ChildHasDrag records
 * whether the drag is over an arrow, so the owning AdvancedPanedChild does not hide the arrow
 * grid.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using GLib;
using Gtk;

namespace Client.Views.Controls;

public class AdvancedPanedAddOverlay : Overlay
{
    public Box DragZone => boxDragZone;
    public Grid OverlayMainChild => gridAdd;
    public bool ChildHasDrag { get; private set; }

    #region Builder Widgets
#pragma warning disable 0649
#pragma warning disable 0169
    [Builder.Object] private readonly Grid? gridAdd;
    [Builder.Object] private readonly Box? boxDragZone;
    [Builder.Object] private readonly Image? imgRight;
    [Builder.Object] private readonly Image? imgLeft;
    [Builder.Object] private readonly Image? imgUp;
    [Builder.Object] private readonly Image? imgDown;
#pragma warning restore 0169
#pragma warning restore 0649

    #endregion

    public AdvancedPanedChild PanedChildParent => Parent.Parent as AdvancedPanedChild;

    /// <summary>
    /// Takes the background widget's place: it is removed from its parent, put under the overlay,
    /// and the overlay is added to that same parent, with the drop zone as a layer on top.
    /// </summary>
    public AdvancedPanedAddOverlay(Widget backgroundWidget) : this(backgroundWidget, BuilderHelper.CreateBuilder())
    {
        var parentContainer = backgroundWidget.Parent as Gtk.Container;
        parentContainer?.Remove(backgroundWidget);
        Add(backgroundWidget);
        parentContainer?.Add(this);
        AddOverlay(DragZone);
        gridAdd.Expand = true;
        OverlayMainChild.Halign = Align.Center;
        OverlayMainChild.Valign = Align.Center;


        // Each target accepts only GTK_NOTEBOOK_TAB drags from this application, the target type
        // GTK notebooks use for tab drags, and only as moves.
        Gtk.Drag.DestSet(DragZone, DestDefaults.All, new[] { new TargetEntry("GTK_NOTEBOOK_TAB", TargetFlags.SameApp, 2) }, Gdk.DragAction.Move);
        Gtk.Drag.DestSet(imgRight, DestDefaults.All, new[] { new TargetEntry("GTK_NOTEBOOK_TAB", TargetFlags.SameApp, 2) }, Gdk.DragAction.Move);
        Gtk.Drag.DestSet(imgLeft, DestDefaults.All, new[] { new TargetEntry("GTK_NOTEBOOK_TAB", TargetFlags.SameApp, 2) }, Gdk.DragAction.Move);
        Gtk.Drag.DestSet(imgUp, DestDefaults.All, new[] { new TargetEntry("GTK_NOTEBOOK_TAB", TargetFlags.SameApp, 2) }, Gdk.DragAction.Move);
        Gtk.Drag.DestSet(imgDown, DestDefaults.All, new[] { new TargetEntry("GTK_NOTEBOOK_TAB", TargetFlags.SameApp, 2) }, Gdk.DragAction.Move);

        imgRight.DragDrop += OnTabDropped;
        imgLeft.DragDrop += OnTabDropped;
        imgUp.DragDrop += OnTabDropped;
        imgDown.DragDrop += OnTabDropped;
        DragZone.DragDrop += OnTabDropped;

        DragZone.EnterNotifyEvent += (o, args) => DisableDragZone();
        imgRight.DragMotion += (o, args) => ChildHasDrag = true;
        imgLeft.DragMotion += (o, args) => ChildHasDrag = true;
        imgUp.DragMotion += (o, args) => ChildHasDrag = true;
        imgDown.DragMotion += (o, args) => ChildHasDrag = true;

        imgRight.DragLeave += (o, args) => ChildHasDrag = false;
        imgLeft.DragLeave += (o, args) => ChildHasDrag = false;
        imgUp.DragLeave += (o, args) => ChildHasDrag = false;
        imgDown.DragLeave += (o, args) => ChildHasDrag = false;
        DragZone.NoShowAll = true;
        this.Translate();
    }

    /// <summary>
    /// ShowAll would otherwise reveal the arrow grid and drop zone; both stay hidden until a drag
    /// shows them.
    /// </summary>
    public new void ShowAll()
    {
        base.ShowAll();
        OverlayMainChild.Visible = false;
        DisableDragZone();
    }

    /// <summary>
    /// Builds the overlay from the builder's AdvancedPanedAddOverlay object and binds the
    /// Builder.Object fields, which the public constructor uses immediately.
    /// </summary>
    private AdvancedPanedAddOverlay(Widget backgroundWidget, Builder builder) : base(
        builder.GetRawOwnedObject("AdvancedPanedAddOverlay"))
    {
        builder.Autoconnect(this);
    }

    public void EnableDragZone()
    {
        boxDragZone.Visible = true;
    }

    public void DisableDragZone()
    {
        boxDragZone.Visible = false;
    }

    [ConnectBefore]
    private void OnTabDropped(object sender, DragDropArgs args)
    {
        this.ChildHasDrag = false;
        var tabDraged = (Gtk.Widget)Gtk.Drag.GetSourceWidget(args.Context);

        if (tabDraged is not Notebook notebookDragged)
        {
            return;
        }
        
        TabPage currentTab = (TabPage)notebookDragged.GetNthPage(notebookDragged.CurrentPage);
        Notebook destinationNotebook;
        var isInCurrentNotebook = true;

        // A zone drop goes into the notebook under the overlay, and dropping a tab back onto its
        // own notebook is ignored; an arrow drop gets a fresh notebook.
        if (sender == DragZone)
        {
            destinationNotebook = Children[0] as Notebook;
            if (destinationNotebook == notebookDragged)
            {
                return;
            }

            isInCurrentNotebook = false;
        }
        else
        {
            destinationNotebook = new Notebook
            {
                Expand = true
            };
        }

        // Selection moves to the previous page, then the tab is detached and appended to the
        // destination with its header, still detachable.
        notebookDragged.CurrentPage--;
        notebookDragged.DetachTab(currentTab);
        destinationNotebook?.AppendPage(currentTab, currentTab.Header);
        destinationNotebook?.SetTabDetachable(currentTab, true);

        // isInCurrentNotebook is false for zone drops: the tab now sits in an existing notebook,
        // so only drag mode is turned off.
        if (!isInCurrentNotebook)
        {
            destinationNotebook?.Show();
            EmbeddedViewManager.ToggleDragAndDrop(false);
            return;
        }

        AdvancedPaned newPaned;

        // If the host pane already holds two children, the host child is split into a nested pane;
        // otherwise the host pane itself takes the new notebook.
        if (PanedChildParent.Parent is AdvancedPaned mainParentPaned)
        {
            newPaned = mainParentPaned.Children.Length == 2 ? PanedChildParent.Split() : mainParentPaned;
        }
        else
        {
            newPaned = PanedChildParent.Split();
        }

        // Up and Down stack the notebooks vertically; Right and Down put the new one in the second
        // slot, Left and Up in the first.
        if (sender == imgDown || sender == imgUp)
        {
            newPaned.Orientation = Orientation.Vertical;
        }
        else
        {
            newPaned.Orientation = Orientation.Horizontal;
        }

        if (sender == imgRight || sender == imgDown)
        {
            newPaned.AddRight(destinationNotebook);
        }
        else
        {
            newPaned.AddLeft(destinationNotebook);
        }

        EmbeddedViewManager.ToggleDragAndDrop(false);
        newPaned.Show();
        destinationNotebook.Show();
    }
}
