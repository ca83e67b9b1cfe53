/*
 * Tracks which embedded SSH terminal views are registered for broadcasting and whether each is
 * currently broadcasting, in one shared dictionary keyed by view. A view must be registered before
 * StartBroadcasting or StopBroadcasting affect it; other view types are ignored. Start and stop
 * update both the dictionary and the view's own IsBroadcasting flag. After each change the
 * management window reloads its list through RefreshBroadcast, which start and stop skip when the
 * caller passes refresh false.
 */
using System.Collections.Generic;
using Gtk;
using Daldevel.RemoteDesktopManager.Business;
using Client.Interfaces;
using Client.Views.Embedded;
using Client.Windows;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class TerminalBroadcastManager
    {
        /// <summary>
        /// A missing key means not registered, false means registered but idle, and true means
        /// broadcasting.
        /// </summary>
        public static readonly Dictionary<IEmbeddedView, bool> BroadcastingViews = new Dictionary<IEmbeddedView, bool>();

        private static ManageTerminalBroadcastWindow manageTerminalBroadcastWindow;

        public static ManageTerminalBroadcastWindow ManageBroadcastWindow
        {
            // Built on first access, so any register, unregister or refreshing start or stop call
            // creates the window if it does not exist yet.
            get => manageTerminalBroadcastWindow ?? (manageTerminalBroadcastWindow = new ManageTerminalBroadcastWindow());
            set
            {
                // The old window is destroyed before it is replaced; assigning null makes the next
                // get build a fresh one.
                manageTerminalBroadcastWindow?.Destroy();
                manageTerminalBroadcastWindow = value;
            }
        }

        public static bool CanBroadcast(Connection connection)
        {
            // Only SSH shell connections qualify; a null connection gives false.
            return connection != null && connection.ConnectionType == ConnectionType.SSHShell;
        }

        public static bool IsBroadcasting(IEmbeddedView freEmbeddedView)
        {
            if (freEmbeddedView == null)
            {
                return false;
            }

            // Views that are unregistered and views that are registered but idle both give false.
            return BroadcastingViews.ContainsKey(freEmbeddedView) && BroadcastingViews[freEmbeddedView];
        }

        public static void ShowManageBroadcastWindow()
        {
            if (ManageBroadcastWindow.Visible)
            {
                ManageBroadcastWindow.GrabFocus();
            }
            else
            {
                ManageBroadcastWindow.Show();
            }
        }

        public static void RegisterBroadcast(IEmbeddedView freEmbeddedView)
        {
            if (!(freEmbeddedView is EmbeddedSshTerminalView))
            {
                return;
            }

            // A duplicate registration returns early without a refresh, so an existing true value
            // is not reset.
            if (BroadcastingViews.ContainsKey(freEmbeddedView))
            {
                return;
            }

            // New views start registered but not broadcasting.
            BroadcastingViews.Add(freEmbeddedView, false);

            ManageBroadcastWindow.RefreshBroadcast();
        }

        public static void StartBroadcasting(IEmbeddedView freEmbeddedView, bool refresh = true)
        {
            // The pattern match also excludes null, so a null view returns without any change.
            if (!(freEmbeddedView is EmbeddedSshTerminalView embeddedSshTerminalView) || !BroadcastingViews.ContainsKey(embeddedSshTerminalView))
            {
                return;
            }

            // The dictionary and the view flag are set together so IsBroadcasting and the view's
            // own state agree.
            BroadcastingViews[embeddedSshTerminalView] = true;
            embeddedSshTerminalView.IsBroadcasting = true;

            if (refresh)
            {
                ManageBroadcastWindow.RefreshBroadcast();
            }
        }

        public static void StopBroadcasting(IEmbeddedView freEmbeddedView, bool refresh = true)
        {
            if (!(freEmbeddedView is EmbeddedSshTerminalView embeddedSshTerminalView) || !BroadcastingViews.ContainsKey(embeddedSshTerminalView))
            {
                return;
            }

            BroadcastingViews[embeddedSshTerminalView] = false;
            embeddedSshTerminalView.IsBroadcasting = false;

            if (refresh)
            {
                ManageBroadcastWindow.RefreshBroadcast();
            }
        }

        public static void UnregisterBroadcast(IEmbeddedView freEmbeddedView)
        {
            if (!(freEmbeddedView is EmbeddedSshTerminalView) || !BroadcastingViews.ContainsKey(freEmbeddedView))
            {
                return;
            }

            // Removes the view's entry whatever its broadcasting value was.
            BroadcastingViews.Remove(freEmbeddedView);

            ManageBroadcastWindow.RefreshBroadcast();
        }
    }
}
