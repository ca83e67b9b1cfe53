using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The tab of the application's editor tab controller that holds an embedded session (the connection result's
    /// containing window).
    /// </summary>
    public class AppUIEditorTabControllerItem : NSTabViewItem
    {
    }
}
