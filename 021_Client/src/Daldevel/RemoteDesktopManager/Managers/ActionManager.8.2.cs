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

        public static Connection[] PrepareBatchEdit(bool checkSupport, IConnectionSource source, bool useSelection = false, bool batchEditInformation = false)
        {
            var parentConnections = source.CurrentConnections; // Get selected connection
            // Null means nothing was selected; an empty array means the selection expanded to
            // nothing. Callers can tell the two apart.
            if (ArrayUtils.IsNullOrEmpty(parentConnections))
            {
                return null;
            }
            // Expands the selection with its subconnections, so a folder selection batch-edits
            // everything under it; the results still have to pass the view check below.
            var connections = ConnectionManager.RefreshConnections(parentConnections, false, null).Connections; // Get selected connection and all subconnections
            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                return Array.Empty<Connection>();
            }

            // The root-view default comes from the engine of the focused connection, and is then
            // applied to every connection in the selection.
            var currentRoleCanViewRootDefault = EngineCurrencyManager.EngineOrDefault(source.CurrentConnection).Role.CanViewRootDefault;

            var connectionsToBatchEdit = new List<Connection>();
            connectionsToBatchEdit.AddRange(connections.Where(connection => EngineCurrencyManager.EngineOrDefault(connection).Role.CanView(connection, currentRoleCanViewRootDefault)));

            // Clones are edited so the loaded connections stay untouched until a batch save; the
            // clones are also what gets returned when support is not checked.
            connections = connectionsToBatchEdit.Select(c => c.Clone()).ToArray();

            if (!checkSupport)
            {
                return connections;
            }

            connectionsToBatchEdit.Clear();
            // Narrows the cloned set to types that support batch edit. Validation below still runs
            // on the full cloned set, so one unsupported entry can make the whole result empty.
            connectionsToBatchEdit = connections.Where(connection => ConnectionTypeManager.SupportBatchEdit(connection.ConnectionType, connection.ConnectionSubType)).ToList();

            if (connectionsToBatchEdit.Count == 0)
            {
                UIManager.ShowMessage(MsgResources.BatchEditIsNotSupportedForAnySelectedTypeOfSession);
                // Returns null, not an empty array, once the user has been told that no selected
                // type is supported.
                return null;
            }

            var connectionsTobatchEdit = connectionsToBatchEdit.ToArray();

            if (batchEditInformation)
            {
                // When validation fails the result is an empty array, not null, so callers see
                // "nothing to edit" without a second message.
                return ValidateBatchEditInformation(connections) ? connectionsTobatchEdit : Array.Empty<Connection>();
            }

            return ValidateBatchEdit(connections) ? connectionsTobatchEdit : Array.Empty<Connection>();
        }



        public static void RepositoriesManagement()
        {
            ShowSecurityManagement(new SecurityManagementOpenParameters(SecurityManagementOpenMode.DataSources));
        }












        public static void ResetAllSavedCredentials(IConnectionSource source)
        {
            // Support is not checked here, so every viewable connection in the selection,
            // including subconnections, gets its credentials cleared.
            var connectionsTobatchEdit = PrepareBatchEdit(false, source);

            if (!ValidateBatchEdit(connectionsTobatchEdit))
            {
                return;
            }

            if (UIManager.ShowYesNoQuestionMessage(MsgResources.ConfirmResetAllCredential))
            {
                BatchEdit(connectionsTobatchEdit, aConnection => aConnection.ClearCredential(), source);
            }
        }

        public static void ResetAllSavedPasswords(IConnectionSource source)
        {
            var connectionsToBatchEdit = PrepareBatchEdit(false, source);

            if (!ValidateBatchEdit(connectionsToBatchEdit))
            {
                return;
            }

            if (UIManager.ShowYesNoQuestionMessage(MsgResources.ConfirmResetPassword))
            {
                BatchEdit(connectionsToBatchEdit, aConnection => aConnection.ClearPassword(), source);
            }
        }










        public static void SaveAsAdministrationDashboardOverView()
        {
            EmbeddedViewManager.Dashboard?.SaveAsAdministrationDashboardOverView();
        }

        public static void SaveAsRootPamDashboardOverview()
        {
            if (EmbeddedViewManager.Dashboard is not null)
            {
                DashboardSecondaryView.SaveAsRootDashboardOverView();
            }
        }

        public static void SignOutRDMOAccount()
        {
            CloudManager.Logout(true);
            UIManager.FrmMain.SetControlStates();
        }




        public static void ShowDiagnostic()
        {
            if (diagnosticWindow != null)
            {
                return;
            }

            diagnosticWindow = new DiagnosticWindow();
            // The reference is cleared on close so the next call opens a new diagnostic window
            // instead of returning early.
            diagnosticWindow.DeleteEvent += (_, _) => diagnosticWindow = null;
            diagnosticWindow.Show();
        }

        public static void ShowNetworkScan()
        {
            EmbeddedViewManager.FocusNetworkScanView();
        }

        public static void ShowProfiler()
        {
            if (ProfileManager.Viewer is { } viewer)
            {
                // An existing viewer is only brought forward when it is a ProfilingViewerWindow;
                // any other viewer type is left as it is.
                if (viewer is ProfilingViewerWindow profilingViewerWindow)
                {
                    profilingViewerWindow.Present();
                }
            }
            else
            {
                var profilingViewer = new ProfilingViewerWindow();
                ProfileManager.Viewer = profilingViewer;
                profilingViewer.ClearAll();
                profilingViewer.Show();
            }
        }

        public static void ShowHandbookSearch()
        {
            // A new handbook window is created when none exists or the existing one did not take
            // focus.
            UIManager.FrmHandbookSearch?.GrabFocus();
            if (UIManager.FrmHandbookSearch?.IsFocus != true)
            {
                UIManager.FrmHandbookSearch = new Windows.Handbook.HandbookSearchWindow();
                UIManager.FrmHandbookSearch.ShowAll();
            }
        }


        public static void SelectAndOpen(IConnectionSource source)
        {
            if (source?.CurrentConnection == null)
            {
                return;
            }

            // The connection is kept before the switch, because the vault switch can change or
            // drop the selection.
            var currentConnection = source.CurrentConnection;

            SwitchToConnectionRepository(source.CurrentConnection);

            // Connection can be lost if the switch to the datasource was not successfull or if the connection was removed
            if (source?.CurrentConnection == null)
            {
                return;
            }

            // If the selected connection after the switch to the datasource do not match, annule the connection opening
            if (source.CurrentConnection.ID != currentConnection.ID)
            {
                return;
            }

            OpenConnections(OpenConnectionMode.Normal, source, source.IsGroupSelected);
        }




    }
}
