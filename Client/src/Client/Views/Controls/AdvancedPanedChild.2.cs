using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Controls;

// Need this wrapper to add DragAndDrop on specific paned children only
public class AdvancedPanedChild: ScrolledWindow
{
    /// <summary>
    /// Wraps a pane's content so that only these children get drop zones.
    /// </summary>
    readonly AdvancedPanedAddOverlay addOverlay;
    
    public AdvancedPanedChild(Widget child)
    {
        if (child is Notebook notebook)
        {
            // When a notebook empties, it is unregistered; if it is the main one it is hidden
            // instead of removed.
            notebook.PageRemoved += (o, args) =>
            {
                if (notebook.NPages == 0)
                {
                    if (notebook == EmbeddedViewManager.MainTabContainer)
                    {
                        Visible = false;
                    }

                    EmbeddedViewManager.RemoveTabContainer(notebook);
                }
            };
            notebook.PageAdded += (o, args) =>
            {
                (Parent as AdvancedPaned)?.DisableDragAndDrop();
                Visible = true;
            };

            // Dragging out the only tab hides this group so it cannot be dropped onto itself; it
            // shows again when the drag ends with the tab still here.
            notebook.DragBegin += (o, args) =>
            {
                if (notebook.NPages == 1)
                {
                    Visible = false;
                }
            };
            notebook.DragEnd += (o, args) =>
            {
                if (notebook.NPages > 0)
                {
                    Visible = true;
                }
            };
        }
        addOverlay = new AdvancedPanedAddOverlay(child);

        addOverlay.DragZone.DragMotion += OnDragMotion;
        addOverlay.DragZone.DragLeave += OnDragLeave;
        Add(addOverlay);
        Show();
        addOverlay.ShowAll();
    }
    
    public void EnableDragAndDrop()
    {
        addOverlay.EnableDragZone();
    }
    
    public void DisableDragAndDrop()
    {
        addOverlay.DisableDragZone();
        addOverlay.OverlayMainChild.Visible = false;
    }

    /// <summary>
    /// Puts this child in a new horizontal pane at its former place and returns that pane, so the
    /// caller can add a sibling.
    /// </summary>
    public AdvancedPaned Split()
    {
        var container = Parent as Container;
        container?.Remove(this);
        var paned = new AdvancedPaned(Orientation.Horizontal);
        paned.Add(this);
        if (container != null)
        {
            container.Add(paned);
        }
        return paned;
    }
    
    private void OnDragEnded(object sender, DragEndArgs args)
    {
        if (Parent is AdvancedPaned paned)
        {
            paned.DisableDragAndDrop();
        }
    }

    // Allow form dragging from another tab
    private void OnDragBegin(object sender, DragBeginArgs args)
    {
        if (Parent is AdvancedPaned paned)
        {
            paned.EnableDragAndDrop();
        }
    }
    
    // Show the edge of the tab zone if we drag the current widget inside the tab widget 
    private void OnDragMotion(object sender, DragMotionArgs args)
    {
        addOverlay.OverlayMainChild.Visible = true;
    }
    
    /// <summary>
    /// The arrows stay visible while the pointer is over one of them.
    /// </summary>
    private void OnDragLeave(object sender,DragLeaveArgs args)
    {
        if (addOverlay.ChildHasDrag)
        {
            return;
        }
        addOverlay.OverlayMainChild.Visible = false;
    }
}
