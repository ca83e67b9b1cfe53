/*
 * Places a background widget, normally a notebook, under a layer of drop targets for dragged
 * notebook tabs: a full drag zone and four arrow images. The constructor takes the widget out of
 * its parent, adds it to this overlay, and puts the overlay in the widget's old place. Dropping a
 * tab on the drag zone moves the tab into the overlaid notebook. Dropping it on an arrow moves the
 * tab into a new notebook, which is placed beside, above or below this group through
 * AdvancedPaned. ChildHasDrag records whether a drag is over an arrow, so the owning
 * AdvancedPanedChild keeps the arrows visible when the drag leaves the zone.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;
using Drag = Gtk.Drag;

namespace Client.Views.Controls;

public class AdvancedPanedAddOverlay : Overlay
{
    /// <summary>
    /// The builder fields are filled by Autoconnect in the private constructor.
    /// </summary>
    [Builder.Object]
    private readonly Gtk.Grid gridAdd;
    [Builder.Object]
    private readonly Gtk.Box boxDragZone;
    [Builder.Object]
    private readonly Gtk.Image imgRight;
    [Builder.Object]
    private readonly Gtk.Image imgLeft;
    [Builder.Object]
    private readonly Gtk.Image imgUp;    
    [Builder.Object]
    private readonly Gtk.Image imgDown;
    
    public AdvancedPanedAddOverlay(Widget backgroundWidget) : this(backgroundWidget,
        BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Controls/AdvancedPanedAddOverlay.cs"))
    {
    }
    
    /// <summary>
    /// The builder supplies the overlay's own native object, looked up by the class name.
    /// </summary>
    private AdvancedPanedAddOverlay(Widget backgroundWidget, Builder builder) : base(builder.GetRawOwnedObject(nameof(AdvancedPanedAddOverlay)))
    {
       builder.Autoconnect(this);
       var parent = backgroundWidget.Parent as Container;
       // The widget must be taken out of its current parent before this overlay can adopt it.
       parent?.Remove(backgroundWidget);
       Add(backgroundWidget);

       if (parent != null)
       {
           parent.Add(this);
       }
       
       // The drag zone is stacked above the notebook, while the arrow grid is the one set in the
       // builder file.
       AddOverlay(DragZone);
       gridAdd.Expand = true;
       OverlayMainChild.Halign = Align.Center;
       OverlayMainChild.Valign = Align.Center;

       // The zone and each arrow accept only GTK notebook tab drags from within this application,
       // as moves.
       Drag.DestSet(DragZone, DestDefaults.All, [new TargetEntry("GTK_NOTEBOOK_TAB", TargetFlags.App, 2)],
           DragAction.Move);
       Drag.DestSet(imgRight, DestDefaults.All, [new TargetEntry("GTK_NOTEBOOK_TAB", TargetFlags.App, 2)],
           DragAction.Move);
       Drag.DestSet(imgLeft, DestDefaults.All, [new TargetEntry("GTK_NOTEBOOK_TAB", TargetFlags.App, 2)],
           DragAction.Move);
       Drag.DestSet(imgUp, DestDefaults.All, [new TargetEntry("GTK_NOTEBOOK_TAB", TargetFlags.App, 2)],
           DragAction.Move);
       Drag.DestSet(imgDown, DestDefaults.All, [new TargetEntry("GTK_NOTEBOOK_TAB", TargetFlags.App, 2)],
           DragAction.Move);
       
       imgRight.DragDrop += OnTabDropped;
       imgLeft.DragDrop += OnTabDropped;
       imgUp.DragDrop += OnTabDropped;
       imgDown.DragDrop += OnTabDropped;
       DragZone.DragDrop += OnTabDropped;
       
       DragZone.EnterNotifyEvent += (o, args) =>
       {
           DisableDragZone();
       };
       // While a drag is over an arrow, leaving the drag zone must not hide the arrow grid.
       imgRight.DragMotion += (o, args) =>
       {
           ChildHasDrag = true;
       };
       imgLeft.DragMotion += (o, args) =>
       {
           ChildHasDrag = true;
       };
       imgUp.DragMotion += (o, args) =>
       {
           ChildHasDrag = true;
       };
       imgDown.DragMotion += (o, args) =>
       {
           ChildHasDrag = true;
       };
       
       imgRight.DragLeave += (o, args) =>
       {
           ChildHasDrag = false;
       };
       imgLeft.DragLeave += (o, args) =>
       {
           ChildHasDrag = false;
       };
       imgUp.DragLeave += (o, args) =>
       {
           ChildHasDrag = false;
       };
       imgDown.DragLeave += (o, args) =>
       {
           ChildHasDrag = false;
       };

       // NoShowAll keeps ShowAll from revealing the zone; it appears only through EnableDragZone.
       DragZone.NoShowAll = true;
       this.Translate();
    }

    public Box DragZone => boxDragZone;
    public Grid OverlayMainChild => gridAdd;
    public bool ChildHasDrag { get; private set; }
    
    /// <summary>
    /// The overlay sits inside an AdvancedPanedChild, with the ScrolledWindow's viewport in
    /// between, so the owner is two levels up.
    /// </summary>
    public AdvancedPanedChild PanedChildParent => Parent.Parent as AdvancedPanedChild;

    /// <summary>
    /// After the usual ShowAll, the arrows and the drag zone are hidden again until a drag turns
    /// them on.
    /// </summary>
    public new void ShowAll()
    {
        base.ShowAll();
        OverlayMainChild.Visible = false;
        DisableDragZone();
    }
    
    public void EnableDragZone()
    {
        boxDragZone.Visible = true;
    }
    
    public void DisableDragZone()
    {
        boxDragZone.Visible = false;
    }

    /// <summary>
    /// ConnectBefore makes this handler run before GTK's default drop handling.
    /// </summary>
    [GLib.ConnectBefore]
    private void OnTabDropped(object sender, DragDropArgs args)
    {
        ChildHasDrag = false;
        // Drops that do not come from a notebook are ignored.
        if (Drag.GetSourceWidget(args.Context) is not Notebook sourceNotebook)
        {
            return;
        }
        
        // The tab that moves is always the source notebook's current page, which must be a
        // TabPage.
        var tabPage = (TabPage) sourceNotebook.GetNthPage(sourceNotebook.CurrentPage);
        
        Notebook targetNotebook;
        bool use_paned = true;
        if (sender == DragZone)
        {
            // Target zone == Notebook Widget
            targetNotebook = Children[0] as Notebook;
            if (targetNotebook == sourceNotebook)
            {
                // If trying to drop on the same notebook as the source, do nothing because we are already on it
                return;
            }

            use_paned = false;
        }
        else
        {
            targetNotebook = new Notebook {Expand = true};
        }
        
        // The previous tab is selected before the current one is detached. For example, with page
        // 2 current, page 1 is shown after the move.
        sourceNotebook.CurrentPage -= 1;
        sourceNotebook.DetachTab(tabPage); // Remove current tabPage from source
    
        targetNotebook?.AppendPage(tabPage, tabPage.Header); // Adding tabPage in new target notebook 
        targetNotebook?.SetTabDetachable( tabPage, true);
        // On a drop into the drag zone the tab simply joins the overlaid notebook, and no pane is
        // created.
        if (!use_paned)
        {
            targetNotebook?.Show();
            EmbeddedViewManager.ToggleDragAndDrop(false);
            return;
        }
        
        AdvancedPaned paned;
        // If the parent pane already holds two children, this group is split into a new nested
        // pane. Otherwise the parent pane is reused when it is an AdvancedPaned, and a split is
        // made when it is not.
        if (PanedChildParent.Parent is AdvancedPaned { Children.Length : 2})
        {
            paned = PanedChildParent.Split();
        }
        else
        {
            paned = PanedChildParent.Parent is AdvancedPaned p ? p : PanedChildParent.Split();
        }
        
        if (sender == imgDown || sender == imgUp)
        {
            paned.Orientation = Orientation.Vertical;
        }
        else
        {
            paned.Orientation = Orientation.Horizontal;
        }
        // Right and down put the new notebook after this group; left and up put it before.
        if (sender == imgRight || sender ==  imgDown)
        {
            paned.AddRight(targetNotebook);
        }
        else
        {
            paned.AddLeft(targetNotebook);
        }
        
        // Drop zones are switched off before the new pane and notebook are shown.
        EmbeddedViewManager.ToggleDragAndDrop(false);
        paned.Show();
        targetNotebook.Show();
    }
}
