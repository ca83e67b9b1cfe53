/*
 * A scrolling list of download entries that shows a placeholder label while it is empty. It keeps
 * a fixed width with no horizontal scrolling and grows with its content up to a maximum height,
 * after which it scrolls vertically.
 */
using Gtk;

namespace Client.Views.Controls;

public class WebSessionDownloadView : ScrolledWindow
{
    private const int POPOVER_WIDTH = 360;
    private const int MAX_CONTENT_HEIGHT = 400;

    private readonly FlowBox downloads;
    private readonly Label emptyLabel;

    public WebSessionDownloadView()
    {
        HscrollbarPolicy = PolicyType.Never;
        WidthRequest = POPOVER_WIDTH;
        PropagateNaturalHeight = true;
        MaxContentHeight = MAX_CONTENT_HEIGHT;

        var contentBox = new Box(Orientation.Vertical, 0)
        {
            Visible = true,
        };

        this.emptyLabel = new Label(Daldevel.RemoteDesktopManager.Properties.UIResources.lblNoDownloads)
        {
            Visible = true,
            Margin = 10,
        };

        // One child per line and equal sizes make the flow box act as a single-column list, and it
        // offers no selection or activation.
        this.downloads = new FlowBox
        {
            Visible = true,
            Homogeneous = true,
            RowSpacing = 5,
            MaxChildrenPerLine = 1,
            SelectionMode = SelectionMode.None,
            ActivateOnSingleClick = false,
            Valign = Align.Start,
        };

        contentBox.PackStart(this.emptyLabel, false, false, 0);
        contentBox.PackStart(this.downloads, true, true, 0);

        Add(contentBox);
        ShowAll();

        // ShowAll made both the label and the list visible, so the empty state has to be applied
        // after it.
        RefreshEmptyState();
    }

    public void AddDownload(WebSessionDownloadListItem item)
    {
        this.downloads.Add(item);
        this.downloads.ShowAll();
        RefreshEmptyState();
    }

    /// <summary>
    /// Callers that remove children need to call this again, since AddDownload is the only place
    /// here that refreshes it.
    /// </summary>
    public void RefreshEmptyState()
    {
        var hasDownloads = this.downloads.Children.Length > 0;
        this.emptyLabel.Visible = !hasDownloads;
        this.downloads.Visible = hasDownloads;
    }
}
