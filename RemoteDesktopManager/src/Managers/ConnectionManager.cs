namespace Daldevel.RemoteDesktopManager.Managers;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Timers;
using Business;
using Business.DataSources;
using Business.Entities;
using Business.Importers;
using Core;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using static Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Properties;
using Security;
using Utils;

/// <summary>
/// Connection main functions.
/// </summary>
public static partial class ConnectionManager
{
    public static bool PrepareAzureBastionVPN(Business.Connection connection, Business.VPNConnection vpnConnection)
    {
        // With a dynamic port, Epic and RemoteDesktop are accepted; without one, only
        // RemoteDesktop.
        var isSupported = AzureManager.UseDynamicPort(connection, vpnConnection) ? new[] { ConnectionType.Epic, ConnectionType.RemoteDesktop }.Contains(connection.ConnectionType) : connection.ConnectionType == ConnectionType.RemoteDesktop;

        // The error is shown, but processing continues: the RDP server name below is still set,
        // and the caller receives false.
        if (!isSupported)
        {
            UIManager.ShowErrorMessage(string.Format(Properties.MsgResources.UnableToConnectWithAzureBastionX, Properties.MsgResources.ThisEntryTypeIsNotSupported));
        }

        // When the entry name serves as the Azure resource name, the entry's host becomes the RDP
        // user-specified server name.
        if (connection.ConnectionType == ConnectionType.RemoteDesktop && connection.AzureResourceInfo.UseEntryNameAsAzureResourceName)
        {
            connection.RDP.UserSpecifiedServerName = connection.Host;
        }
        
        return isSupported;
    }
    
    public static bool PrepareHostJump(OpenConnectionParameter parameter)
    {
        return false;
    }

    public static void WaitUntilRefreshComplete()
    {
    }

