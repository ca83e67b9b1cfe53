using Daldevel.RemoteDesktopManager.Business;
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Client.Windows.Select;
using Gtk;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// BrowseSessions, moved whole from ActionManager.ImportAndBrowse.cs (a copy piece that stays out of the
    /// build): no built piece holds it, and RDMJumpWindow calls it.
    /// </summary>
    public static partial class ActionManager
    {
        /// <summary>
        /// Filters are applied in order: connection types, then ignored IDs, then the predicate. A
        /// null or empty type or ID array skips that filter. The source is the private vault list
        /// when isUserVault is true.
        /// </summary>
        public static Business.Connection BrowseSessions(ConnectionType[] connectionTypes, Guid[] ignoreConnections = null, Predicate<Business.Connection> predicate = null, bool isUserVault = false)
        {
            Business.Connection[] connections = isUserVault ? PrivateConnectionManager.Connections : ConnectionManager.Connections;

            if (!ArrayUtils.IsNullOrEmpty(connectionTypes))
            {
                connections = connections.Where(c => connectionTypes.Contains(c.ConnectionType)).ToArray();
            }

            if (!ArrayUtils.IsNullOrEmpty(ignoreConnections) && ignoreConnections != null)
            {
                connections = connections.Where(c => ignoreConnections.All(g => g != c.ID)).ToArray();
            }

            if (predicate != null)
            {
                connections = connections.Where(c => predicate(c)).ToArray();
            }

            using (SelectEntryWindow frm = new SelectEntryWindow()
                   {
                       HeaderTitle = UIResources.lblMatchingEntrieslist,
                       HeaderImage = ImageResources.RibbonSessionLarge
                   })
            {
                frm.LoadConnectionList(connections);

                if (frm.Run() != (int) ResponseType.Ok)
                {
                    return null;
                }

                return frm.SelectedConnection;
            }
        }
    }
}
