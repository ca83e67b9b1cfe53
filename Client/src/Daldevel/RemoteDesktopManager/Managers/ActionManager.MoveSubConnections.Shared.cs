// Members of ActionManager moved whole from ActionManager.TemplatesAndMessages.cs (a GTK piece): they use no GTK type and the macOS side calls them.
using System;
using Client;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Daldevel.Cadeau;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.IdentityModel;
using Daldevel.Licensing;
using Daldevel.NetworkManagement;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Device;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.ConnectionShare;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.ConnectionShare;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Helpers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Resources;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Text;
using Daldevel.Utils;
using RemoteDesktopManager.AddOn;
using Client.Windows;
using Client.Windows.DaldevelSend;
using Client.Windows.Management;
using Client.Views.Embedded;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region UI Rule
    public static partial class ActionManager
    {
        /// <summary>
        /// Both overloads return null. The error is shown only when the argument is not null.
        /// </summary>
        private static ConnectionResult ShowUnableToExecute(Connection connection)
        {
            if (connection == null)
                return null;

            UIManager.ShowErrorMessage(MsgResources.UnableToExecuteAction);
            return null;
        }
        public static ConnectionResult ShowUnableToExecute(Connection[] currentConnections)
        {
            if (currentConnections == null)
                return null;

            UIManager.ShowErrorMessage(MsgResources.UnableToExecuteAction);
            return null;
        }

        /// <summary>
        /// Moves every entry whose ParentID equals this connection's ID, compared without case,
        /// into the connection's group.
        /// </summary>
        private static void MoveSubConnections(ConnectionEngine engine, Connection connection)
        {
            // Clone because we will change the group of all connections and then the sub connection will have the new group
            Connection[] subConnections = engine.Connections.OrEmpty().Where(c => string.Equals(c.ParentID, connection.ID.ToString(), StringComparison.OrdinalIgnoreCase)).Select(c => c.Clone(true)).ToArray();

            // When the data source allows the rename only offline, nothing happens online. The
            // other path saves each entry one by one.
            if (engine.DataSource.SupportsSubConnectionGroupRename)
            {
                if (OfflineManager.IsOffline)
                {
                    // Offline, the group changes happen inside one batch. The batch is ended even
                    // if an assignment throws.
                    OfflineManager.BeginBatch(engine);
                    try
                    {
                        subConnections.ForEach(c =>
                        {
                            c.Group = connection.Group;
                            ConnectionManager.SaveConnection(engine.DataSource, c);
                        });
                    }
                    finally
                    {
                        OfflineManager.EndBatchAsync(engine);
                    }

                    // We could wait for the async call but since we begin and end the batch, the Data version will change and then we just need the Data version to be refresh.
                    ConnectionManager.LoadConnectionsFromOffline(engine, true);
                }
            }
            else
            {
                // This dataSource do not allow to rename sub connection.
                // Need to save each connection and update the group
                subConnections.ForEach(c =>
                                       {
                                           c.Group = connection.Group;
                                           ConnectionManager.SaveConnection(engine.DataSource, c);
                                       });
            }
        }
    }
    #endregion
}
