using Client.Windows;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The GTK secure message list window the GTK pieces keep open (moved whole from ActionManager.Batch.cs).
    /// </summary>
    public static partial class ActionManager
    {
        private static MessageListWindow secureMessageWindow;
    }
}
