/*
 * Keeps a registry of terminal containers, each with an on/off broadcasting flag, and forwards
 * input typed in one broadcasting terminal to every other broadcasting terminal. RegisterTerminal
 * adds a container switched off. Start/StopBroadcasting flip the flag and mirror it onto the
 * container and any managed terminal. UnregisterTerminal drops the container. A container must be
 * registered before start or stop has any effect. After every change the whole dictionary is
 * pushed to the management window, which is created on first access.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    using Foundation;
    using System.Collections.Generic;
    using System.Linq;

    using Business;
    using Business.Macros;

    using Client;
    using Client.RemoteDesktopManager;
    using Client.RemoteDesktopManager.Managers;
    
    public static class TerminalBroadcastManager
    {
        #region Members

        private static ManageTerminalBroadcastWindowController _manageTerminalBroadcastWindowController;
        /// <summary>
        /// Keyed by container instance. Lookups from a view compare the container's EmbeddedView by
        /// reference.
        /// </summary>
        private static readonly Dictionary<IEmbeddedContainerView, bool> _broadcasting = new Dictionary<IEmbeddedContainerView, bool>();

        #endregion

        #region Properties

        /// <summary>
        /// Created lazily, so the first registration creates the window controller even if the
        /// window is never shown.
        /// </summary>
        private static ManageTerminalBroadcastWindowController ManageTerminalBroadcastWindowController
        {
            get
            {
                if (_manageTerminalBroadcastWindowController == null)
                {
                    _manageTerminalBroadcastWindowController = new ManageTerminalBroadcastWindowController();
                }

                return _manageTerminalBroadcastWindowController;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// The sender must be the view of a registered container that is switched on. Example: with
        /// A and B on and C off, input from A reaches only B, and input from C goes nowhere.
        /// </summary>
        public static void Broadcast(NSData data, IBroadcastableTerminal broadcaster)
        {
            if (data == null || broadcaster == null)
                return;

            var key = _broadcasting.Keys.FirstOrDefault(context => ReferenceEquals(context.EmbeddedView, broadcaster));

            if (key == null || (!_broadcasting.Keys.Contains(key) || !_broadcasting[key]))
                return;

            foreach (var broadcasting in _broadcasting)
            {

                if (broadcasting.Value == false)
                    continue;

                // Skipping the source container keeps the data from being echoed back into the
                // terminal it came from.
                if (!ReferenceEquals(broadcasting.Key, key))
                {
                    // Only recipients whose view is IBroadcastableTerminal receive input here.
                    // Managed-only terminals get no SendInput call.
                    if (broadcasting.Key.EmbeddedView is IBroadcastableTerminal recipient)
                    {
                        recipient.SendInput(data);
                    }
                }
            }
        }

        /// <summary>
        /// Only Local and SSHShell connection types qualify. A null connection gives false.
        /// </summary>
        public static bool CanBroadcast(Connection connection)
        {
            if (connection == null)
                return false;

            return connection.ConnectionType == ConnectionType.Local || connection.ConnectionType == ConnectionType.SSHShell;
        }

        public static bool CanBroadcast(IEmbeddedView view)
        {
            if (view == null)
                return false;

            return view is IBroadcastableTerminal || view is IManagedBroadcastableTerminal;
        }

        /// <summary>
        /// An unregistered view reports false, the same as one that is registered but switched off.
        /// </summary>
        public static bool IsBroadcasting(IEmbeddedView view)
        {
            if (view == null)
                return false;

            var container = _broadcasting.Keys.FirstOrDefault(context => ReferenceEquals(context.EmbeddedView, view));

            if (container == null)
                return false;

            return IsBroadcasting(container);
        }

        public static bool IsBroadcasting(IEmbeddedContainerView container)
        {
            if (_broadcasting.Keys.Contains(container))
                return _broadcasting[container];
            else
                return false;
        }

        /// <summary>
        /// Duplicate registrations and views that are not broadcastable terminals are ignored
        /// without refreshing the window.
        /// </summary>
        public static void RegisterTerminal(IEmbeddedContainerView container)
        {
            if (container == null || _broadcasting.Keys.Contains(container))
                return;

            if (container.EmbeddedView is IBroadcastableTerminal || container.EmbeddedView is IManagedBroadcastableTerminal)
            {
                _broadcasting.Add(container, false);
                ManageTerminalBroadcastWindowController.Refresh(_broadcasting);
            }
        }

        public static void ShowManageBroadcastWindow()
        {
            // A fresh NSObject is passed as the sender to the window calls.
            var sender = new NSObject();

            // The window is shown only when hidden, but it is always made key and brought to the
            // front.
            if (!ManageTerminalBroadcastWindowController.Visible)
            {
                ManageTerminalBroadcastWindowController.ShowWindow(sender);
            }

            ManageTerminalBroadcastWindowController.Window.MakeKeyAndOrderFront(sender);
        }

        /// <summary>
        /// The flag is set in three places: the dictionary entry, the container, and a managed
        /// terminal when the view is one. The window then refreshes.
        /// </summary>
        public static void StartBroadcasting(IEmbeddedContainerView container)
        {
            if (container == null || !_broadcasting.Keys.Contains(container))
                return;

            if (container.EmbeddedView is IBroadcastableTerminal || container.EmbeddedView is IManagedBroadcastableTerminal)
            {
                _broadcasting[container] = true;
                container.IsBroadcasting = true;

                if (container.EmbeddedView is IManagedBroadcastableTerminal managedBroadcastableTerminal)
                {
                    managedBroadcastableTerminal.IsBroadcasting = true;
                }

                ManageTerminalBroadcastWindowController.Refresh(_broadcasting);
            }
        }

        public static void StopBroadcasting(IEmbeddedContainerView container)
        {
            if (container == null || !_broadcasting.Keys.Contains(container))
                return;

            if (container.EmbeddedView is IBroadcastableTerminal || container.EmbeddedView is IManagedBroadcastableTerminal)
            {
                _broadcasting[container] = false;
                container.IsBroadcasting = false;

                if (container.EmbeddedView is IManagedBroadcastableTerminal managedBroadcastableTerminal)
                {
                    managedBroadcastableTerminal.IsBroadcasting = false;
                }

                ManageTerminalBroadcastWindowController.Refresh(_broadcasting);
            }
        }

        /// <summary>
        /// Removal does not check the view type, and it clears the container and managed-terminal
        /// flags so no stale broadcasting state remains.
        /// </summary>
        public static void UnregisterTerminal(IEmbeddedContainerView container)
        {
            if (container == null || !_broadcasting.Keys.Contains(container))
                return;

            _broadcasting.Remove(container);
            container.IsBroadcasting = false;

            if (container.EmbeddedView is IManagedBroadcastableTerminal managedBroadcastableTerminal)
            {
                managedBroadcastableTerminal.IsBroadcasting = false;
            }

            ManageTerminalBroadcastWindowController.Refresh(_broadcasting);
        }

        /// <summary>
        /// Same removal as the container overload, after finding the container whose view is this
        /// instance. Unknown views are ignored.
        /// </summary>
        public static void UnregisterTerminal(IEmbeddedView view)
        {
            if (view == null)
                return;

            var container = _broadcasting.Keys.FirstOrDefault(context => ReferenceEquals(context.EmbeddedView, view));
            
            if (container == null)
                return;

            _broadcasting.Remove(container);
            container.IsBroadcasting = false;

            if (container.EmbeddedView is IManagedBroadcastableTerminal managedBroadcastableTerminal)
            {
                managedBroadcastableTerminal.IsBroadcasting = false;
            }

            ManageTerminalBroadcastWindowController.Refresh(_broadcasting);
        }
        #endregion
    }
}
