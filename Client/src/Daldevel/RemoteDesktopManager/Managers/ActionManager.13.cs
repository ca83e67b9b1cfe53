/*
 * Provides a set of ActionManager helpers for the current data source: group-name remapping,
 * default data-source selection, security management, and viewing an entry's password. It also
 * covers moving and unparenting sub-connections, the terminal command palette, and saving entries
 * as templates. Most public actions first resolve the engine through
 * EngineCurrencyManager.AssertNotNull and then run a chain of early-return checks before opening a
 * window or changing data. Template saving clones the selected connections, so the originals in
 * the tree are never edited. For group templates, ReGuidConnections gives every distinct ID a
 * fresh GUID before the shortcut and parent-group handling runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.IO;
using System.Text.RegularExpressions;
using System.Net.NetworkInformation;
using System.Security.Principal;

using Daldevel;
using Daldevel.Advanced;
using Daldevel.UIComponent;
using Daldevel.Global;
using Daldevel.apidvls;
using Daldevel.RDP;
using Daldevel.Encoding;
using Daldevel.Windows;
using Daldevel.Extensions;
using Daldevel.Web;
using Daldevel.Cloud;
using Daldevel.Licensing;
using Daldevel.Utils;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Kernel.BuiltInLiveExtension;
using static Daldevel.RemoteDesktopManager.Kernel;

using Client.Windows;
using Client.Windows.SessionTabs;
using Client.Windows.Management;
using Client.Windows.ConnectionSettings;
using Client.Windows.Tools;
using Client.Windows.Wizards;
using Client.Views;
using Client.Views.Embedded;
using Client.Forms;
using Client.Forms.Dialog;
using Client.Helper;
using Client.Helpers;
using Client.Helpers.FeatureHunting;
using Client.Helper.FeatureHunting;
using Client.Helpers.AriesWidget;
using Client.Interfaces;
using Client.Security.SecureString;
using Client.ViewCore;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Helpers;
using static Daldevel.RemoteDesktopManager.Kernel.LockService;
using RemoteDesktopManager.DotNet.UI.Dialogs;
using RemoteDesktopManager.DotNet.UI.Controls.ConnectionTreeView.ViewModels;
using RemoteDesktopManager.DotNet.UI.Tabs.Widgets;
using Daldevel.RemoteDesktopManager.Services.Logging;
using RemoteDesktopManager.DotNet.UI.Tabs;
using Daldevel.RemoteDesktopManager.Helpers.Connection;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        /// <summary>
        /// Builds a map from each existing group path to its new path. A null value means the root.
        /// newGroupMode prefixes every group with newGroupName, while the other mode swaps the
        /// groupToReplace prefix. Any non-empty baseGroup is then put in front of every result.
        /// </summary>
        private static Dictionary<string, string> GroupMappings(string newGroupName, bool newGroupMode, List<string> groupNames, string groupToReplace, string baseGroup)
        {
            Dictionary<string, string> dictionary;

            // With no new name, a null or empty string survives as a value. The baseGroup step
            // below turns such values into baseGroup itself.
            if (newGroupName == null)
            {
                if (!newGroupMode)
                {
                    // The groupToReplace group itself maps to null (the root), and other groups
                    // get the result of ReplaceFirst on the groupToReplace prefix. ToDictionary
                    // throws if groupNames holds the same name twice.
                    dictionary = groupNames.ToDictionary(t => t, g => g == groupToReplace ? null : g.ReplaceFirst(groupToReplace + "\\", null));
                }
                else
                {
                    dictionary = groupNames.ToDictionary(t => t); // Identity mapping;
                }
            }
            else
            {
                if (newGroupMode)
                {
                    // Except removes the empty root name and also removes duplicates, so
                    // ToDictionary cannot collide here. For example, with newGroupName N, group A
                    // maps to N\A.
                    dictionary = groupNames.Except(new[] { String.Empty }).ToDictionary(t => t, g => newGroupName + "\\" + g);
                    // The root is re-added explicitly and maps straight to the new group. Except
                    // removed it above, so Add cannot hit an existing key.
                    dictionary.Add(String.Empty, newGroupName);
                }
                else
                {
                    // The root is dropped in this mode. The groupToReplace group becomes
                    // newGroupName, and its descendants get newGroupName in place of the old
                    // prefix.
                    dictionary = groupNames.Except(new[] { String.Empty }).ToDictionary(t => t, g => g == groupToReplace ? newGroupName : g.ReplaceFirst(groupToReplace + "\\", newGroupName + "\\"));
                }
            }

            if (!String.IsNullOrEmpty(baseGroup))
            {
                // Keys are copied to an array first, so values can be reassigned while looping.
                // For example, with baseGroup Root, a null or empty value becomes Root, and Web
                // becomes Root\Web.
                foreach (var g in dictionary.Keys.ToArray())
                {
                    if (String.IsNullOrEmpty(dictionary[g]))
                    {
                        dictionary[g] = baseGroup;
                    }
                    else
                    {
                        dictionary[g] = baseGroup + "\\" + dictionary[g];
                    }
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Marks the connected data source as the default one by matching IDs, clears the flag on
        /// every other entry, and persists the sensitive options. Nothing is saved when no data
        /// source is connected.
        /// </summary>
        private static void SetDefaultDatasource()
        {
            if (ConnectionManager.DataSource == null)
            {
                return;
            }

            foreach (var dataSource in OptionManager.OptionSensitive.DataSources)
            {
                dataSource.IsDefault = dataSource.ID == ConnectionManager.DataSource.ID;
            }

            OptionManager.SaveOptionsSensitive();
        }

        /// <summary>
        /// Returns deserialized copies of the connections with every distinct ID swapped for a new
        /// GUID. The swap is done as text over the serialized form, so any other property holding
        /// the same GUID text is rewritten to the same new value.
        /// </summary>
        private static Connection[] ReGuidConnections(Connection[] connections)
        {
            // Distinct keeps one mapping per ID. Several entries sharing an ID, such as shortcuts
            // of one connection, therefore all receive the same new GUID.
            var replacements = connections.Select(c => c.ID).Distinct().Select(id => new { Old = id, New = Guid.NewGuid() }).ToList();

            connections.ForEach(c => c.SerializationMode = SerializationMode.CutCopy | SerializationMode.RegenID | SerializationMode.PropertyAttribute);
            var serialized = SerializationManager.SaveObjectToString(connections);
            // Each old GUID string is used as the regex pattern; its text is only hex digits and
            // hyphens, so it matches literally. IgnoreCase catches either letter case in the
            // serialized text.
            serialized = replacements.Aggregate(serialized, (current, keyValuePair) => Regex.Replace(current, keyValuePair.Old.ToString(), keyValuePair.New.ToString(), RegexOptions.IgnoreCase));
            return (Connection[])SerializationManager.LoadObjectFromString(serialized, typeof(Connection[]), false);
        }

        /// <summary>
        /// Opens user and security management for the given mode after checking the data source
        /// kind and the role needed for that mode. A web UI is used when the data source supports
        /// it for the mode; otherwise the desktop window opens, and afterwards repositories and
        /// connections are refreshed.
        /// </summary>
        private static void ShowSecurityManagement(ConnectionEngine engine, SecurityManagementOpenParameters parameters)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);
            var dataSource = engine.DataSource;

            // This check runs before the null test on parameters, so a non-advanced data source
            // shows the message even when no parameters are given.
            if (!dataSource.IsAdvancedDataSource)
            {
                UIManager.ShowMessage(MsgResources.SecurityManagementSqlServerOnly);
                return;
            }

            if (parameters == null)
            {
                return;
            }

            var requiredRole = SecurityRoleDataSourceRight.None;

            // Modes not listed here leave requiredRole as None. Vault combines four rights into
            // one flag value passed to HasAccess.
            switch (parameters.Mode)
            {
                case SecurityManagementOpenMode.None:
                    requiredRole = SecurityRoleDataSourceRight.SecurityRole;
                    break;
                case SecurityManagementOpenMode.SetupWizard:
                case SecurityManagementOpenMode.SetupWizardInitialization:
                    requiredRole = SecurityRoleDataSourceRight.Administrator;
                    break;
                case SecurityManagementOpenMode.User:
                    requiredRole = SecurityRoleDataSourceRight.UserProfile;
                    break;
                case SecurityManagementOpenMode.Vault:
                    requiredRole = SecurityRoleDataSourceRight.Administrator | SecurityRoleDataSourceRight.SecurityRole | SecurityRoleDataSourceRight.VaultManagement | SecurityRoleDataSourceRight.DataSourceManagement;
                    break;
            }

            // Returns silently without showing any message when the role lacks access.
            if (!engine.Role.HasAccess(requiredRole))
            {
                return;
            }

            // The web UI path returns before the window is created, so the refresh steps below
            // never run for it.
            if (dataSource.Security.IsWebUISupported(parameters.Mode))
            {
                dataSource.Security.OpenWebUI(parameters.Mode, "administration/");
                return;
            }

            using var mgmt = new UserAndSecurityManagementWindow(engine, parameters);
            // A failed Initialize ends the action without running the window or refreshing
            // anything.
            if (!mgmt.Initialize())
            {
                return;
            }

            mgmt.Run();
            // The context repositories are refreshed before the main form's view of them and the
            // connection tree reload, so those read the updated repository list.
            dataSource.Context.RefreshRepositories(refreshContext: true);
            UIManager.FrmMain.RefreshRepositories();
            RefreshConnections(engine, refreshConnection: true, refreshSessions: false, refreshEmbedded: true);
            if (engine.DataSource.ForceRefreshAfterShowSecurityManagement)
            {
                RegistrationManager.CheckRegistration(engine);
            }
        }

        /// <summary>
        /// Shows the generic unable-to-execute error only for a non-null connection. Both paths
        /// return null, so callers can return this result directly as a failed ConnectionResult.
        /// </summary>
        private static ConnectionResult ShowUnableToExecute(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            UIManager.ShowErrorMessage(MsgResources.UnableToExecuteAction, null, null, false);
            return null;
        }

        /// <summary>
        /// This is the array overload of the message above. A null array skips the message; an
        /// empty array still shows it.
        /// </summary>
        public static ConnectionResult ShowUnableToExecute(Connection[] currentConnections)
        {
            if (currentConnections == null)
            {
                return null;
            }

            UIManager.ShowErrorMessage(MsgResources.UnableToExecuteAction, null, null, false);
            return null;
        }

        /// <summary>
        /// Copies the connection's current group onto each of its sub-connections, matched by
        /// ParentID against the ID text ignoring case. Clones are saved rather than the loaded
        /// objects.
        /// </summary>
        private static void MoveSubConnections(ConnectionEngine engine, Connection connection)
        {
            var subs = engine.Connections.OrEmpty().Where(c => String.Equals(c.ParentID, connection.ID.ToString(), StringComparison.OrdinalIgnoreCase)).Select(c => c.Clone(true, true)).ToArray();

            // When the data source supports sub-connection group rename, the saves happen only
            // while the engine is offline. Otherwise every sub-connection is saved directly.
            if (engine.DataSource.SupportsSubConnectionGroupRename)
            {
                if (engine.IsOffline)
                {
                    // Saves are grouped in an offline batch. The finally block ends the batch even
                    // if one save throws, and the connections are then reloaded from the offline
                    // store.
                    OfflineManager.BeginBatch(engine);

                    try
                    {
                        subs.ForEach(c =>
                        {
                            c.Group = connection.Group;
                            ConnectionManager.SaveConnection(engine.DataSource, c);
                        });
                    }
                    finally
                    {
                        _ = OfflineManager.EndBatchAsync(engine);
                    }

                    ConnectionManager.LoadConnectionsFromOffline(engine, true);
                }
            }
            else
            {
                subs.ForEach(c =>
                {
                    c.Group = connection.Group;
                    ConnectionManager.SaveConnection(engine.DataSource, c);
                });
            }
        }

        [Obsolete("Only used with LegacySubConnectionDataSource")]
        private static Connection[] UnParentConnectionLegacy(ConnectionEngine engine, Connection subConnection)
        {
            var updates = new List<Connection>();

            var parent = subConnection.ParentLegacy;

            subConnection.Group = subConnection.ParentLegacy.Group;
            // When the sub-connection's credential ID equals this fixed value, the parent's host
            // user name, domain and password are copied into it. The parent's credential ID is
            // also taken, or empty when the parent has none.
            if ((!string.IsNullOrEmpty(subConnection.CredentialConnectionID) && (subConnection.CredentialConnectionID == "E2CC9029-CA3A-4308-BA54-16D5029BC8ED")))
            {
                subConnection.HostUserName = subConnection.ParentLegacy.HostUserName;
                subConnection.HostDomain = subConnection.ParentLegacy.HostDomain;
                subConnection.HostPassword = subConnection.ParentLegacy.HostPassword;
                if (!string.IsNullOrEmpty(subConnection.ParentLegacy.CredentialConnectionID))
                {
                    subConnection.CredentialConnectionID = subConnection.ParentLegacy.CredentialConnectionID;
                }
                else
                {
                    subConnection.CredentialConnectionID = string.Empty;
                }
            }

            // Parent variables are substituted into a clone before the link is cut, while the
            // parent is still reachable. A null result is logged and aborts the whole unparent.
            var clone = VariableManager.ReplaceParentVariables(engine, subConnection, false);
            if (clone == null)
            {
                LogManager.LogSilentError($"ActionManager UnParentConnection Parent={parent.GetNameExpanded(engine)} Sub={subConnection.GetNameExpanded(engine)}");
                return null;
            }
            clone.ParentLegacy = null;

            // A VPN set to use the parent's settings gets its own copy of the parent's VPN, so it
            // keeps working without the parent.
            if (subConnection.VPN != null && subConnection.VPN.Mode == VPNMode.UseParent)
            {
                clone.VPN = subConnection.ParentLegacy.VPN.Clone();
            }

            updates.Add(clone);

            // The parent is returned too, because removing the child changes it and it must be
            // saved with the clone.
            parent.RemoveChildLegacy(subConnection);
            updates.Add(parent);

            return updates.ToArray();
        }

        /// <summary>
        /// Shows an entry's password after a chain of checks. Credential entries are handed to
        /// ViewCredentialPassword, and only data entries and groups continue past the type test.
        /// </summary>
        private static void ViewEntryPassword(ConnectionEngine engine, Connection connection)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);

            if (connection == null)
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(engine, connection))
            {
                return;
            }

            if (connection.ConnectionType == ConnectionType.Credential)
            {
                ViewCredentialPassword(engine, connection);
                return;
            }

            if (connection.ConnectionType != ConnectionType.DataEntry && connection.ConnectionType != ConnectionType.Group)
            {
                return;
            }

            // The status and message-viewed checks run before any credential is resolved. The
            // message check can also yield a comment that is passed on to the audit touch and the
            // window.
            if (!ConnectionStatusUIManager.ProcessStatus(engine, connection))
            {
                return;
            }

            if (!ConnectionManager.TryGetMessagePasswordViewed(engine, connection, out var comment))
            {
                return;
            }

            // The administrator-only restriction is checked for data entries only, not for groups.
            if (connection.ConnectionType == ConnectionType.DataEntry && connection.DataEntry.PasswordForAdministrator && !engine.Context.IsAdministrator)
            {
                UIManager.ShowWarningMessage(MsgResources.ThePasswordIsOnlyAvailableForAnAdministrator);
                return;
            }

            // Any exception while resolving or showing the password is logged at debug level only.
            // The checkout step below still runs afterwards.
            try
            {
                var canOverrideSilent = engine.Security.CanViewPassword(connection, false, false);
                var cred = ConnectionManager.ExtractCredentials(engine, connection, true, canOverrideSilent.ToCredentialResolveMode(), false);

                if (cred != null)
                {
                    // The view is recorded only when a non-empty password was resolved, but the
                    // window opens for any non-null credential.
                    if (!string.IsNullOrEmpty(cred.Password))
                    {
                        DataEntryConnectionTypeService.TouchViewPassword(engine, connection, comment, "");
                    }

                    using var win = new ViewPasswordWindow(connection, cred, comment, true, true);
                    win.Run();
                }

            }
            catch (System.Exception ex)
            {
                LogManager.LogDebug(ex);
            }

            CheckoutInfo checkoutInfo = ConnectionStateManager.GetCheckoutInfo(engine, connection, false, true);
            var userID = engine.Context.User.UserID;

            // A disposable checkout held by the current user is checked in right after viewing. A
            // null user ID passes null instead of a one-element array.
            if (checkoutInfo.CheckoutMode == CheckOutMode.Disposable)
            {
                if (checkoutInfo.IsCheckedOutByMe(userID))
                {
                    CheckIn(engine, connection, true, userID.HasValue ? new[] { userID.Value } : null);
                }
            }
        }

        /// <summary>
        /// Clears the SELROVIA connection list of the current data source after the user confirms.
        /// The view is refreshed only when the most-recently-used view is the one on screen.
        /// </summary>
        public static void ClearSELROVIA(ConnectionEngine engine)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);

            if (!UIManager.ShowYesNoQuestionMessage(MsgResources.ConfirmClearMostRecentlyUsedSessions))
            {
                return;
            }

            SELROVIAConnectionManager.Clear(engine.DataSource);

            if (UIManager.ViewMode == ViewMode.MostRecentlyUsed)
            {
                UIManager.RefreshView();
            }
        }

        public static void EditTemplate()
        {
            EmbeddedViewManager.FocusTemplateOptions();
        }

        /// <summary>
        /// Opens the single shared terminal command palette window, creating it the first time. It
        /// does nothing unless the active embedded view is an SSH or Telnet terminal, the palette
        /// is enabled, and the application is not locked.
        /// </summary>
        public static void ShowTerminalCommandPalette()
        {
            var view = EmbeddedViewManager.CurrentEmbeddedView;
            if (view is not EmbeddedSshTerminalView && view is not EmbeddedTelnetTerminalView)
            {
                return;
            }

            if (ConnectionManager.DataSourceSettings.DisableTerminalCommandPalette)
            {
                return;
            }

            if (LockService.IsLocked)
            {
                return;
            }

            if (TerminalCommandPaletteWindow.Instance == null)
            {
                TerminalCommandPaletteWindow.Instance = new();
            }

            // A hidden window is centered and shown. An already visible one is brought forward
            // with Present instead of being moved.
            if (!TerminalCommandPaletteWindow.Instance.Visible)
            {
                TerminalCommandPaletteWindow.Instance.WindowPosition = Gtk.WindowPosition.Center;
                TerminalCommandPaletteWindow.Instance.Show();
            }
            else
            {
                TerminalCommandPaletteWindow.Instance.Present();
            }
        }

        /// <summary>
        /// Points the template options view at the current data source ID before reloading, so it
        /// lists that source's templates. It does nothing when the view does not exist.
        /// </summary>
        public static void RefreshTemplates()
        {
            var view = EmbeddedViewManager.TemplateOptionsView;
            if (view == null)
            {
                return;
            }

            view.CurrentDataSourceID = ConnectionManager.DataSourceID;
            view.RefreshData(false);
        }

        /// <summary>
        /// Saves the selected connections as a template: one non-group connection becomes a single
        /// template, and anything else becomes a group template. localTemplate chooses between
        /// local and shared, and the two flags are always set opposite.
        /// </summary>
        public static void SaveAsTemplate(ConnectionEngine engine, Connection[] connections, bool localTemplate, string currentGroup)
        {
            if (connections.IsNullOrEmpty())
            {
                return;
            }

            EngineCurrencyManager.AssertNotNull(ref engine, true);
            // Working on clones keeps the selected connections unchanged. Each clone loses its
            // password history and takes the current user and the current UTC time as its creator,
            // with update fields cleared.
            connections = connections.Select(c => c.Clone(true, true)).ToArray();
            connections.ForEach(c =>
            {
                c.ClearPasswordHistory();
                c.CreatedBy = engine.Context.User.FormatConnectionLogUser(engine.DataSourceSettings.ConnectionLogUserType);
                c.CreationDateTime = DateTime.UtcNow;
                c.UpdatedBy = string.Empty;
                c.UpdateDateTime = null;
                if (engine.DataSource.MustResolveSensitiveProperties)
                {
                    engine.DataSource.ResolvePasswords(engine, c);
                }
            });

            if (connections.Length == 1 && connections[0].ConnectionType != ConnectionType.Group)
            {
                // Single connection
                var template = connections[0];

                // The original ID text is kept before a new ID is assigned, because the embedded
                // attachment is still stored under the original entry's ID.
                var connectionId = template.ID.ToString();
                template.ID = Guid.NewGuid();
                template.TemplateName = $"{template.GetNameExpanded(engine)} {UIResources.lblConnectionTemplateNameSuffix}";
                template.LocalTemplate = localTemplate;
                template.SharedTemplate = !localTemplate;
                //Set template's Repository to GlobalConnectionManager
                template.RepositoryID = GlobalConnectionManager.GlobalRepositoryID.ToString();

                var cp = new ConnectionEditorParameters()
                {
                    Connection = template,
                    ConnectionEditMode = ConnectionEditMode.EditTemplate,
                    ConnectionEditMethod = ConnectionEditMethod.Dialog,
                };

                using var window = ConnectionEditorManager.GetEditor(engine, cp);
                // Nothing is saved unless the editor is accepted.
                if (window.Run() == (int)Gtk.ResponseType.Accept)
                {
                    if (template.ConnectionType == ConnectionType.Document &&
                        template.DocumentDataMode == DocumentDataMode.Embedded)
                    {
                        var tuple = AttachmentManager.ExportEmbeddedAttachment(engine, connectionId,
                            PrivateAttachmentType.Default, true);
                        (var bytes, var at) = tuple;
                        // When an attachment is found, its bytes are moved into the offline
                        // embedded data and the online reference is cleared. An empty file is
                        // flagged with IsEmptyBytes and gets a size of 0.
                        if (at != null)
                        {
                            template.OfflineEmbeddedDataInfo.Data = bytes;
                            template.OfflineEmbeddedDataInfo.Path = at.Filename;
                            template.OfflineEmbeddedDataInfo.SubType = at.PrivateSubType;
                            template.OfflineEmbeddedDataInfo.IsEmptyBytes = bytes.Length == 0;
                            template.EmbeddedDataInfo = null;
                            template.Document.Size = bytes.Length;
                        }
                    }

                    TemplateManager.SaveTemplate(engine, template);
                }
            }
            else
            {
                // Group template
                var template = new Connection();
                template.ConnectionType = ConnectionType.Template;
                template.LocalTemplate = localTemplate;
                template.SharedTemplate = !localTemplate;

                using var window = new TemplateGroupSettingsWindow(template, connections);
                // Only an Ok response continues. The window may change which connections are
                // included, so its list replaces the selection.
                if (window.Run() != (int)Gtk.ResponseType.Ok)
                {
                    return;
                }

                connections = window.CurrentConnections.ToArray();
                ResolveSensitivesAndPasswords(engine, connections);
                // New GUIDs are assigned after sensitive values and passwords are resolved, so the
                // saved template does not share IDs with existing entries.
                connections = ReGuidConnections(connections);

                // Entries with no groups are dropped. Shortcuts of one connection share an ID, so
                // they are grouped by ID and ordered by main group. Each result holds the ID, the
                // selected groups joined with ToGroup, and all groups of the first entry.
                var selectedShortcuts = connections.Where(c => c.Groups.Length > 0)
                    .GroupBy(c => c.ID)
                    .Select(t => t.OrderBy(r => r.GroupMain))
                    .Select(t =>
                        {
                            var orderedArray = t.ToArray();
                            return (orderedArray.FirstOrDefault().ID, orderedArray.Select(r => r.GroupMain).ToGroup(),
                                orderedArray.FirstOrDefault().Groups.ToGroup());
                        }
                    ).ToArray();

                // Only the first entry per ID is kept, so each connection appears once in the
                // template.
                connections = selectedShortcuts.Select(c => connections.First(g => g.ID == c.ID)).ToArray();

                // The prompt appears only when some connection has shortcuts outside the
                // selection. Answering No keeps only the selected groups; Yes or Cancel keeps all
                // of them.
                if (selectedShortcuts.Any(t => t.Item2 != t.Item3))
                {
                    if (
                        UIManager.ShowYesNoCancelMessage(
                            ImageResources.GetSvgLargeImage(
                                SvgNames.Template,
                                ImagePaletteType.White),
                                MsgResources.GroupTemplateMultiShortcutPrompt,
                                MsgResources.KeepAllShortcuts,
                                MsgResources.KeepOnlySelection,
                                UIResources.lblCancel
                            ) == System.Windows.Forms.DialogResult.No
                        )
                    {
                        connections.ForEach(c => c.Group = selectedShortcuts.First(sc => sc.Item1 == c.ID).Item2);
                    }
                }

                var parentGroup = GroupConnectionTypeManager.GetParentGroup(currentGroup);
                // Groups are made relative to the parent of the current group, and any group
                // outside that parent is discarded. For example, with parent Servers\ and group
                // Servers\Web\, the slice after the parent's length leaves Web\.
                if (!string.IsNullOrEmpty(parentGroup))
                {
                    parentGroup = parentGroup.EnsureTraillingSlash();
                    foreach (var connection in connections)
                    {
                        var relativeGroups = new List<string>();
                        foreach (var grp in connection.Groups)
                        {
                            var currentGrp = grp.EnsureTraillingSlash();
                            if (currentGrp.StartsWith(parentGroup, StringComparison.Ordinal))
                            {
                                relativeGroups.Add(currentGrp[parentGroup.Length..]);
                            }
                        }

                        connection.Group = relativeGroups.ToGroup();
                    }
                }

                template.TemplateGroup = connections.ToArray();

                TemplateManager.SaveTemplate(engine, template);
            }
        }

        /// <summary>
        /// Returns true when the data source has not expired. Otherwise it returns whatever the
        /// expired-subscription message returns.
        /// </summary>
        public static bool CheckExpiredDataSource()
        {
            return !ConnectionManager.DataSource.IsExpired || UIManager.ShowExpiredSubscriptionMessage();
        }
    }
}
