/*
 * Builds, copies, deletes, inspects and focuses connection entries for the rest of the
 * application, handing storage to the engine's data source and opened sessions to
 * OpenedConnectionManager. The value readers (host, user, domain, password, URL, connection
 * string, private key) share one path: when credentials are to be applied they first take a
 * prepared copy from ExtractData, check the credential permission flags, and only then ask
 * ConnectionTypeManager for the value. Creation goes through CreateConnectionInstance, which
 * either takes the default template for the type or builds a bare entry tied to the engine's
 * repository. Deletion follows an offline branch or an online branch according to the engine
 * state. CheckOpenVPN and FindJumpHost work out what must be opened before an entry's session can
 * start.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Data.Common;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
        /// <summary>
        /// Returns true when the caller should open the entry's VPN first. No VPN application, an
        /// environment application or a null entry gives false; an enabled VPN that VPNManager does
        /// not see as opened gives true before the mode is looked at at all.
        /// </summary>
        public static bool CheckOpenVPN(Connection connection, ref VpnResult vpnResult)
        {
            if (connection is null || connection.VPN.Application == VPNApplication.None || connection.VPN.Application == VPNApplication.Environment)
                return false;

            if (connection.VPN.Enabled && !VPNManager.IsOpened(connection))
                return true;

            switch (connection.VPN.Mode)
            {
                // Ping mode opens the VPN only when the ping target does not answer.
                case VPNMode.Ping:
                    return !PingForVPN(connection, ref vpnResult);
                case VPNMode.Manual:
                    {
                        // Manual mode counts opened sessions whose entry shares this entry's VPN
                        // group name. Example: two opened entries in group X give nbVpn = 2, so no
                        // VPN is needed and the user is not asked. When this entry has no group
                        // name the count stays 0.
                        int nbVpn = 0;

                        foreach (OpenedConnection openedConnection in OpenedConnectionManager.OpenedConnections)
                        {
                            // Opened sessions are looked up in the data source engine by ID; an ID
                            // it no longer holds gives null and is skipped.
                            Connection conn = EngineCurrencyManager.DataSourceEngine.FindConnection(openedConnection.ConnectionID.ToString());

                            if (conn != null && !String.IsNullOrEmpty(conn.VPN.VPNGroupName) && !String.IsNullOrEmpty(connection.VPN.VPNGroupName))
                            {
                                if (conn.VPN.VPNGroupName == connection.VPN.VPNGroupName)
                                {
                                    nbVpn += 1;
                                }
                            }
                        }

                        // The question is asked only when no session of the group is open, because
                        // && stops at a non-zero count.
                        return nbVpn == 0 && UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouWantToOpenTheVPN) == DialogResult.Yes;
                    }
                case VPNMode.Environment:
                    // With no adapter name to detect, the VPN is treated as not needed.
                    if (String.IsNullOrEmpty(connection.VPN.DetectNetworkAdapterName))
                        return false;

                    // True only when no interface matches the name by either its Name or its
                    // Description, compared ignoring case, so one matching adapter in either field
                    // means the VPN is already up.
                    return System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces().All(networkInterface => !String.Equals(networkInterface.Name, connection.VPN.DetectNetworkAdapterName, StringComparison.CurrentCultureIgnoreCase) && !String.Equals(networkInterface.Description, connection.VPN.DetectNetworkAdapterName, StringComparison.CurrentCultureIgnoreCase));

                case VPNMode.Both:
                    // Both mode pings first; only an unreachable target leads to asking the user.
                    if (PingForVPN(connection, ref vpnResult))
                        return false;

                    return UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouWantToOpenTheVPN) == DialogResult.Yes;

                default:
                    return false;
            }
        }

        /// <summary>
        /// A null entry gives null; otherwise the copy keeps its own ID (first argument false) and
        /// has its password history emptied, so the clone does not carry earlier passwords.
        /// </summary>
        public static Connection CloneConnection(Connection connection, bool cloneSubConnections)
        {
            if (connection is null)
                return null;

            Connection clone = connection.Clone(false, cloneSubConnections);
            clone.ClearPasswordHistory();

            return clone;
        }

        public static void CloseConnection(Connection connection)
        {
            if (connection is null)
                return;

            OpenedConnectionManager.Close(connection.ID);
        }

        /// <summary>
        /// Searches four descriptor lists in a fixed order (connection types, data entry types,
        /// group types, credential types) and returns on the first case-insensitive name match, so
        /// a name present in two lists resolves to the earlier one. Returns null when no list has
        /// the name.
        /// </summary>
        public static Connection CreateConnectionByTypeName(string connectionTypeName, string subType)
        {
            foreach (ConnectionTypeDescriptor descriptor in ConnectionTypeManager.Descriptors)
            {
                if (String.Equals(descriptor.Name, connectionTypeName, StringComparison.OrdinalIgnoreCase))
                {
                    // The descriptor's connection type is built from its default template; subType
                    // is copied as given, null included.
                    Connection connection = CreateConnectionInstance(descriptor.ConnectionType, true);
                    connection.ConnectionSubType = subType;
                    return connection;
                }
            }

            foreach (DataEntryConnectionTypeDescriptor descriptor in DataEntryConnectionTypeManager.Descriptors)
            {
                if (String.Equals(descriptor.Name, connectionTypeName, StringComparison.OrdinalIgnoreCase))
                {
                    // Data entries are made by their own manager and are flagged to open embedded.
                    Connection connection = DataEntryConnectionTypeManager.CreateConnection(descriptor.ConnectionType);
                    connection.OpenEmbedded = true;
                    return connection;
                }
            }

            foreach (GroupConnectionTypeDescriptor descriptor in GroupConnectionTypeManager.Descriptors)
            {
                if (String.Equals(descriptor.Name, connectionTypeName, StringComparison.OrdinalIgnoreCase))
                {
                    // Group and credential kinds are built as the generic Group or Credential type
                    // and then tagged with the descriptor's sub kind.
                    Connection clonedConnection = CreateConnectionInstance(ConnectionType.Group, true);
                    clonedConnection.GroupDetails.GroupType = descriptor.ConnectionType;
                    return clonedConnection;
                }
            }

            foreach (CredentialResolverConnectionTypeDescriptor descriptor in CredentialTypeManager.Descriptors)
            {
                if (String.Equals(descriptor.Name, connectionTypeName, StringComparison.OrdinalIgnoreCase))
                {
                    Connection clonedConnection = CreateConnectionInstance(ConnectionType.Credential, true);
                    clonedConnection.Credentials.CredentialType = descriptor.ConnectionType;
                    return clonedConnection;
                }
            }

            return null;
        }

        /// <summary>
        /// Same as CreateConnectionInstance, then overrides the check-out and offline settings,
        /// whether the entry came from a template or was built bare.
        /// </summary>
        public static Connection CreateConnectionDynamicInstance(ConnectionType connectionType = ConnectionType.RemoteDesktop, bool useDefaultSettings = false,
            ConnectionEngine engine = null)
        {
            engine = engine ?? EngineCurrencyManager.CurrentUIEngine;

            Connection connection = CreateConnectionInstance(connectionType, useDefaultSettings, engine: engine);

            connection.Security.CheckOutMode = CheckOutMode.CopyOnNew;
            connection.Security.CheckOutCommentMode = CheckOutCommentMode.NoCheckedOutAlert;
            connection.Security.AllowOffline = AllowOffline.OnlyMyConnection;

            return connection;
        }

        /// <summary>
        /// With useDefaultSettings the default template for the type is tried first and returned as
        /// is, skipping the repository, privacy and default option steps below. When no template is
        /// found, or defaults are not asked for, a bare entry is built.
        /// </summary>
        public static Connection CreateConnectionInstance(ConnectionType connectionType = ConnectionType.RemoteDesktop, bool useDefaultSettings = false,
            bool applyRDMDefaultOptions = true, ConnectionEngine engine = null)
        {
            engine = engine ?? EngineCurrencyManager.CurrentUIEngine;

            if (useDefaultSettings)
            {
                Connection connection = TemplateManager.CreateDefaultTypeTemplate(connectionType, String.Empty, true, String.Empty, engine);
                if (connection != null)
                    return connection;
            }

            Connection con = new Connection();
            con.ConnectionType = connectionType;
            // The bare entry takes its repository and private flag from the engine, so the same
            // type built against another engine lands in that engine's repository.
            con.RepositoryID = engine.RepositoryID;
            con.IsPrivate = engine.IsPrivate;

            if (applyRDMDefaultOptions)
                SetDefaultOptions(con, connectionType);

            return con;
        }

        /// <summary>
        ///  This function creates a new group connection based on the current group selection.
        /// </summary>
        /// <param name="currentGroup">The current Group, empty will be root.</param>
        public static Connection CreateGroupConnection(string currentGroup)
        {
            Connection connection = CreateConnectionInstance(ConnectionType.Group);
            connection.Group = currentGroup;
            // The name is the last segment SplitGroup returns for the path; an empty or null group
            // that yields no segment gives an empty name rather than null.
            connection.Name = GroupConnectionManager.SplitGroup(currentGroup, false).LastOrDefault() ?? String.Empty;

            return connection;
        }
        
        public static Connection CreateNewConnection(string currentGroup, string templateId, ConnectionType connectionType = ConnectionType.RemoteDesktop,
            ConnectionEngine engine = null)
        {
            engine = engine ?? EngineCurrencyManager.CurrentUIEngine;

            // Outside the ready state only an offline engine may still create entries; an online
            // engine that is not ready gets null.
            if (IsReady is false && engine.IsOffline is false)
                return null;

            Connection connection = null;

            // templateId chooses the source: an empty string means the type's default template,
            // any other non-null value a named template, and null a default entry only when no
            // templates are configured at all.
            if (templateId == String.Empty)
                connection = CreateConnectionInstance(connectionType, true, engine: engine);
            else if (templateId != null)
                connection = TemplateManager.CreateFromTemplate(templateId, engine: engine);
            else if (OptionManager.Options.Templates.Count == 0)
                connection = CreateConnectionInstance(connectionType, true, engine: engine);

            // Left null when templateId is null while templates exist, or when the named template
            // could not be built; the user then goes through template selection, and cancelling it
            // gives null.
            if (connection is null)
            {
                connection = TemplateManager.SelectAddEntryTemplate(false);
                if (connection is null)
                    return null;
            }

            // A group already set by the template is kept; currentGroup fills it only when empty.
            if (String.IsNullOrEmpty(connection.Group))
                connection.Group = currentGroup;

            TemplateManager.InitializeTemplateInstance(connection);

            return connection;
        }

        /// <summary>
        /// Concatenates, for each entry, its update date, else its creation date, else its ID, with
        /// no separator. Example: one updated entry and one with neither date give the update date
        /// text followed by the ID text. With useStartDate the start date of an opened session is
        /// appended as well, so opening or reopening a session changes the result.
        /// </summary>
        public static string CreateStamp(Connection[] connectionToStamps, bool useStartDate = false)
        {
            // A null or empty array gives an empty string; null elements inside the array are not
            // skipped.
            if (ArrayUtils.IsNullOrEmpty(connectionToStamps))
                return String.Empty;

            StringBuilder strBuilder = new StringBuilder();

            foreach (Connection connection in connectionToStamps)
            {
                if (connection.UpdateDateTime is null)
                {
                    if (connection.CreationDateTime is null)
                        strBuilder.Append(connection.ID);
                    else
                        strBuilder.Append(connection.CreationDateTime);
                }
                else
                    strBuilder.Append(connection.UpdateDateTime);

                if (useStartDate)
                {
                    ConnectionWatcher watcher = OpenedConnectionManager.Find(connection.ID);

                    if (watcher != null)
                        strBuilder.Append(watcher.StartDate);
                }
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// Same as a normal group entry, flagged virtual.
        /// </summary>
        public static Connection CreateVirtualGroupConnection(string currentGroup)
        {
            var virtualGroupEntry = CreateGroupConnection(currentGroup);

            if (virtualGroupEntry is null)
                return null;

            virtualGroupEntry.GroupDetails.IsVirtual = true;

            return virtualGroupEntry;
        }

        public static bool DeleteConnection(BaseConnectionDataSource dataSource, Connection connection)
        {
            return DeleteConnection(dataSource.Engine, connection);
        }

        /// <summary>
        /// Returns true only on the online path once the data source has deleted the entry; a null
        /// entry gives false.
        /// </summary>
        public static bool DeleteConnection(ConnectionEngine engine, Connection connection)
        {
            if (connection is null)
                return false;

            BaseConnectionDataSource ds = engine.DataSource;

            // Offline, the delete is recorded locally as a pending action with the user and UTC
            // time, written to the offline store, then the offline list and the main view are
            // reloaded so the entry disappears at once. Engines that forbid offline editing refuse
            // the delete.
            if (engine.IsOffline)
            {
                if (engine.AllowOfflineEdit is false)
                    return false;

                connection.UpdatedBy = engine.Context.User.FormatConnectionLogUser(engine.Context.DataSourceSettings.ConnectionLogUserType);
                connection.UpdateDateTime = DateTime.UtcNow;

                connection.OfflineAction = OfflineAction.Deleted;
                OfflineManager.SynchronizeToOffline(engine, connection);

                engine.InternalConnectionList.RemoveByID(connection);
                LogManager.LogConnectionDeleted(connection);
                FavoriteManager.RemoveFromFavorite(connection);

                LoadConnectionsFromOffline(engine, true);
                UIManager.FrmMain.LoadAllConnectionView(true);

                // The offline path gives false to the caller even after the entry was marked
                // deleted and removed.
                return false;
            }

            if (IsReady is false)
                return false;

            // The entry is taken out of the in-memory list and its saved states cleared before the
            // data source call; those two steps stay done when the data source delete returns
            // false.
            engine.InternalConnectionList.RemoveByID(connection);
            ds.State.DeleteAllStatesFromConnection(connection.ID);

            if (ds.DeleteConnection(connection) is false)
                return false;

            FavoriteManager.RemoveFromFavorite(connection);
            LogManager.LogConnectionDeleted(connection);
            // The backup is queued only after a successful delete, after favorites and the log are
            // updated.
            DoBackup(engine);

            return true;
        }

        /// <summary>
        /// An empty or null array gives an empty ID array without touching the data source;
        /// otherwise the data source's result is returned as is.
        /// </summary>
        public static Guid[] DeleteConnectionsBatch(BaseConnectionDataSource dataSource, Connection[] connections)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
                return Array.Empty<Guid>();
            return dataSource.DeleteConnectionsBatch(connections);
        }

        /// <summary>
        /// Removes one shortcut of an entry, its place under GroupMain among the entry's extra
        /// groups, and saves the entry rather than deleting it. When not ready, it proceeds only
        /// while offline with offline editing allowed.
        /// </summary>
        public static bool DeleteConnectionShortcut(BaseConnectionDataSource dataSource, Connection connection)
        {
            var engine = dataSource.Engine;
            if (!IsReady)
            {
                if (!OfflineManager.IsOffline || !engine.AllowOfflineEdit)
                    return false;
            }

            engine.InternalConnectionList.RemoveByID(connection);
            LogManager.LogConnectionShortcutDeleted(connection);
            GroupConnectionTypeManager.DeleteMultiGroups(connection, connection.GroupMain);

            // The save pushes a snapshot, so the shortcut removal is kept as a version of the
            // entry.
            SaveConnection(dataSource, connection, null, true, pushSnapshot: true);

            return true;
        }

        public static string[] DistinctGroupList(Connection[] items)
        {
            if (ArrayUtils.IsNullOrEmpty(items))
                return Array.Empty<string>();

            // Null entries are skipped and duplicates collapse with the default ordinal,
            // case-sensitive string equality, keeping first-seen order; a null GroupMain is kept
            // as one item.
            return items.Where(c => c != null).Select(c => c.GroupMain).Distinct().ToArray();
        }

        /// <summary>
        /// Sends a fixed control message to each listed entry that has an opened embedded jump view
        /// with an open channel; entries missing any of these are passed over silently.
        /// </summary>
        public static void ExecuteChannelTest(Connection[] list)
        {
            list.ForEach(c =>
            {
                ConnectionWatcher watcher = OpenedConnectionManager.Find(c.ID);
                var embedded = watcher?.ConnectionResult as EmbeddedConnectionResult;

                if (embedded is null)
                    return;

                if (!(EmbeddedViewService.GetEmbeddedView(embedded) is IJumpView view))
                    return;

                if (!JumpManager.IsChannelOpened(view.JumpClient, null))
                    return;

                var message = new JumpMessage() { Type = JumpMessageType.ControlMessage, Message = "Hello World!" };
                view.SendMessage(message);
            });
        }
        /// <summary>
        /// Linear scan by ID over the loaded list; an empty or null list gives false.
        /// </summary>
        public static bool Exists(Guid id)
        {
            if (ArrayUtils.IsNullOrEmpty(Connections))
                return false;

            foreach (Connection connection in Connections)
                if (connection.ID == id)
                    return true;

            return false;
        }

        /// <summary>
        /// Null when the entry is null or its prepared copy could not be made.
        /// </summary>
        public static string ExtractConnectionString(Connection connection, bool applyCredentials, ConnectionEngine engine)
        {
            return ExtractDataConnectionString(connection, applyCredentials, engine)?.ConnectionString;
        }

        /// <summary>
        /// A null entry yields an empty CredentialInfo.
        /// </summary>
        /// <summary>
        /// The call form with a bool: true resolves (prompts allowed), false does not (CredentialTypeManager.ToCredentialResolveMode).
        /// </summary>
        public static CredentialInfo ExtractCredentials(Connection connection, bool applyCredentials, bool resolve)
            => ExtractCredentials(connection, applyCredentials, CredentialTypeManager.ToCredentialResolveMode(resolve));

        public static string ExtractPassword(Connection connection, bool resolve)
            => ExtractPassword(connection, CredentialTypeManager.ToCredentialResolveMode(resolve));

        /// <summary>
        /// The one-argument call forms: credentials applied and resolved, as the engine-first GetHost* forms default.
        /// </summary>
        public static string ExtractPassword(Connection connection) => ExtractPassword(connection, true);

        public static string ExtractUserName(Connection connection) => ExtractUserName(connection, true);

        public static string ExtractDomain(Connection connection) => ExtractDomain(connection, true);

        public static string ExtractHostName(Connection connection) => ExtractHostName(connection, true);

        /// <summary>
        /// A null entry gives an empty CredentialInfo. Entries allowing password variables are
        /// cloned first so turning the flag off does not change the caller's object.
        /// </summary>
        public static CredentialInfo ExtractCredentials(Connection connection, bool applyCredentials, CredentialResolveMode resolveMode, bool bypassCanCopyPassword = false,
            CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            if (connection is null)
                return new CredentialInfo();

            openConnectionParameters = openConnectionParameters ?? new OpenConnectionParameter();

            if (connection.AllowPasswordVariable)
            {
                connection = connection.Clone(true, true);
                connection.AllowPasswordVariable = false;
            }

            if (applyCredentials)
            {
                connection = ExtractData(connection, false, true, resolveParameters, resolveMode, openConnectionParameters);

                // Third-party and favorite opens skip the permission check and go straight to the
                // host credentials.
                if (openConnectionParameters.Mode != OpenConnectionMode.ThirdPart && openConnectionParameters.Mode != OpenConnectionMode.Favorite)
                {
                    // When the prepared copy is missing, or it forbids insecure use, or it forbids
                    // copying and that is not bypassed, only the permission flags are returned,
                    // with no user or password; a missing copy reports all flags as true.
                    if (connection is null || !connection.Credentials.CanUseInsecure || (!bypassCanCopyPassword && !connection.Credentials.CanCopyPassword))
                    {
                        return new CredentialInfo()
                        {
                            CanUseInsecure = connection?.Credentials.CanUseInsecure ?? true,
                            CanViewPassword = connection?.Credentials.CanUseInsecure ?? true,
                            CanCopyPassword = connection?.Credentials.CanCopyPassword ?? true,
                        };
                    }
                }
            }

            // IsResolving turns the resolve mode into the bool GetHostCredentialInfo expects.
            return ConnectionTypeManager.GetHostCredentialInfo(connection, null, default(CredentialRepositoryDestination), CredentialTypeManager.IsResolving(resolveMode), openConnectionParameters, null);
        }

        /// <summary>
        /// True when the target answers: the VPN settings' custom ping host (and port, when set), or
        /// else the entry itself. No VPN is opened here, so vpnResult is left as the caller holds it.
        /// </summary>
        private static bool PingForVPN(Connection connection, ref VpnResult vpnResult)
        {
            var vpn = connection.VPN;
            // A custom host with a port above 0 is pinged on that port; a custom host with port 0
            // or less uses the parameter's default; no custom host falls back to the entry's own
            // online check settings.
            var parameter = string.IsNullOrEmpty(vpn.PingCustomHost)
                ? connection.ToIsOnlineParameter()
                : vpn.PingCustomPort > 0 ? new IsOnlineParameter(vpn.PingCustomHost, vpn.PingCustomPort) : new IsOnlineParameter(vpn.PingCustomHost);

            return PingService.IsOnline(parameter);
        }

        /// <summary>
        /// Queues the automatic backup of the engine's data source after a change; the backup manager
        /// writes it shortly after, once for a burst of changes.
        /// </summary>
        private static void DoBackup(ConnectionEngine engine)
        {
            BackupManager.Backup(engine.DataSource);
        }

        /// <summary>
        /// A prepared copy of the entry with its credentials resolved, to read one value out of it (host,
        /// URL, connection string...). Prepare resolves through the entry's own data source, so the
        /// callers' engine argument needs no further use.
        /// </summary>
        private static Connection ExtractData(Connection connection, bool applyAlternate, bool applyVPN, CredentialResolveParameters resolveParameters, CredentialResolveMode resolveMode, OpenConnectionParameter openConnectionParameters = null, ConnectionEngine engine = null)
        {
            return Prepare(connection, true, applyAlternate, applyVPN, credentialResolveMode: resolveMode, resolveParameters: resolveParameters, openConnectionParameters: openConnectionParameters);
        }

        /// <summary>
        /// Without applyCredentials the entry is read as given; with it, a prepared copy with
        /// credentials always resolved is read, and a failed preparation gives null.
        /// </summary>
        public static DataConnectionString ExtractDataConnectionString(Connection connection, bool applyCredentials, ConnectionEngine engine)
        {
            if (connection is null)
                return null;

            if (applyCredentials)
            {
                connection = ExtractData(connection, false, true, null, CredentialResolveMode.On, engine: engine);
                if (connection is null)
                    return null;
            }

            return ConnectionTypeManager.GetConnectionString(connection, applyCredentials);
        }

        /// <summary>
        /// Same preparation rule as the connection string, returning the private key data object.
        /// </summary>
        public static DataPrivateKey ExtractDataPrivateKey(Connection connection, bool applyCredentials)
        {
            if (connection is null)
                    return null;

            if (applyCredentials)
            {
                connection = ExtractData(connection, false, true, null, CredentialResolveMode.On);
                if (connection is null)
                    return null;
            }

            return ConnectionTypeManager.GetPrivateKey(connection, applyCredentials);
        }

        /// <summary>
        /// Returns null when the prepared copy is missing or forbids insecure use, so a restricted
        /// domain is never handed out.
        /// </summary>
        public static string ExtractDomain(Connection connection, bool applyCredentials, ConnectionEngine engine = null)
        {
            if (connection is null)
                return null;

            if (applyCredentials)
            {
                connection = ExtractData(connection, false, true, null, CredentialResolveMode.On, engine: engine);
                if (connection is null || !connection.Credentials.CanUseInsecure)
                    return null;
            }

            return ConnectionTypeManager.GetHostDomain(connection, applyCredentials);
        }

        public static string ExtractHostName(Connection connection, bool applyCredentials, ConnectionEngine engine = null)
        {
            if (connection is null)
                return null;

            if (applyCredentials)
            {
                connection = ExtractData(connection, false, true, null, CredentialResolveMode.On, engine: engine);
                if (connection is null)
                    return null;
            }

            // Variables in the host are expanded against the prepared copy when credentials were
            // applied, else against the entry as given.
            return VariableManager.FormatAddhoc(ConnectionTypeManager.GetHost(connection, engine: engine), false, connection);
        }

        public static string ExtractComputerGroupIP(Connection connection, bool applyCredentials, ConnectionEngine engine = null)
        {
            if (connection is null)
                return null;

            if (applyCredentials)
            {
                connection = ExtractData(connection, false, true, null, CredentialResolveMode.On, engine: engine);
                if (connection is null)
                    return null;
            }

            // Reads the group's IP field and expands its variables the same way as the host name.
            return VariableManager.FormatAddhoc(connection.GroupDetails.IP, false, connection);
        }

        /// <summary>
        /// The resolve mode decides both whether a prepared copy is used and what GetHostPassword
        /// is told; preparation itself always resolves.
        /// </summary>
        public static string ExtractPassword(Connection connection, CredentialResolveMode resolving, bool bypassCanCopyPassword = false, ConnectionEngine engine = null)
        {
            if (connection is null)
                return null;

            if (connection.AllowPasswordVariable)
            {
                connection = connection.Clone(true, true);
                connection.AllowPasswordVariable = false;
            }

            if (CredentialTypeManager.IsResolving(resolving))
            {
                connection = ExtractData(connection, false, true, null, CredentialResolveMode.On, engine: engine);

                // A resolved password is withheld when the copy is missing, forbids insecure use,
                // or forbids copying without bypass. A non-resolving call skips these checks and
                // reads the entry as given.
                if (connection is null || !connection.Credentials.CanUseInsecure || (!bypassCanCopyPassword && !connection.Credentials.CanCopyPassword))
                    return null;
            }

            return ConnectionTypeManager.GetHostPassword(connection, resolving, engine);
        }

        /// <summary>
        /// Extract privateKey data support Path and Data.
        /// </summary>
        public static string ExtractPrivateKeyData(Connection connection)
        {
            if (connection is null)
                return null;

            // A path type reads the file's text only when the file exists; a missing file, or any
            // other key type, falls back to the stored key data.
            if (connection.Credentials.PrivateKeyType == PrivateKeyType.Path && File.Exists(connection.Credentials.PrivateKeyFileName))
                return File.ReadAllText(connection.Credentials.PrivateKeyFileName);

            return connection.Credentials.PrivateKeyData;
        }

        public static string ExtractSerial(Connection connection)
        {
            if (connection is null)
                return null;

            // The serial is chosen from the entry's serial list by the entry name; an empty result
            // is turned into null, so callers only test for null.
            string serial = SelectSerial(connection.Name, connection.DataEntry.SoftwareSerials);
            if (String.IsNullOrEmpty(serial))
                return null;

            return serial;
        }

        public static string ExtractUrl(Connection connection, bool applyCredentials)
        {
            if (connection is null)
                return null;

            if (applyCredentials)
            {
                // URLs are prepared without applying the VPN, unlike the other readers.
                connection = ExtractData(connection, false, false, null, CredentialResolveMode.On);
                if (connection is null)
                    return null;
            }

            return ConnectionTypeManager.GetUrl(connection);
        }

        public static string ExtractUserName(Connection connection, bool applyCredentials, ConnectionEngine engine = null)
        {
            if (connection is null)
                return null;

            if (applyCredentials)
            {
                connection = ExtractData(connection, false, true, null, CredentialResolveMode.On, engine: engine);
                // As with the domain, a copy that forbids insecure use gives null instead of the
                // user name.
                if (connection is null || !connection.Credentials.CanUseInsecure)
                    return null;
            }

            return ConnectionTypeManager.GetHostUserName(connection, applyCredentials, engine);
        }

        /// <summary>
        /// Finds the entry to go through before connecting. A VPN set to a jump server takes
        /// precedence over the entry's own jump settings; the null checks of the other methods are
        /// not made here.
        /// </summary>
        public static Connection FindJumpHost(Connection connection)
        {
            if (connection.VPN.Application == VPNApplication.JumpServer)
            {
                switch (connection.VPN.JumpType)
                {
                    case JumpType.Manual:
                        return EngineCurrencyManager.DataSourceEngine.FindConnection(connection.VPN.ExistingSessionID);
                    case JumpType.SpecificVaultManual:
                        return EngineCurrencyManager.PrivateVaultEngine.FindConnection(connection.VPN.ExistingSessionID);
                    case JumpType.SpecificVaultSearch:
                        // Vault searches return the entry PrivateConnectionManager finds for the
                        // search string, limited to Remote Desktop entries.
                        return PrivateConnectionManager.GetConnectionByName(connection,
                            new PrivateVaultSearchParameter() { SearchString = connection.VPN.JumpPrivateVaultSearchString, ConnectionTypes = new ConnectionType[] { ConnectionType.RemoteDesktop } });
                    default:
                        return null;
                }
            }
            else
            {
                switch (connection.Jump.JumpType)
                {
                    case JumpType.Inherit:
                        {
                            // The inherited groups are walked from the last item of the list back
                            // to the first; each group is cloned and its jump overrides applied,
                            // so the stored group entries are not changed.
                            var groups = GroupConnectionTypeManager.GetInheritedGroups(connection, true).ToList();
                            groups.Reverse();

                            foreach(Connection groupEntry in groups)
                            { 
                                Connection clone = groupEntry.Clone(true, true);
                                ConnectionOverrideManager.ApplyOverride(clone, OverrideMode.Jump, false);

                                // The first group flagged as a jump host is itself the answer,
                                // returned as the overridden clone.
                                if (clone.MetaInformation.IsJumpHost)
                                    return clone;

                                switch (clone.Jump.JumpType)
                                {
                                    case JumpType.Manual:
                                        // A group whose manual jump points back to the entry being
                                        // opened gives null instead of naming the entry as its own
                                        // jump host.
                                        if (clone.Jump.ConnectionID.ToGuid() == connection.ID)
                                            return null;
                                        return EngineCurrencyManager.DataSourceEngine.FindConnection(clone.Jump.ConnectionID);
                                    case JumpType.SpecificVaultManual:
                                        if (clone.Jump.ConnectionID.ToGuid() == connection.ID)
                                            return null;
                                        return EngineCurrencyManager.PrivateVaultEngine.FindConnection(clone.Jump.ConnectionID);
                                    case JumpType.SpecificVaultSearch:
                                        return PrivateConnectionManager.GetConnectionByName(connection,
                                            new PrivateVaultSearchParameter() { SearchString = clone.Jump.PrivateVaultSearchString, ConnectionTypes = new ConnectionType[] { ConnectionType.RemoteDesktop } });
                                    default:
                                        return null;
                                    // Only a group that itself inherits moves the search on; any
                                    // other type ends it, and if every group inherits, null is
                                    // returned.
                                    case JumpType.Inherit:
                                        continue;
                                }
                            }

                            return null;
                        }
                    case JumpType.Manual:
                        return EngineCurrencyManager.DataSourceEngine.FindConnection(connection.Jump.ConnectionID);
                    case JumpType.SpecificVaultManual:
                        return EngineCurrencyManager.PrivateVaultEngine.FindConnection(connection.Jump.ConnectionID);
                    case JumpType.SpecificVaultSearch:
                        return PrivateConnectionManager.GetConnectionByName(connection,
                            new PrivateVaultSearchParameter() { SearchString = connection.Jump.PrivateVaultSearchString, ConnectionTypes = new ConnectionType[] { ConnectionType.RemoteDesktop } });
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Brings the entry's opened session forward; a null entry is ignored.
        /// </summary>
        public static void FocusConnection(Connection currentConnection)
        {
            if (currentConnection is null)
                return;

            OpenedConnectionManager.Focus(currentConnection.ID, currentConnection.ConnectionType, currentConnection.GroupMain);
        }
    }
}
