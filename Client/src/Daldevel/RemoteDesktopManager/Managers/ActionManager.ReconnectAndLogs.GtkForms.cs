// GTK forms of ActionManager members moved whole from ActionManager.ShowTools.cs; the build holds their macOS forms in 024 src/Managers/ActionManager.Mac.cs.
using Client.Windows;
using Client.Windows.DataSourceManagement;
using Client.Windows.Entities;
using Client.Windows.Forms.Wizards;
using Client.Windows.Tools;
using Core;
using Daldevel.RemoteDesktopManager.Business.Connections.Attributes;
using Daldevel.RemoteDesktopManager.Forms;
using Gtk;
using System;
using Client;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using Client.Managers;
using Client.Mvc;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Tools;
using Client.Tools.Attributes;
using Client.Tools.DataBinding;
using Client.Tools.ScriptRunner;
using Client.Tools.ScriptRunner.Instances;
using Client.Tools.ScriptRunner.Instances.SQLInstanceSource;
using Client.Views.Dashboard;
using Client.Windows.Dialogs;
using Client.Windows.ManageVaultDriver;
using Client.Windows.TemporaryAccess;
using Daldevel.Licensing;
using Daldevel.Rpc;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.RemoteConsole;
using Daldevel.RemoteDesktopManager.RPCClient;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        public static void Reconnect(Connection connection)
        {
            if (connection is null)
            {
                return;
            }

            // Control state updates are suspended for the whole reconnect and always resumed in
            // the finally block.
            UIManager.DisableSetControlStates();
            try
            {
                var embeddedView = EmbeddedViewManager.GetEmbeddedView(connection);

                if (embeddedView != null)
                {
                    var connectionTypeDescriptor = ConnectionTypeService.Find(connection);

                    var reconnectMode = connection.ReconnectMode;
                    // Default defers to the global RDP reconnect option.
                    if (reconnectMode == ReconnectMode.Default)
                    {
                        reconnectMode = OptionManager.Options.RDPReconnectMode;
                    }

                    // The embedded view reconnects in place only when the type supports it, the
                    // mode is not a full Reconnect, and no full reconnect is forced. Any other
                    // case closes and reopens the session.
                    if (connectionTypeDescriptor is not null && connectionTypeDescriptor.SupportReconnectEmbedded && reconnectMode != ReconnectMode.Full && !ForceFullReconnect(connection))
                    {
                        embeddedView.Reconnect();
                        return;
                    }
                }

                // If the connection may not be closed, nothing happens, not even a reconnect.
                if (!ConnectionManager.CanCloseConnection(connection))
                {
                    return;
                }

                ConnectionManager.CloseConnection(connection);

                // A 500 ms pause sits between closing and reopening the session.
                UIManager.Sleep(500);

                OpenConnection(connection, new OpenConnectionParameter(OpenConnectionMode.Normal));
            }
            finally
            {
                UIManager.EnableSetControlStates();
            }

        }

        public static void SaveAsRootDashboardOverView()
        {
            var embeddedDashboardView = EmbeddedViewManager.Dashboard;
            // The root overview is only saved while the root is selected in the dashboard.
            if (embeddedDashboardView is not null && embeddedDashboardView.IsRootSelected)
            {
                DashboardSecondaryView.SaveAsRootDashboardOverView();
            }
        }

        public static void ShowAccessRequestList(AccessRequestStatus status)
        {
            using var dialog = new ViewTemporaryAccessRequestsWindow(status);
            dialog.Run();
        }

        public static void ShowLogFile(string text, string fileName, bool scrollToEnd, bool canClear)
        {
            UIManager.ShowLogFile(text, fileName, scrollToEnd, canClear);
        }
    }
}
