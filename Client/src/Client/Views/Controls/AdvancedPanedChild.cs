/*
 * Hosts one widget, usually a tab notebook, inside a scrolled window with an
 * AdvancedPanedAddOverlay on top, and serves as a leaf of the AdvancedPaned tree. For notebooks it
 * hides itself as tabs leave and shows again as tabs arrive, and it tells EmbeddedViewManager when
 * a notebook empties. Split lets a caller place a new widget next to this child.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Controls;

public class AdvancedPanedChild : ScrolledWindow
{
    private readonly AdvancedPanedAddOverlay addOverlay;

    public AdvancedPanedChild(Widget child)
    {
        switch (child)
        {
            case Notebook notebook:
                // When the last tab leaves, the notebook is unregistered from EmbeddedViewManager;
                // only the host of the main tab container is hidden here.
                notebook.PageRemoved += (o, args) =>
                {
                    if (notebook.NPages == 0)
                    {
                        if (notebook == EmbeddedViewManager.MainTabContainer)
                        {
                            this.Visible = false;
                        }
                        EmbeddedViewManager.RemoveTabContainer(notebook);
                    }
                };
                // An arriving tab ends any drag: drop zones across the whole pane tree are hidden
                // and this child is shown.
                notebook.PageAdded += (o, args) =>
                {
                    (Parent as AdvancedPaned)?.DisableDragAndDrop();
                    Visible = true;
                };
                // Dragging the only tab hides this pane; DragEnd shows it again if the tab stayed,
                // and PageAdded shows it again if a tab returns.
                notebook.DragBegin += (o, args) =>
                {
                    if (notebook.NPages == 1)
                    {
                        this.Visible = false;
                    }
                };
                notebook.DragEnd += (o, args) =>
                {
                    if (notebook.NPages > 0)
                    {
                        this.Visible = true;
                    }
                };
                break;
        }

        this.addOverlay = new AdvancedPanedAddOverlay(child);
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
    /// Replaces this child in its parent with a new pane that holds it as the first child, and
    /// returns that pane so the caller can add a second widget.
    /// </summary>
    public AdvancedPaned Split()
    {
        var parent = Parent as Container;
        parent?.Remove(this);
        var newPaned = new AdvancedPaned();
        newPaned.Add(this);
        parent?.Add(newPaned);
        return newPaned;
    }
    
    private void OnDragEnded(object sender, DragEndArgs args)
    {
        if (Parent is AdvancedPaned paned)
        {
            paned.DisableDragAndDrop();
        }
    }
    
    private void OnDragBegin(object sender, DragBeginArgs args)
    {
        if (Parent is AdvancedPaned paned)
        {
            paned.EnableDragAndDrop();
        }
    }

    private void OnDragMotion(object sender, DragMotionArgs args)
    {
        addOverlay.OverlayMainChild.Visible = true;
    }

    /// <summary>
    /// Moving from the zone onto an arrow image fires DragLeave on the zone; ChildHasDrag keeps the
    /// arrows visible in that case.
    /// </summary>
    private void OnDragLeave(object sender, DragLeaveArgs args)
    {
        if (addOverlay.ChildHasDrag) return;
        addOverlay.OverlayMainChild.Visible = false;
    }
}
