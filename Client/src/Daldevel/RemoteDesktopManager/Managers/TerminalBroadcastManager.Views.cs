using System.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// TerminalBroadcastManager's start and stop in the form the action states and the GTK menus
    /// write: the embedded view instead of its container. The container is the open tab holding
    /// the view; a view in no tab is ignored, as the container forms ignore an unknown container.
    /// The container forms always refresh the broadcast window, which is what refresh asks.
    /// </summary>
    internal static class TerminalBroadcastManagerViews
    {
        extension(TerminalBroadcastManager)
        {
            public static void StartBroadcasting(IEmbeddedView view, bool refresh = true) => TerminalBroadcastManager.StartBroadcasting(FindContainer(view));

            public static void StopBroadcasting(IEmbeddedView view, bool refresh = true) => TerminalBroadcastManager.StopBroadcasting(FindContainer(view));

            /// <summary>The GTK terminal views' registration, in the same form: the tab holding the view.</summary>
            public static void RegisterBroadcast(global::Client.Interfaces.IEmbeddedView view) => TerminalBroadcastManager.RegisterTerminal(FindContainer(view));

            public static void UnregisterBroadcast(global::Client.Interfaces.IEmbeddedView view) => TerminalBroadcastManager.UnregisterTerminal(FindContainer(view));
        }

        private static IEmbeddedContainerView FindContainer(object view)
        {
            return view == null ? null : EmbeddedViewManager.Children.FirstOrDefault(c => ReferenceEquals(c.EmbeddedView, view));
        }
    }
}
