// GTK forms of ActionManager members moved whole from ActionManager.TemplatesAndMessages.cs; the build holds their macOS forms in 024 src/Managers/ActionManager.Mac.cs.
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
using Gtk;
using RemoteDesktopManager.AddOn;
using Client.Windows;
using Client.Windows.DaldevelSend;
using Client.Windows.Management;
using Client.Views.Embedded;

namespace Daldevel.RemoteDesktopManager.Managers
{
    using TerminalCommandPaletteWindow = Client.Windows.TerminalCommandPaletteWindow;

    #region UI Rule
    public static partial class ActionManager
    {
        /// <summary>
        /// Opens security management only on an advanced data source.
        /// </summary>
        private static void ShowSecurityManagement(SecurityManagementOpenParameters parameters)
        {
            var dataSource = ConnectionManager.DataSource;
            if (!dataSource.IsAdvancedDataSource)
            {
                return;
            }
            if (parameters == null)
            {
                return;
            }

            // Setup mode keeps None, and any mode not listed also needs None.
            SecurityRoleDataSourceRight mode = SecurityRoleDataSourceRight.None;
            switch (parameters.Mode)
            {
                case SecurityManagementOpenMode.Setup:
                    mode = SecurityRoleDataSourceRight.None;
                    break;
                case SecurityManagementOpenMode.UserConfig:
                case SecurityManagementOpenMode.RoleConfig:
                    mode = SecurityRoleDataSourceRight.UsersAndGroupsManagement;
                    break;
                case SecurityManagementOpenMode.ExportConfig:
                    mode = SecurityRoleDataSourceRight.ConfigExport;
                    break;
                case SecurityManagementOpenMode.ActiveSessionConfig:
                    mode = SecurityRoleDataSourceRight.ActiveSessionsManagement;
                    break;
            }
            // The window opens only if the role has the right for the chosen mode.
            if (!dataSource.Engine.Role.HasAccess(mode))
            {
                return;
            }

            // The web UI is used when the data source supports it for the mode; otherwise the
            // local window is shown.
            if (dataSource.Security.IsWebUISupported(parameters.Mode))
            {
                dataSource.Security.OpenWebUI(parameters.Mode);
            }
            else
            {
                using (var frmManagement = new UserAndSecurityManagementWindow(parameters))
                {
                    if (frmManagement.Initialize(dataSource))
                    {
                        frmManagement.Run();
                    }
                    // Repositories and connections are refreshed even if initialization failed or
                    // the window was closed.
                    RepositoryManager.Refresh(true);
                    UIManager.FrmMain.RefreshRepositories();
                    RefreshConnections();
                }
            }
        }

        /// <summary>
        /// Shows the password of a data entry, credential or group. Other types and unsupported
        /// entries are ignored.
        /// </summary>
        private static void ViewEntryPassword(Connection connection)
        {
            if (connection == null)
            {
                return;
            }
            if (!connection.IsSupported())
            {
                return;
            }

            if (connection.ConnectionType != ConnectionType.DataEntry && connection.ConnectionType != ConnectionType.Credential && connection.ConnectionType != ConnectionType.Group)
            {
                return;
            }

            OpenSessionComment messageComment;
            try
            {
                // The comment for the password-view audit is asked for before anything is shown.
                // Cancelling it shows no password.
                messageComment = ConnectionManager.GetMessagePasswordViewed(connection, null);
            }
            catch (UserCancelConnectionException)
            {
                return;
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connection))
            {
                return;
            }

            // Administrator-only passwords are refused to other users before any credentials are
            // extracted.
            if (connection.ConnectionType == ConnectionType.DataEntry && connection.DataEntry.PasswordForAdministrator && !connection.EngineOrDefault().Context.IsAdministrator)
            {
                UIManager.ShowWarningMessage(MsgResources.ThePasswordIsOnlyAvailableForAnAdministrator);
                return;
            }

            try
            {
                bool fromUserRequest = connection.EngineOrDefault().Security.CanViewPassword(connection, false);
                var info = ConnectionManager.ExtractCredentials(connection, true, fromUserRequest.ToCredentialResolveMode());
                if (info != null)
                {

                    // A view is recorded only when a password is really present.
                    if (!string.IsNullOrEmpty(info.Password))
                    {
                        DataEntryConnectionTypeManager.TouchViewPassword(connection, messageComment);
                    }
                    using (var frmShow = new ViewPasswordWindow(connection, info, messageComment))
                    {
                        frmShow.Run();
                    }
                }
            }
            catch (Exception exception)
            {
                LogManager.LogDebug(exception);
            }
            
            // An entry checked out automatically to view the password is checked back in
            // afterwards, also after an error.
            if (ConnectionStateManager.IsAutomaticCheckOut(connection) && connection.IsCheckedOut())
            {
                ActionManager.CheckIn(connection);
            }
        }
    }
    #endregion
}
