using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The opened-connection service Kernel hands out: the sessions ConnectionManager has opened (one watcher
    /// each, added when the connector returns), kept until their result reports closed (an embedded view's
    /// result is disconnected when its container closes, an external one when its process ends). The opened
    /// list (navigation, tray, scripting) is rebuilt from the watchers: an embedded session is listed with its
    /// container, an external one with its process.
    /// </summary>
    public class OpenedConnectionService : IOpenedConnectionService
    {
        private readonly object sync = new object();

        private readonly List<ConnectionWatcher> watchers = new List<ConnectionWatcher>();

        private readonly Dictionary<Guid, string> titles = new Dictionary<Guid, string>();

        private OpenedConnection[] openedConnections = Array.Empty<OpenedConnection>();

        public string ServiceName => "OpenedConnectionService";

        public ConnectionWatcher[] ConnectionWatchers
        {
            get { lock (sync) return watchers.ToArray(); }
        }

        /// <summary>
        /// Whether the navigation shows the opened sessions (the macOS main window's Opened view).
        /// </summary>
        public bool IsCurrent => Kernel.UIService.ViewMode == ViewMode.Opened;

        public Connection LastOpenConnection { get; private set; }

        public OpenedConnection[] OpenedConnections
        {
            get { lock (sync) return openedConnections; }
        }

        public void AddOpenedConnection(ConnectionWatcher connectionWatcher)
        {
            if (connectionWatcher?.ConnectionResult == null)
                return;

            lock (sync)
            {
                watchers.Add(connectionWatcher);
            }

            LastOpenConnection = connectionWatcher.ConnectionResult.Connection;
            UpdateOpenedConnections();
        }

        /// <summary>
        /// The entry's own setting decides; Default follows the option for all entries (as the open action does).
        /// </summary>
        public bool AllowMultipleConnection(Connection connection)
        {
            var allowMultiple = connection.MetaInformation.AllowMultipleConnections;
            return allowMultiple == DefaultBoolean.Enabled || (allowMultiple == DefaultBoolean.Default && OptionManager.Options.AllowMultipleConnectionPerSession);
        }

        public void ClearLastOpenConnection() => LastOpenConnection = null;

        /// <summary>
        /// Closes every open session of the entry through its connector's result, then drops the closed ones.
        /// </summary>
        public void Close(Guid connectionId)
        {
            foreach (var watcher in ConnectionWatchers.Where(w => w.ConnectionResult.Connection?.ID == connectionId))
            {
                watcher.ConnectionResult.Close();
            }

            UpdateOpenedConnections();
        }

        public ConnectionWatcher Find(Guid id) => ConnectionWatchers.FirstOrDefault(w => !w.ConnectionResult.IsClosed && w.ConnectionResult.Connection?.ID == id);

        public ConnectionWatcher FindByConnectionType(Guid connectionID, ConnectionType connectionType)
            => ConnectionWatchers.FirstOrDefault(w => !w.ConnectionResult.IsClosed && w.ConnectionResult.Connection?.ID == connectionID && w.ConnectionResult.ConnectionType == connectionType);

        /// <summary>
        /// Brings the entry's open session forward; false when none of that type is open. The group takes no part
        /// in the match (an entry's ID is unique).
        /// </summary>
        public bool Focus(Guid id, ConnectionType connectionType, string groupName)
        {
            var watcher = FindByConnectionType(id, connectionType);
            if (watcher == null)
                return false;

            watcher.ConnectionResult.Focus();
            return true;
        }

        public bool IsOpened(Connection connection, bool checkForConnectionType = false)
        {
            if (connection == null)
                return false;

            return checkForConnectionType ? FindByConnectionType(connection.ID, connection.ConnectionType) != null : Find(connection.ID) != null;
        }

        /// <summary>
        /// A saved entry's new name is the title its open sessions are listed under.
        /// </summary>
        public void UpdateConnectionInfo(Connection connection)
        {
            if (connection == null)
                return;

            lock (sync)
            {
                if (!watchers.Any(w => w.ConnectionResult.Connection?.ID == connection.ID))
                    return;

                titles[connection.ID] = connection.Name;
            }

            UpdateOpenedConnections();
        }

        public void UpdateOpenedConnections()
        {
            lock (sync)
            {
                watchers.RemoveAll(w => w.ConnectionResult.IsClosed);

                foreach (var id in titles.Keys.Where(id => !watchers.Any(w => w.ConnectionResult.Connection?.ID == id)).ToArray())
                {
                    titles.Remove(id);
                }

                var opened = new List<OpenedConnection>();

                foreach (var watcher in watchers)
                {
                    var result = watcher.ConnectionResult;
                    var connection = result.Connection;
                    if (connection == null)
                        continue;

                    var title = titles.TryGetValue(connection.ID, out var saved) ? saved : connection.Name;

                    if (result is EmbeddedConnectionResult embedded)
                    {
                        if (embedded.EmbeddedContainer != null)
                            opened.Add(new OpenedConnectionEmbedded(connection.ID, result.ConnectionType, result.ConnectionSubType, title, watcher.StartDate, embedded.EmbeddedContainer));
                    }
                    else if (result.Process != null)
                    {
                        opened.Add(new OpenedConnectionProcess(connection.ID, result.ConnectionType, result.ConnectionSubType, title, OpenedMode.External, watcher.StartDate, result.Process));
                    }
                }

                openedConnections = opened.ToArray();
            }
        }
    }
}
