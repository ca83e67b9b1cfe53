using Client.Views.Controls;
using Gtk;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The GTK views' passing notices: a popover by the widget they concern (static extension
    /// member of the core UIManager, beside UIManager.Gtk.cs).
    /// </summary>
    internal static class UIManagerNotification
    {
        extension(UIManager)
        {
            /// <summary>
            /// One notice at a time: a message that comes while one is shown is dropped.
            /// </summary>
            public static void ShowNotificationMessage(string message, Widget parent)
            {
                if (NotificationBox.InUse)
                {
                    return;
                }

                ThreadManager.Invoke(() => new NotificationBox(message) { RelativeTo = parent }.Popup());
            }
        }
    }
}
