/*
 * Private helpers of the static ActionManager partial class for the Mac client. They export
 * entries to files through a save panel, search a tree for nodes by a path-like tag, open security
 * management after rights checks, show an entry's password in a sheet, optionally refresh an entry
 * before editing, and make small decisions about default open mode, gateway reconnects and PAM
 * checkout status. Most helpers return early on null input or missing rights instead of throwing.
 * The sheet-based helpers create a view controller, run it through
 * DialogHelper.RunSheetForController and release it in a finally block, so the controller is
 * released even if the sheet throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.PublicApi;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presentation;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Wayk;
using Daldevel.Server.Clients;
using Daldevel.Server.Clients.Pam;
using Daldevel.Server.Localization;
using Daldevel.Server.Managers.Pam.Enums;
using Daldevel.Server.Pam.Dto;
using Daldevel.Server.ViewControllers.Pam;
using Daldevel.Server.Views.Pam;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        #region Method

        /// <summary>
        /// Chooses the save-panel filter and suggested file name from the export type, then calls
        /// the matching ImportExportService writer. The user can cancel the panel, which skips the
        /// export. An empty array returns before any panel is shown.
        /// </summary>
        static void ExportConnectionsPrivate(Daldevel.RemoteDesktopManager.Business.Connection[] connections, Daldevel.RemoteDesktopManager.ConnectionExportType connectionExportType, string encryptionKey, NSWindow parentWindow)
        {
            if (connections.Any())
            {
                // The localized default name is shared by the Csv, Rdm and Xml branches. Only Html
                // replaces it.
                string selectedConnectionName = Localization.GetMacLocalization().Export;

                switch (connectionExportType)
                {
                    case ConnectionExportType.Csv:
                    // Rdm falls through to the Csv case, so both types write a zip-filtered file
                    // through ExportConnectionToCsvFile.
                    case ConnectionExportType.Rdm:
                        {
                            string filename = DialogHelper.ShowSavePanel(FilterConsts.ZIP_FILTER, selectedConnectionName, true, true, parentWindow);

                            if (!string.IsNullOrEmpty(filename))
                            {
                                ImportExportService.ExportConnectionToCsvFile(connections, filename, encryptionKey);
                            }
                        }
                        break;
                    case ConnectionExportType.Html:
                        {
                            selectedConnectionName = Localization.GetMacLocalization().ExportHtml;
                            // With a single entry named "Server1", the suggested name becomes
                            // "Server1.html". With two or more entries, the localized HTML export
                            // name is kept.
                            if (connections.Count() == 1)
                            {
                                selectedConnectionName = connections.First().NameExpanded + ".html";
                            }

                            string filename = DialogHelper.ShowSavePanel(FilterConsts.HTML_FILTER, selectedConnectionName, true, true, parentWindow);

                            if (!string.IsNullOrEmpty(filename))
                            {
                                ImportExportService.ExportConnectionToHtmlFile(connections, filename, encryptionKey);

                                // Once the HTML file is written, it is opened with the browser
                                // service so the user sees the exported result.
                                var res = WebBrowserService.OpenBrowser(filename);
                            }
                        }

                        break;
                    // WaykNow has no export action in this method and falls straight to break.
                    case ConnectionExportType.WaykNow:
                        break;
                    case ConnectionExportType.Xml:
                        {
                            string filename = DialogHelper.ShowSavePanel(FilterConsts.ZIP_FILTER, selectedConnectionName, true, true, parentWindow);

                            if (!string.IsNullOrEmpty(filename))
                            {
                                ImportExportService.ExportConnectionToXmlFile(connections, filename, encryptionKey);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Depth-first search that returns the given node and all its descendants whose string Tag
        /// matches. The parent comes before its children in the result. A null node or a null or
        /// empty tag yields an empty array rather than null. Nodes with non-string tags are skipped
        /// but their children are still searched.
        /// </summary>
        static global::Client.ITreeListNode[] FindNodesByTag(global::Client.ITreeListNode node, string tag)
        {
            if (node == null)
            {
                return new global::Client.TreeListNode[0];
            }

            if (string.IsNullOrEmpty(tag))
            {
                return new global::Client.TreeListNode[0];
            }

            var nodes = new List<global::Client.ITreeListNode>(1);
            var nodeTag = ((global::Client.ITagNode)node).Tag as string;

            if (nodeTag != null)
            {
                // The backslash makes matching work on whole path segments. A tag "A" matches "A"
                // and "A\B" but not "AB".
                if (nodeTag == tag || nodeTag.StartsWith(tag + "\\"))
                {
                    nodes.Add(node);
                }
            }

            // Recursion runs on every child whether or not this node matched, so matches deeper in
            // the tree are found under non-matching parents.
            foreach (global::Client.ITreeListNode child in node.Nodes)
            {
                var childNodes = FindNodesByTag(child, tag);
                if (childNodes != null && childNodes.Length != 0)
                {
                    nodes.AddRange(childNodes);
                }
            }

            return nodes.ToArray();
        }

        /// <summary>
        /// Opens security management only if the feature is present and the user has the right
        /// required for the mode. The data source's web UI is preferred when it supports the mode.
        /// Otherwise a native sheet is run, and repositories and connections are refreshed after it
        /// closes.
        /// </summary>
        private static void InternalOpenSecurityManagement(Daldevel.RemoteDesktopManager.SecurityManagementOpenMode mode, Daldevel.RemoteDesktopManager.SecurityManagementOpenMode[] route = null, string path = null)
        {
            if (!SecurityManager.HasSecurityManagement())
            {
                return;
            }

            // Modes not listed in the switch keep the View right.
            var right = SecurityRoleDataSourceRight.View;

            switch (mode)
            {
                case SecurityManagementOpenMode.Role:
                    {
                        right = SecurityRoleDataSourceRight.View;
                    }
                    break;
                case SecurityManagementOpenMode.RoleForAddUser:
                    {
                        right = SecurityRoleDataSourceRight.Edit;
                    }
                    break;
                case SecurityManagementOpenMode.RoleForEditUser:
                    {
                        right = SecurityRoleDataSourceRight.ManagePassword;
                    }
                    break;
                case SecurityManagementOpenMode.RoleForDeleteUser:
                    {
                        right = SecurityRoleDataSourceRight.Delete;
                    }
                    break;
                case SecurityManagementOpenMode.SecurityRoleRightAssignment:
                    {
                        right = SecurityRoleDataSourceRight.ManageRoleRight;
                    }
                    break;
            }

            if (!SecurityRoleManager.HasAccess(right))
            {
                return;
            }

            // The web UI path returns without the refresh below, because no native sheet was run.
            if (ConnectionManager.DataSource.Security.IsWebUISupported(mode))
            {
                ConnectionManager.DataSource.Security.OpenWebUI(mode);
                return;
            }

            var controller = new SecurityManagementViewController(mode);

            try
            {
                DialogHelper.RunSheetForController(controller);
            }
            finally
            {
                controller.Release();
            }

            // The refresh runs after the sheet closes so that changes made in it are reflected in
            // the repository list and the connection tree.
            RepositoryManager.Refresh(true);
            MainForm.Instance.RefreshRepositories();
            RefreshConnections(true);
        }

        /// <summary>
        /// Credential entries delegate to ViewCredentialPassword. DataEntry and Group entries go
        /// through a status check, an admin-only check for data entries, and credential extraction
        /// before the password sheet is shown. Other connection types do nothing.
        /// </summary>
        static void ViewCredentialPasswordPrivate(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            if (connection.ConnectionType == ConnectionType.Credential)
            {
                ViewCredentialPassword(connection);
            }
            else if (connection.ConnectionType == ConnectionType.DataEntry || connection.ConnectionType == ConnectionType.Group)
            {
                // The message is built before the status check so that the same object is passed
                // to both the sheet and the view-tracking call.
                OpenSessionComment message = ConnectionManager.GetMessagePasswordViewed(connection);

                if (!ConnectionStatusUIManager.ProcessStatus(connection, true))
                {
                    return;
                }

                // Group entries skip the administrator restriction, which applies only to data
                // entries.
                if (connection.ConnectionType == ConnectionType.DataEntry)
                {
                    if (connection.DataEntry.PasswordForAdministrator)
                    {
                        if (!SecurityManager.IsAdministrator)
                        {
                            UIInteraction.ShowInformation(MsgResources.ThePasswordIsOnlyAvailableForAnAdministrator);
                            return;
                        }
                    }
                }

                // The entry's own AllowViewPasswordAction flag is passed as the third argument. A
                // null result ends the action silently.
                global::RemoteDesktopManager.AddOn.CredentialInfo credentials = ConnectionManager.ExtractCredentials(connection, true, connection.AllowViewPasswordAction);
                if (credentials == null)
                {
                    return;
                }

                if (credentials != null)
                {
                    var c = new ViewPasswordViewController(connection, credentials.UserName, credentials.Domain, credentials.Password, message);

                    try
                    {
                        DialogHelper.RunSheetForController(c);
                        // The view is recorded only after the sheet closes, and only when there
                        // was a password to show.
                        if (!string.IsNullOrEmpty(credentials.Password))
                        {
                            DataEntryConnectionTypeManager.TouchViewPassword(connection, message);
                        }
                    }
                    finally
                    {
                        c.Release();
                    }
                }
            }
        }

        /// <summary>
        /// Shows the unable-to-execute message unless the array is null. It returns null on every
        /// path, whatever the user clicks.
        /// </summary>
        static Business.Connectors.Results.ConnectionResult ShowBadConnectionTypeMessage(Business.Connection[] connections)
        {
            if (connections == null)
            {
                return null;
            }

            var res = MessageBoxService.Show(MsgResources.UnableToExecuteAction) == DialogResult.OK;
            return null;
        }

        /// <summary>
        /// Returns null when no refresh is required by the option or the policy, when nothing is
        /// selected, or when the selected entry is private. Otherwise it returns the connection
        /// from the refresh result and redraws the view only if something was actually refreshed.
        /// </summary>
        static Business.Connection TryRefreshConnection(IConnectionSource treeView)
        {
            // Either the user option or the policy is enough to require a refresh.
            if (!OptionManager.Options.RefreshBeforeEdit && !PolicyManager.Policy.ForceRefreshBeforeEditEntry)
            {
                return null;
            }

            if (treeView.CurrentConnection == null)
            {
                return null;
            }

            if (treeView.CurrentConnection.IsPrivate)
            {
                return null;
            }

            var res = ConnectionManager.RefreshConnections(treeView.CurrentConnection);
            var conn = res.Connection;

            if (res.HasRefreshed)
            {
                treeView.RefreshView(false);
            }
            return conn;
        }

        /// <summary>
        /// Returns true only when the option is on, the entry is an RDPConfigured connection, and
        /// its RDP gateway hostname is non-empty.
        /// </summary>
        static bool ShouldForceFullReconnectWithGateway(Business.Connection connection)
        {
            if (!OptionManager.Options.ForceFullReconnectWithRDPGateway)
            {
                return false;
            }

            if (connection == null || connection.ConnectionType != ConnectionType.RDPConfigured)
            {
                return false;
            }

            return !string.IsNullOrEmpty(connection.RDP.GatewayHostname);
        }

        /// <summary>
        /// The checks run in order (group, then data entry, then credential), and the first match
        /// decides the mode. Anything else gets OpenConnectionMode.Default.
        /// </summary>
        public static OpenConnectionMode GetDefaultOpenConnectionMode(Business.Connection connection)
        {
            if (ConnectionDefinitionManager.IsGroupType(connection, true))
            {
                return GroupConnectionTypeManager.GetDefaultAction(connection);
            }
            if (ConnectionDefinitionManager.IsDataEntryType(connection, true))
            {
                return DataEntryConnectionTypeManager.GetDefaultAction(connection);
            }
            if (ConnectionDefinitionManager.IsCredentialType(connection, true))
            {
                return CredentialTypeManager.GetDefaultAction(connection);
            }

            return OpenConnectionMode.Default;
        }

        /// <summary>
        /// Acts only when the current data source is an RDMSConnectionDataSource and a checkout is
        /// given. The status is written onto the passed object itself before it is sent with
        /// CheckoutPamCredential.
        /// </summary>
        static void UpdatePamCredential(PamCheckout pamCheckout, PamCheckoutStatus status)
        {
            if (DataSourceManager.DataSource is RDMSConnectionDataSource ds)
            {
                if (pamCheckout == null)
                {
                    return;
                }

                pamCheckout.Status = status;

                PamCheckout res = ds.CheckoutPamCredential(pamCheckout);
            }
        }

        /// <summary>
        /// Single-entry overload with the same behavior: it returns null when the connection is
        /// null, and otherwise shows the message and still returns null.
        /// </summary>
        static Business.Connectors.Results.ConnectionResult ShowBadConnectionTypeMessage(Business.Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            bool res = MessageBoxService.Show(MsgResources.UnableToExecuteAction) == DialogResult.OK;
            return null;
        }

        #endregion
    }
}
