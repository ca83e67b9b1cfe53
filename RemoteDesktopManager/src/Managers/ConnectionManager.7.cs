/*
 * Manages the current connection data source and the entries it holds. The DataSource property
 * switches the active source: it asks listeners whether the change may happen, saves UI state,
 * moves engine data and caches to the new source, refreshes the main window, and then raises the
 * changed event. AddConnection and AddConnections stamp each new entry with its creator and
 * creation time, then save it either to the server or, when working offline, to the offline copy,
 * and keep the engine's in-memory list in step. ChangeConnectionsIDs gives cloned entries new IDs
 * by rewriting their serialized form, and the remaining methods decide which commands apply to a
 * selection or show user prompts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
using System.Text.RegularExpressions;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
        /// <summary>
        /// Shared by the DataSource setter, which switches it off before it changes the data
        /// source.
        /// </summary>
        private static readonly System.Timers.Timer refreshTimer;
        /// <summary>
        /// Holds the VNC and Royal VNC connection types as the strings that EnumUtils.ToString
        /// produces, so they can be compared with type names kept as text.
        /// </summary>
        private static readonly string[] requiresGateway = new string[]
        {
            EnumUtils.ToString(ConnectionType.VNC),
            EnumUtils.ToString(ConnectionType.RoyalVNC)
        };

        /// <summary>
        /// Connection types that can be routed through a gateway.
        /// </summary>
        private static readonly ConnectionType[] supportedByGateway = new ConnectionType[]
        {
            ConnectionType.RemoteDesktop,
            ConnectionType.VNC,
            ConnectionType.RoyalVNC
        };

        /// <summary>
        /// Null until a data source is assigned; the DataSource getter falls back to the first data
        /// source while this is null.
        /// </summary>
        private static BaseConnectionDataSource currentDataSource;

        private static Guid currentDataSourceID;

        private static bool firstLoad = true;

        public static event Action CurrentConnectionChanged;

        /// <summary>
        /// Returns whether the entry can be opened through Azure Bastion. With a dynamic port, both
        /// Azure Arc Bastion and Remote Desktop entries qualify; otherwise only Remote Desktop
        /// does. An unsupported type shows an error, but the method still goes on to the server
        /// name step and then returns false.
        /// </summary>
        public static bool PrepareAzureBastionVPN(Connection connection, VPNConnection vpnConnection)
        {
            bool supportBastion = false;

            if (AzureManager.UseDynamicPort(connection, vpnConnection))
            {
                supportBastion = new[] { ConnectionType.AzureArcBastion, ConnectionType.RemoteDesktop }.Contains(connection.ConnectionType);
            }
            else
            {
                supportBastion = connection.ConnectionType == ConnectionType.RemoteDesktop;
            }

            if (!supportBastion)
            {
                UIManager.ShowErrorMessage(string.Format(Properties.MsgResources.UnableToConnectWithAzureBastionX, Properties.MsgResources.ThisEntryTypeIsNotSupported));
            }

            // When the entry name doubles as the Azure resource name, the host is passed to RDP as
            // the server name the user specified; this runs only for Remote Desktop entries, which
            // always pass the check above.
            if (connection.ConnectionType == ConnectionType.RemoteDesktop && connection.AzureResourceInfo.UseEntryNameAsAzureResourceName)
            {
                connection.RDP.UserSpecifiedServerName = connection.Host;
            }

            return supportBastion;
        }

        public static bool PrepareHostJump(OpenConnectionParameter parameter)
        {
            return false;
        }

        public static void WaitUntilRefreshComplete()
        {
        }

        /// <summary>
        /// Checks the minimum version first and the maximum version second, and stops at the first
        /// one that fails. With forceRefresh set, it first reloads the data source settings, so the
        /// check uses current limits.
        /// </summary>
        internal static bool ValidateMinMaxVersions(ConnectionEngine engine, bool forceRefresh = false)
        {
            if (forceRefresh)
            {
                try
                {
                    BaseConnectionDataSource dataSource = engine.DataSource;

                    // Settings are reloaded only from a ready data source while the engine is
                    // online; otherwise the limits already loaded are used.
                    if (dataSource.IsReady && !engine.IsOffline)
                    {
                        dataSource.LoadDataSourceSettings();
                    }
                }
                catch (Exception ex)
                {
                    // A failed reload is logged and not rethrown, so the version checks still run
                    // against the settings already loaded.
                    LogManager.LogDebug(ex, false, true);
                }
            }

            if (!ValidateMinimalVersion(engine))
            {
                return false;
            }

            if (!ValidateMaximalVersion(engine))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses the data source of the given engine, or the current DataSource when no engine is
        /// passed or the engine has none.
        /// </summary>
        public static bool IsTypeSupported(Business.Connection connection, ConnectionEngine engine = null)
        {
            BaseConnectionDataSource dataSource = engine?.DataSource ?? ConnectionManager.DataSource;
            return dataSource.IsConnectionTypeSupported(connection);
        }

        public static Business.Connection[] Connections
        {
            // Returns a copy of the engine's list, so callers can't change the list itself through
            // the array.
            get
            {
                // The list is sorted only when no batch is running on the data source; during a
                // batch it is copied in its current order.
                if (DataSource == null || !DataSource.IsInBatch)
                {
                    var engine = EngineCurrencyManager.Engine(DataSource);

                    if (engine == null)
                    {
                        // Without an engine, an empty array is returned rather than null.
                        return Array.Empty<Connection>();
                    }

                    engine.InternalConnectionList.Sort();
                }

                return EngineCurrencyManager.Engine(DataSource).InternalConnectionList.ToArray();
            }
        }

        public static BaseConnectionDataSource DataSource
        {
            // Returns null when no data sources exist, the explicitly selected one if there is
            // one, and otherwise the first data source.
            get
            {
                if (!DataSourceManager.HasDataSources)
                {
                    return null;
                }

                return currentDataSource ?? DataSourceManager.FirstDataSource;
            }

            // Setting null or the current value does nothing. Because the final
            // InvokeDataSourceChanged sits in a finally block, it is raised on every path past the
            // guard, including when the changing event vetoes the switch and the source stays the
            // same.
            set
            {
                if (value == null || value == currentDataSource)
                {
                    return;
                }

                refreshTimer.Enabled = false;

                try
                {
                    // A false result from the changing event cancels the switch and leaves the
                    // current data source in place.
                    if (!DataSourceManager.InvokeDataSourceChanging(currentDataSource, value))
                    {
                        return;
                    }

                    // Before the main window exists, only the reference and the prompt results
                    // change, and no engine data or UI refresh happens.
                    if (UIManager.FrmMain == null)
                    {
                        currentDataSource = value;
                        currentDataSource.ResetPromptResults();
                        return;
                    }

                    // UI state is saved while the old data source is still current, so it is
                    // stored against the source being left.
                    SaveStates(false);

                    // The old data source is told it is being unselected, and its connection cache
                    // is cleared, before the reference moves.
                    if (currentDataSource != null)
                    {
                        currentDataSource.BeforeUnselect();
                        currentDataSource.ResetConnectionCache();
                    }

                    currentDataSource = value;
                    currentDataSource.ResetPromptResults();

                    if (currentDataSource != null)
                    {
                        currentDataSource.LoadEngineData();
                        currentDataSource.AfterSelect();
                    }

                    // Saving state is turned off while the view is rebuilt for the new source and
                    // turned back on in the inner finally, so state produced during the refresh is
                    // not saved.
                    OptionManager.OptionExtension.DisableSaveStates();

                    try
                    {
                        currentDataSource.UserCancelled = false;
                        currentDataSource.ResetUserCache();
                        RepositoryManager.ResetCache();
                        UIManager.FrmMain.RefreshSelectedDataSource();

                        if (UIManager.ViewMode != Business.ViewMode.None)
                        {
                            // The connection list is refreshed only when a view mode is active.
                            RefreshConnections();
                        }

                        RefreshDockingMessages();

                        UpdateAnalyzerReport();

                        // In these modes the switch stops after the basic refresh, and the full
                        // view refresh below is skipped.
                        if (DataSourceManager.StayDisconnected || DataSourceManager.DisableDataSourceChanged)
                        {
                            return;
                        }

                        // The forced full view refresh runs only once UI initialization has
                        // finished, and the force flag is always cleared afterwards, even when
                        // RefreshView throws.
                        if (Daldevel.RemoteDesktopManager.Kernel.UIService.AllPhasesInitialized)
                        {
                            UIManager.FrmMain.ForceRefreshConnectionView = true;
                            try
                            {
                                UIManager.FrmMain.RefreshView(true);
                            }
                            finally
                            {
                                UIManager.FrmMain.ForceRefreshConnectionView = false;
                            }
                        }
                    }
                    finally
                    {
                        OptionManager.OptionExtension.EnableSaveStates();
                    }
                }
                finally
                {
                    DataSourceManager.InvokeDataSourceChanged(currentDataSource);
                }
            }
        }

        public static string DataSourceID => DataSource?.IDString;

        public static Guid? DataSourceIDGuid => DataSource?.ID;

        public static DataSourceSettings DataSourceSettings
        {
            get
            {
                if (ApplicationManager.DesignMode)
                {
                    return DataSourceSettings.EmptyDataSourceSettings;
                }

                // In design mode, and when there is no data source engine, empty settings are
                // returned instead of null.
                return EngineCurrencyManager.DataSourceEngine ?.DataSourceSettings ?? DataSourceSettings.EmptyDataSourceSettings;
            }
        }

        public static bool DisableRefreshTimer { get; set; } = false;

        public static bool IsInLogOffState { get; private set; } = false;

        public static bool IsReady { get; set; }

        /// <summary>
        /// Uses the current data source engine when none is given. Registration must be ready
        /// first; after that, being ready or having the engine offline is enough.
        /// </summary>
        public static bool IsReadyOrOffline(ConnectionEngine engine = null)
        {
            if(engine == null)
            {
                engine = EngineCurrencyManager.DataSourceEngine;
            }

            if (!RegistrationManager.IsReady(engine))
            {
                return false;
            }

            return IsReady || engine.IsOffline;
        }

        public static bool RefreshTimerRunning { get; private set; } = false;

        /// <summary>
        /// An explicitly passed engine takes priority over the data source's own engine.
        /// </summary>
        public static void AddConnection(BaseConnectionDataSource dataSource, Connection connection, ConnectionEngine engine = null)
        {
            AddConnection(engine ?? dataSource.Engine, connection);
        }

        /// <summary>
        /// Offline with offline editing allowed, the entry is marked for adding and stored offline.
        /// Online, an entry with the same ID is replaced in the engine list, the entry is saved,
        /// its attached document is saved when its type supports one, and only then is it added to
        /// the list and copied offline.
        /// </summary>
        public static void AddConnection(ConnectionEngine engine, Connection connection)
        {
            BaseConnectionDataSource dataSource = engine.DataSource;

            // On development machines with repository support, an entry whose repository ID or
            // private flag differs from the engine's, or whose repository ID is not set, throws
            // instead of being saved.
            if (SystemManager.IsDevelopmentComputer && dataSource.Security.IsRepositorySupported)
            {
                if (connection.RepositoryID != engine.RepositoryID || connection.IsPrivate != engine.IsPrivate || !connection.IsRepositoryIDSet)
                {
                    throw new ArgumentException("[RDMW-12542] - Repositry mismatch - Contact jsmith or mdoe");
                }
            }

            // Offline, nothing reaches the server; without offline edit permission the call
            // returns without doing anything.
            if (engine.IsOffline)
            {
                if (engine.AllowOfflineEdit)
                {
                    connection.CreatedBy = engine.Context.User.FormatConnectionLogUser(engine.Context.DataSourceSettings.ConnectionLogUserType);
                    connection.CreationDateTime = DateTime.UtcNow;
                    connection.OfflineAction = OfflineAction.Add;

                    // A private-vault entry that is not a template and whose vault is not set to
                    // replicate is saved directly; every other entry gets its private attachment
                    // prepared, is synchronized offline, and is added to the list by hand.
                    if (engine.IsPrivate && !connection.IsTemplate && engine.DataSource.PrivateVaultConnectionTypeResolved != PrivateVaultConnectionType.Replicate)
                    {
                        DoSaveConnection(engine, connection);
                    }
                    else
                    {
                        PrepareConnectionPrivateAttachment(connection);
                        OfflineManager.SynchronizeToOffline(engine, connection);
                        engine.InternalConnectionList.Add(connection);
                    }

                    UIManager.FrmMain.RefreshView();
                }

                return;
            }

            if (!IsReady)
            {
                return;
            }

            if (engine.IsOffline)
            {
                return;
            }

            // Expired data sources show the subscription message and don't save the entry.
            if (dataSource.IsExpired)
            {
                UIManager.ShowExpiredSubscriptionMessage();
                return;
            }

            Connection existingConnection = engine.FindConnection(connection.ID);

            // The existing entry is removed by reference, so after the later Add the list holds
            // the new instance and only one entry with this ID.
            if (existingConnection != null)
            {
                engine.InternalConnectionList.RemoveByReference(existingConnection);
            }

            connection.CreatedBy = dataSource.Context.User.FormatConnectionLogUser(engine.Context.DataSourceSettings.ConnectionLogUserType);
            connection.CreationDateTime = DateTime.UtcNow;

            // The entry is saved before it goes into the in-memory list, so an exception thrown by
            // the save leaves it out of the list.
            DoSaveConnection(engine, connection);

            if (ConnectionTypeManager.SupportAttachedDocument(connection))
            {
                DoSaveConnectionPrivateAttachment(engine, connection, connection.EmbeddedDataInfo, true);
            }

            engine.InternalConnectionList.Add(connection);

            OfflineManager.SynchronizeToOffline(engine, connection);
        }

        /// <summary>
        /// Runs the per-entry checks, then saves the entries that passed them in one batch. Entries
        /// skipped for not ready or expired are not passed to DoSaveConnections.
        /// </summary>
        public static void AddConnections(BaseConnectionDataSource dataSource, List<Connection> connections)
        {
            // Offline private entries are collected here separately, and connectionsToSave holds
            // the entries for the single DoSaveConnections call.
            List<Connection> addPrivateConnections = new();
            List<Connection> connectionsToSave = new();

            var engine = dataSource.Engine;

            foreach (Connection connection in connections)
            {
                // Each entry checks the global offline state, and it is the data source's engine
                // that decides whether offline editing is allowed.
                if (OfflineManager.IsOffline)
                {
                    if (engine.AllowOfflineEdit)
                    {
                        connection.CreatedBy = dataSource.Context.User.FormatConnectionLogUser(engine.Context.DataSourceSettings.ConnectionLogUserType);
                        connection.CreationDateTime = DateTime.UtcNow;
                        connection.OfflineAction = OfflineAction.Add;

                        // Offline private entries that are not shared templates are held back and
                        // added to the end of the batch save.
                        if (PrivateConnectionManager.IsCurrent && !connection.SharedTemplate)
                        {
                            addPrivateConnections.Add(connection);
                        }
                        else
                        {
                            connectionsToSave.Add(connection);
                            OfflineManager.SynchronizeToOffline(dataSource, connection);
                            engine.InternalConnectionList.Add(connection);
                            UIManager.FrmMain.RefreshView();
                        }
                    }

                    continue;
                }

                if (!IsReady)
                {
                    continue;
                }

                if (dataSource.IsExpired)
                {
                    UIManager.ShowExpiredSubscriptionMessage();
                    continue;
                }

                var existingConnection = engine.FindConnection(connection.ID);

                if (existingConnection != null)
                {
                    engine.InternalConnectionList.RemoveByReference(existingConnection);
                }

                connection.CreatedBy = dataSource.Context.User.FormatConnectionLogUser(engine.Context.DataSourceSettings.ConnectionLogUserType);
                connection.CreationDateTime = DateTime.UtcNow;
                connectionsToSave.Add(connection);

                // When the private vault is current, the entry is saved but neither added to the
                // engine list nor synchronized offline here. Otherwise shared templates are
                // synchronized offline but left out of the visible list.
                if (!PrivateConnectionManager.IsCurrent)
                {
                    if (!connection.SharedTemplate)
                    {
                        engine.InternalConnectionList.Add(connection);
                    }

                    OfflineManager.SynchronizeToOffline(engine, connection);
                }
            }

            connectionsToSave.AddRange(addPrivateConnections);
            DoSaveConnections(engine, connectionsToSave);
            UIManager.FrmMain.RefreshView();
        }

        /// <summary>
        /// Two entries are equal when they are the same object, or when they share data source and
        /// ID and either both sit in exactly one group or have the same main group. Example: the
        /// same ID placed in groups A and B is a different entry from the one in A alone, because
        /// their main groups differ. Null on either side gives false.
        /// </summary>
        public static bool AreEquals(Connection c1, Connection c2)
        {
            if (c1 == null || c2 == null)
            {
                return false;
            }

            if (c1 == c2)
            {
                return true;
            }

            if (c1.DataSourceID != c2.DataSourceID || c1.ID != c2.ID)
            {
                return false;
            }

            if (c1.Groups.Length == 1 && c2.Groups.Length == 1)
            {
                return true;
            }

            return c1.GroupMain == c2.GroupMain;

        }

        public static bool CanCloseConnection(Connection connection)
        {
            return ConnectionManager.CanCloseConnection(new[] { connection });
        }

        /// <summary>
        /// Only the first entry of the selection decides the result.
        /// </summary>
        public static bool CanCloseConnection(Connection[] currentConnections)
        {
            if (currentConnections == null || currentConnections.Length < 1)
            {
                return false;
            }

            bool opened = OpenedConnectionManager.IsOpened(currentConnections[0], false);

            if (currentConnections[0].ConnectionType == ConnectionType.VPN)
            {
                // For VPN entries, the VPN application found for the entry's application and
                // subtype decides through SupportVPNOpen; when none is found, the opened state is
                // used.
                opened = VPNManager.Find(currentConnections[0].VPN.Application, currentConnections[0].VPN.ApplicationSubType)?.SupportVPNOpen ?? opened;
            }

            return opened;
        }

        /// <summary>
        /// Returns true as soon as any entry in the selection is opened, and false for null or
        /// empty input.
        /// </summary>
        public static bool CanCloseConnections(Connection[] currentConnections)
        {
            if (currentConnections == null || currentConnections.Length < 1)
            {
                return false;
            }

            foreach (var c in currentConnections)
            {
                if (OpenedConnectionManager.IsOpened(c, false))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Any Remote Desktop entry in the selection enables quick scripts as both Terminal and
        /// Authorized flags; any other selection disables them.
        /// </summary>
        public static QuickScriptActionState CanExecuteQuickScript(Connection[] currentConnections)
        {
            if (currentConnections.IsNullOrEmpty())
            {
                return QuickScriptActionState.Disabled;
            }

            if (currentConnections.Any(c => c.ConnectionType == ConnectionType.RemoteDesktop))
            {
                return QuickScriptActionState.Terminal | QuickScriptActionState.Authorized;
            }

            return QuickScriptActionState.Disabled;
        }

        public static bool CanExecuteScript(Connection[] currentConnections)
        {
            if (currentConnections == null || currentConnections.Length < 1)
            {
                return false;
            }

            // Requires at least one Remote Desktop entry that is currently opened.
            return currentConnections.Any(c => c.ConnectionType == ConnectionType.RemoteDesktop && OpenedConnectionManager.IsOpened(c, false));
        }

        public static bool CanExecuteTerminalScript(Connection[] currentConnections)
        {
            if (currentConnections == null || currentConnections.Length < 1)
            {
                return false;
            }

            // Because && binds tighter than ||, this matches SSH shells in sub mode 1 or 2, every
            // Azure Arc Bastion entry, and every Terminal entry. The policy can then still turn
            // the command off.
            if (currentConnections.Any(c => c.ConnectionType == ConnectionType.SSHShell && (c.SubMode == 1 || c.SubMode == 2) || c.ConnectionType == ConnectionType.AzureArcBastion || c.ConnectionType == ConnectionType.Terminal))
            {
                return !PolicyManager.Policy.DisableExecuteScriptsViaTerminal;
            }

            return false;
        }

        /// <summary>
        /// A null entry gives false instead of wrapping a null element into the array.
        /// </summary>
        public static bool CanFocusConnection(Connection currentConnection)
        {
            if (currentConnection == null)
            {
                return false;
            }

            return CanFocusConnection(new[] { currentConnection });
        }

        public static bool CanClearOpenWebsiteCache(Connection[] currentConnections)
        {
            WebBrowserApplication preferedApp = WebBrowserManager.GetDefaultWebBrowserApplication();
            // Requires exactly one opened Open Website entry whose browser is not Chromium, either
            // set directly or reached through the default browser being Chromium.
            return currentConnections != null && currentConnections.Length == 1 && OpenedConnectionManager.IsOpened(currentConnections[0], false) && currentConnections[0].ConnectionType == ConnectionType.OpenWebsite && currentConnections[0].WebBrowserApplication != WebBrowserApplication.Chromium && !(currentConnections[0].WebBrowserApplication == WebBrowserApplication.DefaultBrowser && preferedApp == WebBrowserApplication.Chromium);
        }

        /// <summary>
        /// Focus is possible only for a single opened entry; checkForConnectionType is passed on to
        /// the opened check.
        /// </summary>
        public static bool CanFocusConnection(Connection[] currentConnections, bool checkForConnectionType = false)
        {
            return currentConnections != null && currentConnections.Length == 1 && OpenedConnectionManager.IsOpened(currentConnections[0], checkForConnectionType);
        }

        public static bool CanLogOffConnections(Connection[] currentConnections)
        {
            if (currentConnections.IsNullOrEmpty())
            {
                return false;
            }

            // Each entry must pass both the log-off check for its type and subtype and
            // ConnectionTypeManager.CanLogOff. One such entry is enough.
            return (currentConnections.Any(connection => connection.ConnectionType.SupportLogOff(connection.ConnectionSubType) && ConnectionTypeManager.CanLogOff(connection)));
        }

        /// <summary>
        /// Null gives false; otherwise the result is true as soon as any entry can be unhidden from
        /// its embedded view.
        /// </summary>
        public static bool CanUnhideConnection(Connection[] currentConnections)
        {
            if (currentConnections == null)
            {
                return false;
            }

            foreach (Connection c in currentConnections)
            {
                if (ConnectionManager.CanUnhideConnection(c))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool CanUnhideConnection(Business.Connection connection)
        {
            return EmbeddedViewService.CanUnhideConnection(connection);
        }

        public static Connection[] ChangeConnectionsIDs(Connection[] connections, RDMImport rdmImport = null)
        {
            return ConnectionManager.ChangeConnectionsIDs(connections, out var _, rdmImport);
        }

        /// <summary>
        /// Clones the entries and replaces every known old ID in their serialized XML with a new
        /// GUID string. The same replacement is applied to attachment and handbook IDs from the
        /// import, so references between entries, children, attachments and pages stay consistent.
        /// idMapping returns the pairs of old ID to new ID.
        /// </summary>
        public static Connection[] ChangeConnectionsIDs(Connection[] connections, out Dictionary<string, string> idMapping, RDMImport rdmImport = null)
        {
            idMapping = new();

            var cloneConnections = new List<Connection>();

            foreach (var c in connections)
            {
                // An ID that appears more than once keeps the mapping it got first. Example: two
                // input entries with ID A both map to the same new GUID G1.
                if (!idMapping.TryGetValue(c.IDString, out var idString))
                {
                    idString = Guid.NewGuid().ToString();
                    idMapping.Add(c.IDString, idString);
                }

                var clone = (Connection) c.Clone(true, true);
                cloneConnections.Add(clone);
                // The clone gets its new ID before the XML is built, so its own ID in the XML is
                // already new; other entries' references to the old ID are rewritten through the
                // mapping below.
                clone.ID = idString.ToGuid();

                // Children of a top-level legacy parent get new IDs only in the mapping; their IDs
                // change when the XML is rewritten.
                if (!clone.IsChildLegacy && clone.HasChildrenLegacy)
                {
                    foreach (Connection child in clone.Children)
                    {
                        if (!idMapping.TryGetValue(child.IDString, out var childstring))
                        {
                            childstring = Guid.NewGuid().ToString();
                            idMapping.Add(child.IDString, childstring);
                        }
                    }
                }
            }

            if (rdmImport?.AttachmentItems != null && rdmImport.AttachmentItems.Any())
            {
                foreach (var a in rdmImport.AttachmentItems)
                {
                    if(!idMapping.TryGetValue(a.IDString, out var _))
                    {
                        idMapping.Add(a.IDString, Guid.NewGuid().ToString());
                    }

                    // Both the attachment ID and its history ID get their own new values.
                    if (!idMapping.TryGetValue(a.HistoryID, out var _))
                    {
                        idMapping.Add(a.HistoryID, Guid.NewGuid().ToString());
                    }
                }
            }

            if (rdmImport?.ConnectionHandbookPages != null && rdmImport.ConnectionHandbookPages.Any())
            {
                foreach (var a in rdmImport.ConnectionHandbookPages)
                {
                    if (!idMapping.TryGetValue(a.ID, out var _))
                    {
                        idMapping.Add(a.ID, Guid.NewGuid().ToString());
                    }
                }
            }

            var regex = ChangeIDRegex();

            var idMappingLocal = idMapping;

            var connectionSubDatas = new Dictionary<string, ConnectionSubData>();

            // Each clone's ConnectionSubData is recorded under its new ID; the clone's ID has
            // already changed, so the lookup falls back to it. For duplicate IDs only the first
            // clone's data is kept.
            foreach (Connection c in cloneConnections)
            {
                var id = idMappingLocal.TryGetValue(c.IDString, out var idLocal) ? idLocal : c.IDString;

                if (!connectionSubDatas.ContainsKey(id))
                {
                    connectionSubDatas.Add(id, new ConnectionSubData(c));
                }
            }

            var xml = SerializationManager.SaveObjectToString(cloneConnections.ToArray());

            // Each distinct regex match is looked up in the mapping, and a hit replaces every
            // occurrence of that text in the whole XML. Example: a match of old ID A with mapping
            // A to G1 turns every A in the document into G1, while matches missing from the
            // mapping stay unchanged.
            foreach (var result in regex.Matches(xml).OfType<Match>().Select(m => m.Groups[0].Value).Distinct().ToArray())
            {
                if (idMapping.TryGetValue(result, out var value))
                {
                    xml = xml.Replace(result, value);
                }
            }
            
            if (rdmImport?.AttachmentItems != null && rdmImport.AttachmentItems.Any())
            {
                var xmlAttachment = SerializationManager.SaveObjectToString(rdmImport.AttachmentItems.ToArray());

                foreach (var result in regex.Matches(xmlAttachment).OfType<Match>().Select(m => m.Groups[0].Value).Distinct().ToArray())
                {
                    if (idMapping.TryGetValue(result, out var value))
                    {
                        xmlAttachment = xmlAttachment.Replace(result, value);
                    }
                }

                // The rewritten attachments replace the import's attachment items, so the caller's
                // import object is changed in place.
                rdmImport.AttachmentItems = SerializationManager.LoadObjectFromString(xmlAttachment, typeof(AttachmentItem[]), true) as AttachmentItem[];
            }
            
            if (rdmImport?.ConnectionHandbookPages != null && rdmImport.ConnectionHandbookPages.Any())
            {
                var xmlConnectionHandbookPages = SerializationManager.SaveObjectToString(rdmImport.ConnectionHandbookPages.ToArray());

                foreach (var result in regex.Matches(xmlConnectionHandbookPages).OfType<Match>().Select(m => m.Groups[0].Value).Distinct().ToArray())
                {
                    if (idMapping.TryGetValue(result, out var value))
                    {
                        xmlConnectionHandbookPages = xmlConnectionHandbookPages.Replace(result, value);
                    }
                }

                rdmImport.ConnectionHandbookPages = SerializationManager.LoadObjectFromString(xmlConnectionHandbookPages, typeof(ConnectionHandbookPage[]), true) as ConnectionHandbookPage[];
            }

            // Deserializing the rewritten XML gives new instances that carry the new IDs and the
            // rewritten references.
            var newConnections = SerializationManager.LoadObjectFromString(xml, typeof(Connection[]), true) as Connection[];

            // Each new entry gets back the sub data recorded earlier under its new ID.
            newConnections.ForEach(t => connectionSubDatas[t.IDString]?.Restore(t));

            return newConnections;
        }

        private static void CheckRegistration()
        {
            UIService.CheckRegistration();
        }

        private static void FocusApplication(Connection connection, OpenConnectionParameter parameter, ConnectionResult connectionResult)
        {
        }

        private static bool ShowConnectionAlreadyOpenedConfirmation(Connection connection, string userName, string databaseUsername, string connectionUser, string computerName, string openedSince, string comment, string session, ConnectionEngine connectionEngine)
        {
            return UIService.ShowConnectionAlreadyOpenedConfirmation(connection, userName, databaseUsername, connectionUser, computerName, openedSince, comment, session, connectionEngine);
        }

        /// <summary>
        /// Whether a comment or a ticket number is required comes from the log options. On confirm,
        /// the entered message and ticket number become the session comment; on cancel, the out
        /// value is null and the result is false.
        /// </summary>
        private static bool TryPromptConnectionLogOpenConnectionComment(out OpenSessionComment resultComment, ConnectionLogOptions logOptions, string connectionName, string message = null, string ticketNumber = null, bool isCredentialsViewerPrompt = false)
        {

            var comment = UIService.ShowConnectionLogOpenConnectionCommentView(connectionName, logOptions.CommentRequired, logOptions.TicketNumberRequiered, false, message, ticketNumber);

            if (!comment.Canceled)
            {
                resultComment = new OpenSessionComment(comment.Message, comment.TicketNumber);
                return true;
            }

            resultComment = null;
            return false;
        }

        private static bool TryPromptEnumValue<T>(out T resultValue, string headerTitle, string labelText, T defaultValue, T[] excluded = null)
        {
            resultValue = default(T);
            return true;
        }

        /// <summary>
        /// An empty or null entry counts as cancelled and returns false, with the empty value still
        /// set in otp.
        /// </summary>
        private static bool TryPromptOTP(out string otp)
        {
            otp = UIService.ShowLoginPassword(Properties.UIResources.lblOneTimePassword, null, null, null, true);

            if (string.IsNullOrEmpty(otp))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The serial list is copied into an array for the selection view; an empty or null choice
        /// returns false.
        /// </summary>
        private static bool TryPromptSerial(out string result, string connectionName, IEnumerable<string> serials)
        {
            result = UIService.ShowSelectFromSerialList(serials.ToArray());

            if (string.IsNullOrEmpty(result))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The login view is prefilled with the entry's RDP user name and domain, and the password
        /// field starts empty. On cancel, all three outputs are null.
        /// </summary>
        private static bool TryPromptUserLogin(out string username, out string domain, out string password, Business.Connection connection)
        {
            IUserLoginResult userLogin = UIService.ShowUserLogin(connection.RDP.UserName, connection.RDP.Domain, string.Empty);

            if (userLogin.Cancel)
            {
                username = null;
                domain = null;
                password = null;
                return false;
            }

            username = userLogin.UserName;
            domain = userLogin.Domain;
            password = userLogin.Password;
            return true;
        }

        /// <summary>
        /// The alternate host list is shown, and typing a custom host is allowed only when the flag
        /// is set. An empty or null result returns false.
        /// </summary>
        private static bool TrySelectAlternateHost(out string host, List<string> list, bool alternateHostAllowCustomHost)
        {
            host = UIService.ShowSelectFromAlternateHostList(list.ToArray(), alternateHostAllowCustomHost);

            if (string.IsNullOrEmpty(host))
            {
                return false;
            }

            return true;
        }

        private static void RefreshDockingMessages()
        {
        }

        private static void UpdateAnalyzerReport()
        {
        }
    }
}