    /// <summary>
    /// Validates the minimal and maximal versions required by the data source.
    /// </summary>
    /// <param name="engine"></param>
    /// <param name="forceRefresh">Reload the data source settings before validating.</param>
    /// <returns></returns>
    internal static bool ValidateMinMaxVersions(ConnectionEngine engine, bool forceRefresh = false)
    {
        // A forced refresh reloads settings only when the data source is ready and online. A
        // failure is logged and ignored, so validation proceeds with the settings already loaded.
        if (forceRefresh)
        {
            try
            {
                var dataSource = engine.DataSource;
                if (dataSource.IsReady && !engine.IsOffline)
                {
                    dataSource.LoadDataSourceSettings();
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex, false, true);
            }
        }

        // The minimum is checked before the maximum, and the first failure decides the result.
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

    private static readonly System.Timers.Timer refreshTimer = new System.Timers.Timer();

    private static readonly string[] requiresGateway;

    /// <summary>
    /// The kinds PrepareDaldevelGatewayVPN routes through the gateway (it hands each its token).
    /// </summary>
    private static readonly ConnectionType[] supportedByGateway =
    [
        ConnectionType.RemoteDesktop, ConnectionType.RDPConfigured, ConnectionType.VNC, ConnectionType.VNCMACOS, ConnectionType.WebConnection,
        ConnectionType.PowerShell, ConnectionType.ExternalConnection, ConnectionType.GatewayTunnel, ConnectionType.TelnetConnection,
        ConnectionType.SSHShellConnection, ConnectionType.Serial, ConnectionType.VSphereShell, ConnectionType.MOSHShellConnection,
        ConnectionType.FTP, ConnectionType.SCP
    ];

    /// <summary>
    /// Occurs when the current connection has changed.
    /// </summary>
    public static event Action CurrentConnectionChanged;

    private static Business.DataSources.BaseConnectionDataSource currentDataSource;

    private static Guid currentDataSourceID;

    /// <summary>
    /// The data source whose entry overrides were loaded last; ResetCache gives it a fresh GUID, which
    /// matches no data source, so the next load reads them again.
    /// </summary>
    private static Guid LoadedDataSourceID;

    private static string currentVaultID;

    private static bool firstLoad;

    /// <summary>
    /// Return true when the Data Source supports the inner connection type.
    /// </summary>
    /// <param name="connection"></param>
    /// <param name="engine"></param>
    /// <returns></returns>
    public static bool IsTypeSupported(Business.Connection connection, ConnectionEngine engine = null)
    {
        // When the engine or its data source is null, the current data source decides.
        return (engine?.DataSource ?? DataSource).IsConnectionTypeSupported(connection);
    }

    /// <summary>
    /// Gets the connections.
    /// </summary>
    /// <value>
    /// The connections.
    /// </value>
    public static Business.Connection[] Connections
    {
        get
        {
            // The sort is skipped while the data source is in a batch. The result is a copy, so
            // callers can't modify the list.
            if (DataSource == null || !DataSource.IsInBatch)
            {
                var engine = EngineCurrencyManager.Engine(DataSource);
                if (engine == null) { return Array.Empty<Business.Connection>(); }

                engine.InternalConnectionList.Sort();
            }

            return EngineCurrencyManager.Engine(DataSource).InternalConnectionList.ToArray();
        }
    }

    /// <summary>
    /// Gets or sets the current datasource.
    /// </summary>
    /// <value>
    /// The current datasource.
    /// </value>
    public static Business.DataSources.BaseConnectionDataSource DataSource
    {
        get
        {
            if (!DataSourceManager.HasDataSources)
            {
                return null;
            }

            // When nothing has been selected, the first data source is used. When no data sources
            // exist, the result is null.
            return currentDataSource ?? DataSourceManager.FirstDataSource;
        }
        set
        {
            // A null value, or the instance already selected, returns before any event is raised.
            if (value == null || ReferenceEquals(value, currentDataSource))
            {
                return;
            }

            // The refresh timer is turned off for the switch and is not turned back on in this
            // setter.
            refreshTimer.Enabled = false;

            try
            {
                // A handler of DataSourceChanging can veto the switch. currentDataSource then
                // stays as it was, but the outer finally still raises DataSourceChanged.
                if (!DataSourceManager.InvokeDataSourceChanging(currentDataSource, value))
                {
                    return;
                }

                // Before the main form exists, only the reference and its prompt results are
                // updated. States are not saved, the old source is not unselected and no engine
                // data is loaded.
                if (UIManager.FrmMain == null)
                {
                    currentDataSource = value;
                    currentDataSource.ResetPromptResults();
                    return;
                }

                // States are saved while the outgoing source is still current, before
                // BeforeUnselect and the cache reset.
                SaveStates(false);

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

                OptionManager.OptionExtension.DisableSaveStates();
                try
                {
                    currentDataSource.UserCancelled = false;

                    currentDataSource.ResetUserCache();
                    RepositoryManager.ResetCache();
                    UIManager.FrmMain.RefreshSelectedDataSource();

                    var connectionMode = UIManager.ViewMode;

                    // Console view mode skips the connection refresh.
                    if (connectionMode != ViewMode.Console)
                    {
                        RefreshConnections();
                    }

                    RefreshDockingMessages();

                    UpdateAnalyzerReport();

                    // When the manager stays disconnected or change handling is disabled, the view
                    // refresh is skipped.
                    if (DataSourceManager.StayDisconnected || DataSourceManager.DisableDataSourceChanged)
                    {
                        return;
                    }

                    if (UIService.AllPhasesInitialized)
                    {
                        // ForceRefreshConnectionView is set only for the duration of this
                        // RefreshView call and is cleared even if it throws.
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
                // This finally always raises DataSourceChanged with whatever source is current at
                // that point. That includes a veto at the Changing step, where the old source is
                // still current, the early returns, and exceptions thrown by the refresh steps.
                DataSourceManager.InvokeDataSourceChanged(currentDataSource);
            }
        }
    }

    /// <summary>
    /// Gets the current datasource.
    /// </summary>
    /// <value>
    /// The current datasource.
    /// </value>
    public static string DataSourceID
    {
        get { return DataSource?.IDString; }
    }

    public static Guid? DataSourceIDGuid => DataSource?.ID;

    /// <summary>
    /// Gets the current datasource settings.
    /// </summary>
    /// <value>
    /// The current datasource settings.
    /// </value>
    public static DataSourceSettings DataSourceSettings
    {
        get
        {
            // In design mode, empty settings are returned, and no engine is consulted.
            if (ApplicationManager.DesignMode) { return DataSourceSettings.EmptyDataSourceSettings; }

            return EngineCurrencyManager.DataSourceEngine?.DataSourceSettings ?? DataSourceSettings.EmptyDataSourceSettings;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether set if the refresh timer is enable.
    /// </summary>
    /// <value>
    ///   <c>true</c> if [refresh timer enable]; otherwise, <c>false</c>.
    /// </value>
    public static bool DisableRefreshTimer { get; set; }

    /// <summary>
    /// Gets a value indicating whether datasource is in log off state.
    /// </summary>
    /// <value>
    /// <c>true</c> if datasource in log off state; otherwise, <c>false</c>.
    /// </value>
    public static bool IsInLogOffState { get; private set; }

    /// <summary>
    /// Gets or sets a value indicating whether datasource is ready.
    /// </summary>
    /// <value>
    ///   <c>true</c> if datasource is ready; otherwise, <c>false</c>.
    /// </value>
    public static bool IsReady { get; set; }

    public static bool IsReadyOrOffline(ConnectionEngine engine = null)
    {
        if (engine == null)
        {
            engine = EngineCurrencyManager.DataSourceEngine;
        }

        // Registration must be ready first. After that, either the global ready flag or an offline
        // engine is enough.
        if (!RegistrationManager.IsReady(engine))
        {
            return false;
        }

        return IsReady || engine.IsOffline;
    }

    /// <summary>
    /// Gets a value indicating whether refresh timer is running.
    /// </summary>
    /// <value>
    ///   <c>true</c> if [refresh timer running]; otherwise, <c>false</c>.
    /// </value>
    public static bool RefreshTimerRunning { get; private set; }

    public static void AddConnection(Business.DataSources.BaseConnectionDataSource dataSource, Business.Connection connection, ConnectionEngine engine = null)
    {
        // An explicit engine takes precedence over the data source's own engine.
        AddConnection(engine ?? dataSource.Engine, connection);
    }

    /// <summary>
    /// Adds a connection to a datasource.
    /// </summary>
    /// <param name="connection">The connection.</param>
    public static void AddConnection(ConnectionEngine engine, Business.Connection connection)
    {
        var dataSource = engine.DataSource;
        // On development computers with repository support, an entry whose repository ID or
        // private flag differs from the engine's, or whose repository ID is unset, throws before
        // any change is made.
        if (SystemManager.IsDevelopmentComputer && dataSource.Security.IsRepositorySupported)
        {
            if (connection.RepositoryID != engine.RepositoryID || connection.IsPrivate != engine.IsPrivate || !connection.IsRepositoryIDSet)
            {
                throw new ArgumentException("[RDMW-12542] - Repositry mismatch - Contact jdoe or asmith");
            }
        }

        // When offline, the entry is added only if offline editing is allowed. Otherwise it is
        // dropped without notice. Either way the method returns here.
        if (engine.IsOffline)
        {
            // ReSharper disable once PossibleInvalidOperationException
            if (engine.AllowOfflineEdit)
            {
                // The creator and a UTC timestamp are stamped, and the entry is marked as an
                // offline add.
                connection.CreatedBy = engine.Context.User.FormatConnectionLogUser(engine.Context.DataSourceSettings.ConnectionLogUserType);
                connection.CreationDateTime = DateTime.UtcNow;
                connection.OfflineAction = OfflineAction.Add;

                // A private engine whose vault is not single-connection saves non-template entries
                // through DoSaveConnection. Everything else is synchronized offline and added to
                // the list directly.
                if (engine.IsPrivate && !connection.IsTemplate && engine.DataSource.PrivateVaultConnectionTypeResolved != PrivateVaultConnectionType.SingleConnection)
                {
                    DoSaveConnection(engine, connection);
                }
                else
                {
                    PrepareConnectionPrivateAttachment(connection);
                    OfflineManager.SynchronizeToOffline(engine, connection);
                    engine.InternalConnectionList.Add(connection);
                }

                // Refresh of the view must be done after the add connection.
                UIManager.FrmMain.RefreshView(false);
            }

            return;
        }

        // When the data source is not ready, the add is ignored without notice.
        if (!IsReady)
        {
            return;
        }

        if (engine.IsOffline)
        {
            return;
        }

        // An expired subscription shows a message, and the entry is not added.
        if (dataSource.IsExpired)
        {
            UIManager.ShowExpiredSubscriptionMessage();
            return;
        }

        var foundConnection = engine.FindConnection(connection.ID);
        if (foundConnection != null)
        {
            engine.InternalConnectionList.RemoveByReference(foundConnection);
        }

        connection.CreatedBy = dataSource.Context.User.FormatConnectionLogUser(engine.Context.DataSourceSettings.ConnectionLogUserType);
        connection.CreationDateTime = DateTime.UtcNow;

        // The entry is saved first, then its attachment if the type supports one, and only then
        // added to the in-memory list and synchronized offline. If the save throws, the list is
        // left untouched.
        DoSaveConnection(engine, connection);
        if (ConnectionTypeManager.SupportAttachedDocument(connection))
        {
            DoSaveConnectionPrivateAttachment(engine, connection, connection.EmbeddedDataInfo, true);
        }

        engine.InternalConnectionList.Add(connection);

        OfflineManager.SynchronizeToOffline(engine, connection);
    }

    /// <summary>
    /// Adds a list of connections to a datasource.
    /// </summary>
    /// <param name="dataSource">Datasource the connections are added to.</param>
    /// <param name="connections">The list of connection to add.</param>
    public static void AddConnections(Business.DataSources.BaseConnectionDataSource dataSource, List<Business.Connection> connections)
    {
        var transferedToPrivateConnections = new List<Business.Connection>();
        var connectionsToSave = new List<Business.Connection>();

        var engine = dataSource.Engine;

        foreach (var connection in connections)
        {
            // This uses the global offline state rather than engine.IsOffline.
            if (OfflineManager.IsOffline)
            {
                // ReSharper disable once PossibleInvalidOperationException
                if (engine.AllowOfflineEdit)
                {
                    connection.CreatedBy = dataSource.Context.User.FormatConnectionLogUser(engine.Context.DataSourceSettings.ConnectionLogUserType);
                    connection.CreationDateTime = DateTime.UtcNow;
                    connection.OfflineAction = OfflineAction.Add;

                    if (PrivateConnectionManager.IsCurrent && !connection.SharedTemplate)
                    {
                        transferedToPrivateConnections.Add(connection);
                    }
                    else
                    {
                        connectionsToSave.Add(connection);
                        OfflineManager.SynchronizeToOffline(dataSource, connection);
                        engine.InternalConnectionList.Add(connection);
                        // Refresh of the view must be done after the add connection.
                        UIManager.FrmMain.RefreshView(false);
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

            var foundConnection = engine.FindConnection(connection.ID);
            if (foundConnection != null)
            {
                engine.InternalConnectionList.RemoveByReference(foundConnection);
            }

            connection.CreatedBy = dataSource.Context.User.FormatConnectionLogUser(engine.Context.DataSourceSettings.ConnectionLogUserType);
            connection.CreationDateTime = DateTime.UtcNow;

            connectionsToSave.Add(connection);

            if (!PrivateConnectionManager.IsCurrent)
            {
                if (!connection.SharedTemplate)
                {
                    engine.InternalConnectionList.Add(connection);
                }

                OfflineManager.SynchronizeToOffline(engine, connection);
            }
        }

        // Entries transferred to the private vault are saved after the others.
        connectionsToSave.AddRange(transferedToPrivateConnections);
        // Only entries that were not skipped in the loop are passed here.
        DoSaveConnections(engine, connectionsToSave);

        // A single view refresh covers the whole batch.
        UIManager.FrmMain.RefreshView(false);
    }

    /// <summary>
    /// Check if two connections are the same objects.
    /// This function must be used to compared connection instead of comparing two connections with the comparator '=='.
    /// </summary>
    /// <param name="c1">Connection</param>
    /// <param name="c2">Connection</param>
    /// <returns>True if the connections are the same</returns>
    public static bool AreEquals(Business.Connection c1, Business.Connection c2)
    {
        // A null on either side yields false, even when both are null.
        if (c1 is null || c2 is null)
        {
            return false;
        }

        if (ReferenceEquals(c1, c2))
        {
            return true;
        }

        if (c1.DataSourceID != c2.DataSourceID || !c1.ID.Equals(c2.ID))
        {
            return false;
        }

        // Same data source and same ID are required. Entries in exactly one group each are then
        // equal. Otherwise the main group must also match, so the same entry shown under different
        // main groups counts as distinct.
        if (c1.Groups.Length == 1 && c2.Groups.Length == 1)
        {
            return true;
        }

        return c1.GroupMain == c2.GroupMain;
    }

    /// <summary>
    /// Return True if at less one of the connections supports the close action.
    /// </summary>
    /// <param name="connection"></param>
    /// <returns></returns>
    public static bool CanCloseConnection(Business.Connection connection)
    {
        return CanCloseConnection(new[] { connection });
    }

    /// <summary>
    /// Return True if at less one of the connections supports the close action.
    /// </summary>
    /// <param name="currentConnections"></param>
    /// <returns></returns>
    public static bool CanCloseConnection(Business.Connection[] currentConnections)
    {
        if (currentConnections == null ||
            currentConnections.Length < 1)
        {
            return false;
        }

        // Only the first element is examined; any others in the array do not affect the result.
        var connection = currentConnections[0];

        var returnValue = OpenedConnectionManager.IsOpened(connection);

        if (connection.ConnectionType == ConnectionType.VPN)
        {
            var vpnApplication = VPNManager.Find(connection.VPN.Application, connection.VPN.ApplicationSubType);
            // For a VPN entry whose application is found, SupportVPNOpen replaces the opened
            // state. When the application is not found, the opened state is kept.
            returnValue = vpnApplication?.SupportVPNOpen ?? returnValue;
        }

        return returnValue;
    }

    /// <summary>
    /// Return True if at less one of the connections supports the close action.
    /// </summary>
    /// <param name="currentConnections"></param>
    /// <returns></returns>
    public static bool CanCloseConnections(Business.Connection[] currentConnections)
    {
        if (currentConnections == null ||
            currentConnections.Length < 1)
        {
            return false;
        }

        foreach (var connection in currentConnections)
        {
            if (OpenedConnectionManager.IsOpened(connection))
            {
                return true;
            }
        }

        return false;
    }

    public static QuickScriptActionState CanExecuteQuickScript(Business.Connection[] currentConnections)
    {
        if (currentConnections.IsNullOrEmpty())
            return QuickScriptActionState.Hidden;

        // Any RemoteDesktop entry makes the quick script available, whether or not it is opened.
        if (currentConnections.Any(c => c.ConnectionType == ConnectionType.RemoteDesktop))
            return QuickScriptActionState.Available;

        return QuickScriptActionState.Hidden;
    }

    /// <summary>
    /// Return True if at less one of the connections supports the execute script action.
    /// </summary>
    /// <param name="currentConnections"></param>
    /// <returns></returns>
    public static bool CanExecuteScript(Business.Connection[] currentConnections)
    {
        if (currentConnections == null ||
            currentConnections.Length < 1)
        {
            return false;
        }

        // Unlike quick scripts, this requires an opened RemoteDesktop entry.
        return currentConnections.Any(c => c.ConnectionType == ConnectionType.RemoteDesktop && OpenedConnectionManager.IsOpened(c));
    }

    public static bool CanExecuteTerminalScript(Business.Connection[] currentConnections)
    {
        if (currentConnections == null ||
            currentConnections.Length < 1)
        {
            return false;
        }

        // The policy check sits outside Any, so the policy turns the action off for every
        // selection. Terminal entries qualify only with SubMode 1 or 2; Epic and VNC always
        // qualify.
        return currentConnections.Any(c => (c.ConnectionType == ConnectionType.Terminal && (c.SubMode == 1 || c.SubMode == 2)) || c.ConnectionType == ConnectionType.Epic || c.ConnectionType == ConnectionType.VNC) && !PolicyManager.Policy.DisableExecuteScriptsViaTerminal;
    }

    /// <summary>
    /// Return True if the connection can be focused.
    /// </summary>
    /// <param name="currentConnection"></param>
    /// <returns></returns>
    public static bool CanFocusConnection(Business.Connection currentConnection)
    {
        if (currentConnection == null)
        {
            return false;
        }

        return CanFocusConnection(new[] { currentConnection });
    }
    
    /// <summary>
    /// Returns True if the website cache can be cleared.
    /// </summary>
    /// <param name="currentConnections"></param>
    /// <returns></returns>
    public static bool CanClearOpenWebsiteCache(Business.Connection[] currentConnections)
    {
        var webBrowserApplication = WebBrowserManager.GetDefaultWebBrowserApplication();
        // The default browser is looked up even when the selection is null. Exactly one opened
        // OpenWebSite entry is required, and it must not use an external browser, either directly
        // or through a Default that resolves to External.
        return currentConnections != null &&
               currentConnections.Length == 1 &&
               OpenedConnectionManager.IsOpened(currentConnections[0]) &&
               currentConnections[0].ConnectionType == ConnectionType.OpenWebSite &&
               currentConnections[0].WebBrowserApplication != WebBrowserApplication.External &&
               !(currentConnections[0].WebBrowserApplication == WebBrowserApplication.Default && webBrowserApplication == WebBrowserApplication.External);
    }

    /// <summary>
    /// Return True if the connections can be focused.
    /// </summary>
    /// <param name="currentConnections"></param>
    /// <returns></returns>
    public static bool CanFocusConnection(Business.Connection[] currentConnections, bool checkForConnectionType = false)
    {
        // Focus applies only when exactly one entry is selected and it is opened.
        return currentConnections != null &&
               currentConnections.Length == 1 &&
               OpenedConnectionManager.IsOpened(currentConnections[0], checkForConnectionType);
    }

    /// <summary>
    /// Returns True if the connections has at least a connection which support the Log Off action.
    /// </summary>
    /// <param name="currentConnections"></param>
    /// <returns></returns>
    public static bool CanLogOffConnections(Business.Connection[] currentConnections)
    {
        if (currentConnections.IsNullOrEmpty()) { return false; }

        // The connection type must support log off, and the entry itself must allow it.
        return currentConnections.Any(connection => ConnectionTypeManager.SupportLogOff(connection.ConnectionType, connection.ConnectionSubType) && ConnectionTypeManager.CanLogOff(connection));
    }

    /// <summary>
    /// Returns true if at least one of the currently selected connections is hidden and can be unhidden
    /// </summary>
    /// <param name="currentConnections">list of currently selected connections</param>
    /// <returns></returns>
    public static bool CanUnhideConnection(Business.Connection[] currentConnections)
    {
        // A null selection yields false, and so does an empty one after the loop.
        if (currentConnections == null) { return false; }

        foreach (var connection in currentConnections)
        {
            if (CanUnhideConnection(connection)) { return true; }
        }

        return false;
    }

    /// <summary>
    /// Returns an array of connections with new ids, while preserving the parent-child relationships
    /// </summary>
    /// <param name="connections">list of connections to change IDs</param>
    /// <param name="rdmImport">item handbook pages bindings must be changed to reflect new ids</param>
    /// <returns></returns>
    /// <remarks>No specific reason for this to use serialization. We could do it simply by creating a handmade copy of each data types.</remarks>
    public static Business.Connection[] ChangeConnectionsIDs(Business.Connection[] connections, RDMImport rdmImport = null)
    {
        return ChangeConnectionsIDs(connections, out _, rdmImport);
    }

    /// <summary>
    /// Returns an array of connections with new ids, while preserving the parent-child relationships
    /// </summary>
    /// <param name="connections">list of connections to change IDs</param>
    /// <param name="idMapping">mapping old id to new id</param>
    /// <param name="rdmImport">item handbook pages bindings must be changed to reflect new ids</param>
    /// <returns></returns>
    /// <remarks>No specific reason for this to use serialization. We could do it simply by creating a handmade copy of each data types.</remarks>
    public static Business.Connection[] ChangeConnectionsIDs(Business.Connection[] connections, out Dictionary<string, string> idMapping, RDMImport rdmImport = null)
    {
        // idMapping maps old ID strings to new GUID strings. All mappings must exist before any
        // text is rewritten, so IDs referenced across entries, children, attachments and handbook
        // pages all get the same replacement.
        idMapping = new Dictionary<string, string>();
        var clones = new List<Business.Connection>();
        foreach (var connection in connections)
        {
            string newId;
            // Entries that repeat the same ID share one new ID instead of getting a fresh one
            // each.
            if (!idMapping.TryGetValue(connection.IDString, out newId))
            {
                newId = Guid.NewGuid().ToString();
                idMapping.Add(connection.IDString, newId);
            }

            var clone = connection.Clone(true,true); // we have to clone else we're modifying the original item
            clones.Add(clone);
            clone.ID = newId.ToGuid();

            if (!clone.IsChildLegacy && clone.HasChildrenLegacy)
            {
                // Children of a legacy parent get mappings here so that their IDs, as they appear
                // in the parent's serialized text, are rewritten too.
                foreach (var child in clone.Children)
                {
                    if (!idMapping.TryGetValue(child.IDString, out var newChildId))
                    {
                        newChildId = Guid.NewGuid().ToString();
                        idMapping.Add(child.IDString, newChildId);
                    }
                }
            }
        }

        if (rdmImport?.AttachmentItems is { Length: > 0 })
        {
            foreach (var item in rdmImport.AttachmentItems)
            {
                if (!idMapping.TryGetValue(item.ID.ToString(), out var newId))
                {
                    idMapping.Add(item.ID.ToString(), Guid.NewGuid().ToString());
                }

                // HistoryID is mapped alongside the item ID, so both kinds of reference are
                // renewed.
                if (!idMapping.TryGetValue(item.HistoryID, out newId))
                {
                    idMapping.Add(item.HistoryID, Guid.NewGuid().ToString());
                }
            }
        }
        
        if (rdmImport?.ConnectionHandbookPages is { Length: > 0 })
        {
            foreach (var item in rdmImport.ConnectionHandbookPages)
            {
                if (!idMapping.TryGetValue(item.ID, out var newId))
                {
                    idMapping.Add(item.ID, Guid.NewGuid().ToString());
                }
            }
        }

        var r = ChangeIDRegex();

        // The connection subdata will not be serialized so keep it in memory.
        var subdataMapping = idMapping;
        var subdata = new Dictionary<string, ConnectionSubData>();
        foreach (var t in clones)
        {
            string s;
            var tkey = subdataMapping.TryGetValue(t.IDString, out s) ? s : t.IDString;
            if (!subdata.ContainsKey(tkey))
            {
                subdata.Add(tkey, new ConnectionSubData(t));
            }
        }

        var connectionsString = SerializationManager.SaveObjectToString(clones.ToArray());

        // The whole serialized text is rewritten, not only ID fields. Every distinct regex match
        // that is an old ID in the mapping is replaced everywhere it occurs. For example, if
        // entries X and Y are copied and some field of Y holds X's ID text, both get new GUIDs and
        // that field now holds X's new GUID. Matches that are not in the mapping are left
        // unchanged.
        foreach (var value in r.Matches(connectionsString).OfType<Match>().Select(m => m.Groups[0].Value).Distinct().ToArray())
        {
            string newId;
            if (idMapping.TryGetValue(value, out newId))
            {
                connectionsString = connectionsString.Replace(value, newId);
            }
        }

        if (rdmImport?.AttachmentItems is { Length: > 0 })
        {
            var attachmentItemsString = SerializationManager.SaveObjectToString(rdmImport.AttachmentItems.ToArray());

            foreach (var value in r.Matches(attachmentItemsString).OfType<Match>().Select(m => m.Groups[0].Value).Distinct().ToArray())
            {
                string newId;
                if (idMapping.TryGetValue(value, out newId))
                {
                    attachmentItemsString = attachmentItemsString.Replace(value, newId);
                }
            }

            // The rewritten arrays replace the ones on the passed rdmImport, so the caller sees
            // the new IDs in place.
            rdmImport.AttachmentItems = SerializationManager.LoadObjectFromString(attachmentItemsString, typeof(AttachmentItem[])) as AttachmentItem[];
        }
        
        if (rdmImport?.ConnectionHandbookPages is { Length: > 0 })
        {
            var connectionHandbookPageString = SerializationManager.SaveObjectToString(rdmImport.ConnectionHandbookPages.ToArray());

            foreach (var value in r.Matches(connectionHandbookPageString).OfType<Match>().Select(m => m.Groups[0].Value).Distinct().ToArray())
            {
                string newId;
                if (idMapping.TryGetValue(value, out newId))
                {
                    connectionHandbookPageString = connectionHandbookPageString.Replace(value, newId);
                }
            }

            rdmImport.ConnectionHandbookPages = SerializationManager.LoadObjectFromString(connectionHandbookPageString, typeof(ConnectionHandbookPage[])) as ConnectionHandbookPage[];
        }

        // Deserializing creates new instances, separate from both the originals and the clones.
        var connectionTemp = SerializationManager.LoadObjectFromString(connectionsString, typeof(Business.Connection[])) as Business.Connection[];
        // Restore the subdata objects.
        connectionTemp.ForEach(t =>
        {
            subdata[t.IDString]?.Restore(t);
        });

        return connectionTemp;
    }

    #region Private functions

    private static bool CanUnhideConnection(Business.Connection connection)
    {
        return EmbeddedViewService.CanUnhideConnection(connection);
    }

    private static void CheckRegistration()
    {
        UIService.CheckRegistration();
    }

    private static void FocusApplication(Business.Connection connection, OpenConnectionParameter parameter, Business.Connectors.Results.ConnectionResult connectionResult)
    {
    }

    /// <summary>
    /// Asks the user to confirm opening a connection that is already opened.
    /// </summary>
    /// <param name="connection"></param>
    /// <returns></returns>
    private static bool ShowConnectionAlreadyOpenedConfirmation(Business.Connection connection, string userName, string databaseUsername, string connectionUser, string computerName, string openedSince, string comment, string session, ConnectionEngine connectionEngine)
    {
        return UIService.ShowConnectionAlreadyOpenedConfirmation(connection, userName, databaseUsername, connectionUser, computerName, openedSince, comment, session, connectionEngine);
    }

    /// <summary>
    /// This function prompts for an connection log open comment if needed.
    /// </summary>
    /// <param name="resultComment"></param>
    /// <param name="logOptions"></param>
    /// <param name="connectionName"></param>
    /// <param name="message"></param>
    /// <returns></returns>
    private static bool TryPromptConnectionLogOpenConnectionComment(
        out OpenSessionComment resultComment,
        ConnectionLogOptions logOptions,
        string connectionName,
        string message = null,
        string ticketNumber = null,
        bool isCredentialsViewerPrompt = false)
    {
        // Whether a comment and a ticket number are required comes from the log options. On
        // cancel, the out comment is null.
        var frmOpenConnection = UIService.ShowConnectionLogOpenConnectionCommentView(connectionName, logOptions.CommentRequired, logOptions.TicketNumberRequiered, false, message, ticketNumber);

        if (!frmOpenConnection.Canceled)
        {
            resultComment = new OpenSessionComment(frmOpenConnection.Message, frmOpenConnection.TicketNumber);

            return true;
        }

        resultComment = null;

        return false;
    }

    private static bool TryPromptEnumValue<T>(out T resultValue, string headerTitle, string labelText, T defaultValue, params T[] excluded)
    {
        resultValue = default;
        return true;
    }

    private static bool TryPromptOTP(out string otp)
    {
        otp = UIService.ShowLoginPassword(UIResources.lblOneTimePassword, null, null, null, true);
        // A null or empty password is treated as a cancel.
        if (string.IsNullOrEmpty(otp))
        {
            return false;
        }

        return true;
    }


    /// <summary>
    /// Prompt the User for a serial
    /// </summary>
    /// <param name="connectionName"></param>
    /// <returns>
    /// False if the dialog was canceled.
    /// </returns>
    private static bool TryPromptSerial(out string result, string connectionName, IEnumerable<string> serials)
    {
        // The serials are enumerated once. An empty or null selection counts as a cancel.
        result = UIService.ShowSelectFromSerialList(serials.ToArray());

        if (string.IsNullOrEmpty(result))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Prompt the user for credential.
    /// </summary>
    /// <param name="username"></param>
    /// <param name="domain"></param>
    /// <param name="password"></param>
    /// <param name="connection"></param>
    /// <returns></returns>
    private static bool TryPromptUserLogin(out string username, out string domain, out string password, Business.Connection connection)
    {
        // The dialog is prefilled with the entry's RDP user name and domain and an empty password.
        // On cancel, all outputs are null.
        var loginInfo = UIService.ShowUserLogin(connection.RDP.UserName, connection.RDP.Domain, string.Empty);
        if (loginInfo.Cancel)
        {
            username = null;
            domain = null;
            password = null;
            return false;
        }

        username = loginInfo.UserName;
        domain = loginInfo.Domain;
        password = loginInfo.Password;

        return true;
    }

    /// <summary>
    /// Prompt the user for alternate host selection.
    /// </summary>
    /// <param name="host"></param>
    /// <param name="list"></param>
    /// <param name="alternateHostAllowCustomHost"></param>
    /// <returns></returns>
    private static bool TrySelectAlternateHost(out string host, List<string> list, bool alternateHostAllowCustomHost)
    {
        host = UIService.ShowSelectFromAlternateHostList(list.ToArray(), alternateHostAllowCustomHost);

        // A null or empty host means the selection was cancelled.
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

    /// <summary>
    /// The oldest application version the data source accepts (its Linux setting): an older one is shown
    /// the data source's message and refused.
    /// </summary>
    private static bool ValidateMinimalVersion(ConnectionEngine engine)
    {
        var settings = engine.DataSourceSettings;
        if (settings?.CheckMinimalVersionLinux != true || !Version.TryParse(settings.RDMMinimalVersionLinux, out var minimal)
            || !Version.TryParse(SystemManager.AssemblyVersion, out var current) || current >= minimal)
        {
            return true;
        }

        UIManager.ShowErrorMessage(string.IsNullOrEmpty(settings.MinimalVersionMessage) ? MsgResources.AccessToTheDataSourceRefusedPleaseContactYourAdministrator : settings.MinimalVersionMessage);
        return false;
    }

    /// <summary>
    /// The newest application version the data source accepts (its Linux setting): a newer one is shown
    /// the data source's message and refused.
    /// </summary>
    private static bool ValidateMaximalVersion(ConnectionEngine engine)
    {
        var settings = engine.DataSourceSettings;
        if (settings?.CheckMaximalVersionLinux != true || !Version.TryParse(settings.RDMMaximalVersionLinux, out var maximal)
            || !Version.TryParse(SystemManager.AssemblyVersion, out var current) || current <= maximal)
        {
            return true;
        }

        UIManager.ShowErrorMessage(string.IsNullOrEmpty(settings.MaximalVersionMessage) ? MsgResources.AccessToTheDataSourceRefusedPleaseContactYourAdministrator : settings.MaximalVersionMessage);
        return false;
    }

    /// <summary>
    /// Keeps the embedded document of an entry added offline with the entry, as its offline data, so the
    /// offline copy carries the document until the entry reaches the data source.
    /// </summary>
    private static void PrepareConnectionPrivateAttachment(Business.Connection connection)
    {
        var data = connection.EmbeddedDataInfo;
        if (data == null || !ConnectionTypeManager.SupportAttachedDocument(connection))
        {
            return;
        }

        connection.OfflineEmbeddedDataInfo ??= new OfflineEmbeddedDataInfo();
        connection.OfflineEmbeddedDataInfo.Data = data.Data;
        connection.OfflineEmbeddedDataInfo.Path = data.Path;
        connection.OfflineEmbeddedDataInfo.SubType = data.SubType;
        connection.OfflineEmbeddedDataInfo.IsEmptyBytes = data.Data is { Length: 0 };
    }

    /// <summary>
    /// Stores the entry's embedded document as its private attachment, from the bytes of data or else from
    /// the file at its path (the counterpart of AttachmentManager.ExportEmbeddedAttachment). An entry that
    /// already has one (not isNew) gets it updated. False when there is nothing to store or the data source
    /// keeps no private attachments.
    /// </summary>
    private static bool DoSaveConnectionPrivateAttachment(ConnectionEngine engine, Business.Connection connection, global::RemoteDesktopManager.AddOn.EmbeddedDataInfo data, bool isNew = false)
    {
        var attachments = engine.DataSource.Attachment;
        if (data == null || !attachments.IsPrivateAttachmentSupported || (data.Data == null && string.IsNullOrEmpty(data.Path)))
        {
            return false;
        }

        var existing = isNew ? null : AttachmentManager.GetEmbeddedAttachment(engine, connection.IDString, data.SubType);
        if (existing != null)
        {
            attachments.UpdateAttachment(existing, FileManager.ReduceFileNameToSizeX(data.Path ?? existing.Filename), data.Data, data.Data == null ? data.Path : null);
            return true;
        }

        var item = new AttachmentItem
        {
            ID = Guid.NewGuid(),
            ConnectionID = connection.ID,
            IsPrivate = true,
            PrivateSubType = data.SubType,
            Title = connection.Name,
            CreatedBy = engine.Context.User.FormatConnectionLogUser(engine.Context.DataSourceSettings.ConnectionLogUserType),
            CreationDateTime = DateTime.UtcNow
        };

        if (data.Data != null)
        {
            item.Filename = FileManager.ReduceFileNameToSizeX(data.Path ?? connection.Name);
            item.Size = data.Data.Length;
            attachments.SaveAttachment(item, data.Data);
        }
        else
        {
            attachments.SaveAttachment(item, data.Path, out var size);
            item.Size = (int)size;
        }

        return true;
    }

    /// <summary>
    /// Writes one entry to the engine's data source. The caller keeps the engine's list and the offline
    /// copy in step; a data source that cannot save throws, so the caller's list stays as it was.
    /// originalConnection, the entry as it was loaded, is part of the callers' form; the data source
    /// saves the entry whole.
    /// </summary>
    private static void DoSaveConnection(ConnectionEngine engine, Business.Connection connection, Business.Connection originalConnection = null)
    {
        BeforeSaveConnection(engine.DataSource, connection);
        engine.DataSource.SaveConnection(connection, engine);
    }

    /// <summary>
    /// Writes entries to the engine's data source in one call; an empty list writes nothing.
    /// </summary>
    private static void DoSaveConnections(ConnectionEngine engine, List<Business.Connection> connections)
    {
        if (connections.Count > 0)
        {
            engine.DataSource.SaveConnections(connections.ToArray());
        }
    }

    /// <summary>
    /// A GUID as the serialized entries write it, to find the IDs a copy must renew.
    /// </summary>
    private static Regex ChangeIDRegex() => changeIDRegex;

    private static readonly Regex changeIDRegex = new Regex("[0-9A-Fa-f]{8}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{12}", RegexOptions.Compiled);

    /// <summary>
    /// The open modes that ask the user for the credentials, so the override credentials are not applied.
    /// </summary>
    private static bool IsPromptMode(OpenConnectionMode mode)
    {
        return mode is OpenConnectionMode.PromptCredentialLogon or OpenConnectionMode.ConsolePromptCredentialLogon
            or OpenConnectionMode.NoConsolePromptCredentialLogon or OpenConnectionMode.NoThumbnailClearUserNameAndPasswordThenPromptCredential;
    }

    /// <summary>
    /// Saves the expanded and selected states of the main window's entry tree.
    /// </summary>
    private static void SaveStates(bool force)
    {
        UIManager.FrmMain?.CurrentAllConnectionViewFrame?.SaveStates(force);
    }
    #endregion  Private functions
}
