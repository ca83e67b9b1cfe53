/*
 * Static helpers in the ConnectionManager class that name copied entries without collisions, build
 * display paths and group tab lists, pick type descriptors, decide whether a comment prompt must
 * be shown before a session opens or a password is viewed, and handle logoff and opening an entry
 * as another type. Several methods take an optional engine and fall back to EngineCurrencyManager,
 * using either the current UI engine or the engine that owns the connection. The prompt helpers
 * return null when no comment is needed and the entered comment when one is given. On cancel they
 * throw UserCancelConnectionException, except the browser-extension variant, which reports cancel
 * through an out flag.
 */
using Caliburn.Micro;
using Daldevel.GatewayApiWrapper;
using Daldevel.HubApiWrapper.LogProperties;
using Daldevel.KeeperSdk.Error;
using Daldevel.KeeperSdk.Model.Entities;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Azure;
using Daldevel.RemoteDesktopManager.Business.BrowserExtension.Utility;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.DataSources.Hub;
using Daldevel.RemoteDesktopManager.Business.Modeling.Vault;
using Daldevel.RemoteDesktopManager.Business.Templates;
using Daldevel.RemoteDesktopManager.Connections;
using Daldevel.RemoteDesktopManager.Connections.Utils;
using Daldevel.RemoteDesktopManager.Constants;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Data.FSDatasource;
using Daldevel.RemoteDesktopManager.Data.Hub;
using Daldevel.RemoteDesktopManager.Data.LocalCacheDatasource;
using Daldevel.RemoteDesktopManager.Data.TenSecVPNDatasource;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Helpers.Filter;
using Daldevel.RemoteDesktopManager.Managers.BrowserExtension;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Tasks.ClientBlocking;
using Daldevel.RemoteDesktopManager.UI.Forms;
using Daldevel.RemoteDesktopManager.UI.Forms.VaultDriver;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Sync;
using Daldevel.Utils;
using Daldevel.VaultSharp.V1.SecretsEngines.PKI;
using Daldevel.WebExtension.Utils;
using Daldevel.Win32;
using NetworkManagement.Utils;
using Newtonsoft.Json;
using NPackageDevops.Client;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Compression;
using System.Linq;
using System.Management.Automation;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using VaultSharp.V1.Commons;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
        /// <summary>
        /// Loops until no entry of the same type in the destination group has the candidate name,
        /// comparing ordinally and so case-sensitively. In IncrementalValue mode each pass hands
        /// the previous candidate to NextIncrementalName. Otherwise the first collision appends the
        /// expanded suffix and later ones add " (n)" from 2 upward. Example: with suffix " - Copy"
        /// and both "Server" and "Server - Copy" present, pass one gives "Server - Copy" (index
        /// becomes 2) and pass two gives "Server - Copy (2)".
        /// </summary>
        public static string FormatCopyName(string connectionName, ConnectionType connectionType, string destinationGroup, ConnectionEngine engine = null)
        {
            if (engine is null) engine = EngineCurrencyManager.CurrentUIEngine;

            string name = connectionName;

            int index = 1;
            // PowerShell entries are matched on ParentGroupName, all others on Group. The array is
            // built once, so every candidate is checked against this same snapshot.
            var tmpConnectionsInDestinationFolder = engine.Connections.Where(x => string.Equals((connectionType == ConnectionType.PowerShell ? x.ParentGroupName : x.Group), destinationGroup, StringComparison.Ordinal)).ToArray();
            while (tmpConnectionsInDestinationFolder.Count(x => string.Equals(x.Name, name, StringComparison.Ordinal) && x.ConnectionType == connectionType) > 0)
            {
                if (OptionManager.Options.DuplicateEntrySuffixMethod == DuplicateEntrySuffixMethod.IncrementalValue)
                {
                    // Increments from the current candidate rather than the original name, so
                    // repeated collisions build on each other.
                    name = NextIncrementalName(name, OptionManager.Options.CustomRegex);
                }
                else
                {
                    if (index == 1)
                    {
                        name = $"{connectionName}{VariableManager.ExpandEnvironmentVariables(OptionManager.Options.DuplicateEntrySuffix)}";
                        index++;
                    }
                    else
                    {
                        // The suffix is always rebuilt from the original connectionName, so "(n)"
                        // never stacks on an earlier "(n)".
                        name = $"{connectionName}{VariableManager.ExpandEnvironmentVariables(OptionManager.Options.DuplicateEntrySuffix)} ({index++})";
                    }
                }
            }

            return name;
        }

        /// <summary>
        /// Uses the connection's own name and type for the uniqueness check.
        /// </summary>
        public static string FormatCopyName(Connection connection, string destinationGroup, ConnectionEngine engine = null)
        {
            return FormatCopyName(connection.Name, connection.ConnectionType, destinationGroup, engine);
        }

        /// <summary>
        /// Applies the suffix once with no collision check, unlike FormatCopyName.
        /// </summary>
        public static string FormatDuplicateConnectionLabel(string connectionName)
        {
            return $"{connectionName}{VariableManager.ExpandEnvironmentVariables(OptionManager.Options.DuplicateEntrySuffix)}";
        }

        /// <summary>
        /// Builds a breadcrumb joined with " ▸ ": a root label, then the segments
        /// GroupConnectionManager.SplitGroup returns for GroupMain. IsPrivate is tested before
        /// IsGlobal, so a private entry always gets the private vault label.
        /// </summary>
        public static string GetConnectionPath(Connection connection)
        {
            List<string> pathList = new List<string>();

            if (connection.IsPrivate)
            {
                pathList.Add(UIResources.lblPrivateVault);
            }
            else if (connection.IsGlobal)
            {
                pathList.Add(UIResources.gbSystemVault);
            }
            else
            {
                string root = RootConnectionManager.RootConnection.Name;

                // A root still named the default (case-insensitive) or left empty is replaced by
                // the data source name, so users see a meaningful root.
                if (string.Equals(root, RootConnectionManager.DEFAULT_ROOT_NAME, StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(root))
                {
                    root = DataSource.Name;
                }

                pathList.Add(root);
            }

            if (!string.IsNullOrEmpty(connection.GroupMain))
            {
                pathList.AddRange(GroupConnectionManager.SplitGroup(connection.GroupMain));
            }

            return string.Join(" ▸ ", pathList);
        }

        /// <summary>
        /// Maps an item type to its manager's descriptors as a new array. Unlisted types yield an
        /// empty array, never null.
        /// </summary>
        public static IConnectionTypeDescriptor[] GetDescriptors(ItemTypeEnum itemTypeEnum)
        {
            switch (itemTypeEnum)
            {
                case ItemTypeEnum.Connection:
                    return ConnectionTypeManager.Descriptors.ToArray();
                case ItemTypeEnum.Contact:
                    return ContactTypeManager.Descriptors.ToArray();
                case ItemTypeEnum.Credential:
                    return CredentialTypeManager.Descriptors.ToArray();
                case ItemTypeEnum.Document:
                    return DocumentTypeManager.Descriptors.ToArray();
                case ItemTypeEnum.Group:
                    return GroupConnectionTypeManager.Descriptors.ToArray();
                case ItemTypeEnum.DataEntry:
                    return DataEntryConnectionTypeManager.Descriptors.ToArray();
                case ItemTypeEnum.SessionTool:
                    return SessionToolTypeManager.Descriptors.ToArray();
                case ItemTypeEnum.Sync:
                    return SyncTypeManager.Descriptors.ToArray();
                case ItemTypeEnum.VPN:
                    return VPNManager.Descriptors.ToArray();
                default:
                    return Array.Empty<IConnectionTypeDescriptor>();
            }
        }

        /// <summary>
        /// Counts only session, data entry and credential entries; other types are ignored. A null
        /// or empty array yields 0.
        /// </summary>
        public static int GetEntryCount(Connection[] connectionItems)
        {
            if (connectionItems.IsNullOrEmpty()) return 0;

            return connectionItems.Count(connection => connection.IsSessionType() || connection.IsDataEntryType() || connection.IsCredentialType());
        }

        /// <summary>
        /// Returns null for anything that is not a Connection, including null.
        /// </summary>
        public static string GetGroupName(object selectedItem)
        {
            Connection cnx = selectedItem as Connection;
            if (cnx == null)
                return null;
            return cnx.GroupMain;
        }

        /// <summary>
        /// Collects distinct non-empty GroupTab values in first-seen order. IndexOf uses ordinal
        /// string equality, so tabs differing only in case are both kept. A null engine falls back
        /// to the current UI engine.
        /// </summary>
        public static string[] GetGroupTabs(ConnectionEngine engine)
        {
            if (engine is null) engine = EngineCurrencyManager.CurrentUIEngine;

            List<string> tabs = new List<string>();

            foreach (var item in engine.Connections)
            {
                if (!string.IsNullOrEmpty(item.GroupTab) && tabs.IndexOf(item.GroupTab) < 0)
                {
                    tabs.Add(item.GroupTab);
                }
            }

            return tabs.ToArray();
        }

        /// <summary>
        /// Same pattern as GetGroupName: null unless the item is a Connection.
        /// </summary>
        public static string GetId(object selectedItem)
        {
            Connection cnx = selectedItem as Connection;
            if (cnx == null)
                return null;
            return cnx.IDString;
        }

        /// <summary>
        /// Returns null for a null connection, for a non-session entry, or when the open log
        /// options do not ask for a comment. When a comment is required, cancelling throws, so
        /// callers abort the open instead of continuing without one.
        /// </summary>
        public static OpenSessionComment GetMessageOpenSession(Connection connection, string message = null, string ticketNumber = null)
        {
            if (connection == null) return null;

            ConnectionLogOptions connectionLogOptions = LogManager.GetOpenLogOptions(connection);

            if (connectionLogOptions is null) return null; // Not a session type

            if (connectionLogOptions.PromptComment)
            {
                if (TryPromptConnectionLogOpenConnectionComment(out OpenSessionComment prompt, connectionLogOptions, connection.GetNameLabel(), message, ticketNumber))
                {
                    return prompt;
                }
                throw new UserCancelConnectionException();
            }

            return null;
        }

        /// <summary>
        /// The prompt runs inside ThreadManager.Invoke, and its results are kept in locals and
        /// copied to the out flag after Invoke returns. It prompts only when the connection's
        /// OpenCommentPromptOnBrowserExtensionLink event setting is on, and does not consult
        /// PromptComment. Cancel sets the flag rather than throwing.
        /// </summary>
        public static OpenSessionComment GetMessageOpenSessionFormBrowserExtension(Connection connection, out bool cancel, ConnectionEngine engine = null)
        {
            bool canceled = false;
            OpenSessionComment messagePrompt = null;

            ThreadManager.Invoke(() =>
            {
                if (!(connection is null) && connection.Events.OpenCommentPromptOnBrowserExtensionLink)
                {

                    // The engine is resolved inside the delegate from the connection's owning
                    // engine when none was passed.
                    if (engine is null) engine = EngineCurrencyManager.EngineOrDefault(connection);
                    ConnectionLogOptions connectionLogOptions = LogManager.GetOpenLogOptions(connection, engine);

                    // Leaving the delegate here keeps canceled false and messagePrompt null, so a
                    // non-session entry counts as neither prompted nor cancelled.
                    if (connectionLogOptions is null) return; // Not a session type

                    if (TryPromptConnectionLogOpenConnectionComment(out OpenSessionComment prompt, connectionLogOptions, connection.GetNameFormatted()))
                    {
                        messagePrompt = prompt;
                    }
                    else
                    {
                        canceled = true;
                    }
                }
            }, false);

            cancel = canceled;

            return messagePrompt;
        }

        /// <summary>
        /// Same flow as GetMessageOpenSession but based on view log options, and it passes the
        /// connection's CredentialViewedPrompt setting to the prompt.
        /// </summary>
        public static OpenSessionComment GetMessagePasswordRevealed(Connection connection)
        {
            if (connection == null) return null;

            ConnectionLogOptions connectionLogOptions = LogManager.GetViewLogOptions(connection);

            if (connectionLogOptions is null) return null; // Not a session type

            if (connectionLogOptions.PromptComment)
            {
                if (TryPromptConnectionLogOpenConnectionComment(out OpenSessionComment prompt, connectionLogOptions, connection.GetNameLabel(), null, null, connection.Events.CredentialViewedPrompt))
                {
                    return prompt;
                }
                throw new UserCancelConnectionException();
            }

            return null;
        }

        /// <summary>
        /// Skips prompting entirely when a hub data source is offline. For data entries, a
        /// Credential connection type takes precedence over SendKeys when choosing which linked
        /// credential ID to use. Otherwise the connection's own CredentialConnectionID is kept.
        /// </summary>
        public static OpenSessionComment GetMessagePasswordViewed(Connection connection, ConnectionEngine engine = null)
        {
            if (connection == null) return null;

            if (engine is null) engine = EngineCurrencyManager.EngineOrDefault(connection);

            if (engine.DataSource.IsHub && DataSource.IsOffline) return null;

            string credentialConnectionID = connection.CredentialConnectionID;

            if (connection.ConnectionType == ConnectionType.DataEntry)
            {
                if (connection.DataEntry.ConnectionTypeInfos.Any(c => c.DataEntryConnectionType == DataEntryConnectionType.Credential))
                {
                    credentialConnectionID = connection.DataEntry.CredentialConnectionID;
                }
                else if (connection.DataEntry.ConnectionTypeInfos.Any(c => c.DataEntryConnectionType == DataEntryConnectionType.SendKeys))
                {
                    credentialConnectionID = connection.DataEntry.SendKeyCredentialConnectionID;
                }
            }

            Connection credentialConnection = null;
            if (!string.IsNullOrEmpty(credentialConnectionID))
            {
                // Linked credentials are resolved through the default engine of the current
                // engine.
                credentialConnection = engine.DefaultEngine.FindConnection(credentialConnectionID);
            }

            // A private vault search string, when set, replaces any credential found above with
            // the search result from the private vault engine.
            if (!string.IsNullOrEmpty(connection.CredentialPrivateVaultSearchString))
            {
                PrivateVaultSearchParameter search = new PrivateVaultSearchParameter();
                search.SearchString = connection.CredentialPrivateVaultSearchString;
                search.ConnectionTypes = new ConnectionType[] { ConnectionType.Credential };

                PrivateSearchStringResult result = PrivateConnectionManager.FindConnectionIDByName(search);
                string id = result?.GetConnectionID();

                credentialConnection = (EngineCurrencyManager.PrivateVaultEngine.FindConnection(id));
            }

            ConnectionLogOptions connectionLogOptions = LogManager.GetViewLogOptions(connection);

            if (connectionLogOptions is null) return null; // Not a session type

            // With a linked credential, a comment is required if either the entry's or the
            // credential's view options ask for one. This branch labels the prompt with
            // GetNameFormatted, while the other branch uses GetNameLabel.
            if (credentialConnection != null)
            {
                if (!connectionLogOptions.PromptComment)
                {
                    // The null-conditional treats a credential without view log options as not
                    // requiring a comment.
                    if (!(LogManager.GetViewLogOptions(credentialConnection)?.PromptComment ?? false)) return null;
                }

                if (TryPromptConnectionLogOpenConnectionComment(out OpenSessionComment prompt, connectionLogOptions, connection.GetNameFormatted(), null, null, connection.Events.CredentialViewedPrompt))
                {
                    return prompt;
                }

                throw new UserCancelConnectionException();
            }
            else if (connectionLogOptions.PromptComment)
            {
                if (TryPromptConnectionLogOpenConnectionComment(out OpenSessionComment prompt, connectionLogOptions, connection.GetNameLabel(), null, null, connection.Events.CredentialViewedPrompt))
                {
                    return prompt;
                }

                throw new UserCancelConnectionException();
            }

            return null;
        }

        /// <summary>
        /// Raises CurrentConnectionChanged only when a handler is subscribed.
        /// </summary>
        public static void InvokeConnectionChanged()
        {
            CurrentConnectionChanged?.Invoke();
        }

        /// <summary>
        /// True as soon as any connection uses External display mode; a null array yields false.
        /// </summary>
        public static bool IsDisplayExternal(Connection[] currentConnections)
        {
            if (currentConnections == null) return false;

            foreach (Connection connection in currentConnections)
            {
                if (connection.DisplayMode == ConnectionDisplayMode.External) return true;
            }

            return false;
        }

        /// <summary>
        /// Both overloads delegate to ItemTypeManager with the same optional engine.
        /// </summary>
        public static bool IsExcludedType(string typeID, ConnectionEngine engine = null)
        {
            return ItemTypeManager.IsExcludedType(typeID, engine);
        }

        public static bool IsExcludedType(IConnectionTypeDescriptor descriptor, ConnectionEngine engine = null)
        {
            return ItemTypeManager.IsExcludedType(descriptor, engine);
        }

        public static bool IsGroupAllowed(string group, List<Connection> badGroups)
        {
            // this method is checking if the group (source) can be drag and drop to target
            // it not allowed if source is the same or is a subgroup of an other existing group witch can be a tab or a group in normal or smart mode

            var groupPlus = group + ";";

            // Appending ";" makes the group compare as a whole segment. This first check rejects
            // subgroups: with "Servers" in badGroups, "Servers\Web" matches "Servers\" and fails.
            if (badGroups.Any(g => groupPlus.StartsWith(g.Group + @"\", StringComparison.Ordinal)))
                return false;

            // This check rejects the group itself: "Servers;" matches "Servers;". "ServersOld"
            // passes both checks because neither prefix matches.
            if (badGroups.Any(g => groupPlus.StartsWith(g.Group + ";", StringComparison.Ordinal)))
                return false;

            return true;
        }

        /// <summary>
        /// A null connection counts as ready. Azure entries using development storage get an error
        /// message and are blocked.
        /// </summary>
        public static bool IsReadyToOpen(Connection connection)
        {
            if (connection is null) return true;

            if (connection.ConnectionType == ConnectionType.Azure && connection.AzureStorage.UseDevelopmentStorage)
            {
                UIManager.ShowErrorMessage(MsgResources.DevelopmentStorageIsNoLongerSupported);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks the type against the supportedByGateway set.
        /// </summary>
        public static bool IsSupportedByDaldevelGateway(ConnectionType connectionType)
        {
            return supportedByGateway.Contains(connectionType);
        }

        /// <summary>
        /// The lookup is done only in the data source engine.
        /// </summary>
        public static bool IsVPNType(string connectionID, bool checkForTemplate = true)
        {
            return EngineCurrencyManager.DataSourceEngine.FindConnection(connectionID).IsVPNType();
        }

        /// <summary>
        /// Loads settings from the offline store only when the engine context has not loaded them
        /// yet; a null engine is ignored.
        /// </summary>
        public static void LoadDataSourceSettingsFromOfflineIfNotYetLoaded(ConnectionEngine engine)
        {
            if (engine is null) return;

            if (engine.Context.IsDataSourceSettingsLoaded) return;

            engine.Context.DataSourceSettings = OfflineManager.GetDataSourceSettings(engine);
        }

        /// <summary>
        /// Runs through ThreadManager.Invoke. States are saved first, while the data source is
        /// still logged in; then it logs off the passed engine's data source, or the default
        /// DataSource.
        /// </summary>
        public static void Logoff(bool clearAuthContext = true, bool skipRefreshView = false, ConnectionEngine engine = null)
        {
            ThreadManager.Invoke(() =>
            {
                SaveStates(true);

                (engine?.DataSource ?? DataSource).Logoff(true, clearAuthContext);

                IsReady = false;

                // A fresh ID makes the previously loaded data source differ from the current one
                // for any code that compares IDs.
                LoadedDataSourceID = Guid.NewGuid();

                if (skipRefreshView == false)
                {
                    // IsInLogOffState is true only while the view refreshes, and the finally block
                    // resets it even if the refresh throws.
                    IsInLogOffState = true;
                    try
                    {
                        UIManager.RefreshView();
                    }
                    finally
                    {
                        IsInLogOffState = false;
                    }
                }
            }, false);
        }

        /// <summary>
        /// Clones the entry into the target type. When the source is PuTTY, SSH tunnel or SSH shell
        /// and the target is SCP or FTP, it carries over the terminal's private key and agent
        /// setting. The clone is opened in default mode with the requested multiple-connections
        /// override.
        /// </summary>
        public static void OpenAsConnectionType(Connection currentConnection, ConnectionType connectionType, DefaultBoolean forceAllowMultipleConnections = DefaultBoolean.DefaultValue)
        {
            var newConnection = currentConnection.CloneToOtherType(true, false, connectionType);

            var switchType = currentConnection.ConnectionType;

            if (switchType == ConnectionType.Putty || switchType == ConnectionType.SSHTunnel || switchType == ConnectionType.SSHShell)
            {
                if (connectionType == ConnectionType.ScpFile)
                {
                    newConnection.Scp.SetPrivateKey(currentConnection.Terminal.ToPrivateKey());
                    newConnection.Scp.UseSshAuthenticationAgent = currentConnection.Terminal.TryAgent;
                }
                else if (connectionType == ConnectionType.FTP)
                {
                    newConnection.Ftp.SetPrivateKey(currentConnection.Terminal.ToPrivateKey());
                    newConnection.Ftp.UseSshAuthenticationAgent = currentConnection.Terminal.TryAgent;
                }
            }

            newConnection.MetaInformation.AllowMultipleConnections = forceAllowMultipleConnections;

            ActionManager.OpenConnection(newConnection, new OpenConnectionParameter(OpenConnectionMode.Default));
        }

        /// <summary>
        /// Wraps the mode in an OpenConnectionParameter and delegates to the parameter-based
        /// overload.
        /// </summary>
        public static ConnectionResult OpenConnection(Connection connection, OpenConnectionMode mode)
        {
            return OpenConnection(connection, new OpenConnectionParameter(mode));
        }
    }
}
