/*
 * Tracks which embedded SSH terminal views are registered for broadcast and which of them are
 * broadcasting, and keeps the manage-broadcast window refreshed. RegisterBroadcast adds a view to
 * BroadcastingViews with the flag false. StartBroadcasting and StopBroadcasting set both the
 * dictionary flag and the view's IsBroadcasting property, and UnregisterBroadcast removes the
 * entry. These calls ignore views that are not EmbeddedSshTerminalView, and start and stop also
 * ignore views that were never registered. ManageBroadcastWindow creates the window on first
 * access, so any refresh may construct it.
 */
using System.Collections.Generic;
using Client;
using Client.Interfaces;
using Client.Views.Embedded;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class TerminalBroadcastManager
    {
        private static ManageTerminalBroadcastWindow manageTerminalBroadcastWindow;

        public static ManageTerminalBroadcastWindow ManageBroadcastWindow
        {
            get { return manageTerminalBroadcastWindow ?? (manageTerminalBroadcastWindow = new ManageTerminalBroadcastWindow()); }
            // Setting destroys the previous window before storing the new one. Assigning null
            // makes the next get create a fresh window.
            set
            {
                manageTerminalBroadcastWindow?.Destroy();
                manageTerminalBroadcastWindow = value;
            }
        }

        /// <summary>
        /// The key is a registered view and the value is whether it is broadcasting. A missing key
        /// and a false value both read as not broadcasting.
        /// </summary>
        public static readonly Dictionary<IEmbeddedView, bool> BroadcastingViews = new Dictionary<IEmbeddedView, bool>();

        public static bool CanBroadcast(Connection connection)
        {
            return connection != null && connection.ConnectionType == ConnectionType.SSHShell;
        }

        public static bool IsBroadcasting(IEmbeddedView freEmbeddedView)
        {
            if (freEmbeddedView == null)
                return false;

            return BroadcastingViews.ContainsKey(freEmbeddedView) && BroadcastingViews[freEmbeddedView];
        }

        public static void ShowManageBroadcastWindow()
        {
            if (ManageBroadcastWindow.Visible)
            {
                ManageBroadcastWindow.GrabFocus();
                return;
            }

            ManageBroadcastWindow.Show();
        }

        public static void RegisterBroadcast(IEmbeddedView freEmbeddedView)
        {
            if (!(freEmbeddedView is EmbeddedSshTerminalView))
                return;

            // Registering the same view twice keeps its existing flag and skips the refresh.
            if (!BroadcastingViews.ContainsKey(freEmbeddedView))
            {
                BroadcastingViews.Add(freEmbeddedView, false);
                ManageBroadcastWindow.RefreshBroadcast();
            }
        }

        /// <summary>
        /// With refresh false, RefreshBroadcast is skipped and the window stays out of date until
        /// another refresh happens.
        /// </summary>
        public static void StartBroadcasting(IEmbeddedView freEmbeddedView, bool refresh = true)
        {
            if (!(freEmbeddedView is EmbeddedSshTerminalView sshTerminalView))
                return;

            if (BroadcastingViews.ContainsKey(sshTerminalView))
            {
                BroadcastingViews[sshTerminalView] = true;
                sshTerminalView.IsBroadcasting = true;

                if (refresh)
                    ManageBroadcastWindow.RefreshBroadcast();
            }
        }

        public static void StopBroadcasting(IEmbeddedView freEmbeddedView, bool refresh = true)
        {
            if (!(freEmbeddedView is EmbeddedSshTerminalView sshTerminalView))
                return;

            if (BroadcastingViews.ContainsKey(sshTerminalView))
            {
                BroadcastingViews[sshTerminalView] = false;
                sshTerminalView.IsBroadcasting = false;

                if (refresh)
                    ManageBroadcastWindow.RefreshBroadcast();
            }
        }

        public static void UnregisterBroadcast(IEmbeddedView freEmbeddedView)
        {
            if (!(freEmbeddedView is EmbeddedSshTerminalView))
                return;

            if (BroadcastingViews.ContainsKey(freEmbeddedView))
            {
                BroadcastingViews.Remove(freEmbeddedView);
                ManageBroadcastWindow.RefreshBroadcast();
            }
        }
    }
}
