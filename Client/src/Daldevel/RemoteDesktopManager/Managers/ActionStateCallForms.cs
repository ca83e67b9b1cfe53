using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The call forms the action states write (the engine first), handing on to the members this
    /// build holds, with the engine where the member takes one. Static extensions, so that the
    /// calls that bind now keep their overload.
    /// </summary>
    internal static partial class ActionStateCallForms
    {
        extension(ActionManager)
        {
            public static void ExecuteTypingMacro(ConnectionEngine engine, Connection connection, ExecuteMacroScriptMode mode) => ActionManager.ExecuteTypingMacro(connection, mode, engine);

            public static void ExecuteMacroScriptTool(ConnectionEngine engine, Connection currentConnection, Connection sessionTool, ExecuteMacroScriptMode mode, bool waitForExit = false, bool disableAutomaticallyOpenTargetConnection = false)
                => ActionManager.ExecuteMacroScriptTool(currentConnection, sessionTool, mode, waitForExit, disableAutomaticallyOpenTargetConnection);

            public static void CopyUserName(ConnectionEngine engine, Connection connection) => ActionManager.CopyUserName(connection);

            public static void AddEntry(ConnectionEngine engine, IConnectionSource source, AddConnectionType addType) => ActionManager.AddEntry(source, addType);

            public static void CopyPassword(ConnectionEngine engine, Connection connection) => ActionManager.CopyPassword(connection);

            public static void CopyUrl(ConnectionEngine engine, Connection connection) => ActionManager.CopyUrl(connection);

            public static bool CanCopyUrl(ConnectionEngine engine, Connection connection) => ActionManager.CanCopyUrl(connection);

            public static void CopySerial(ConnectionEngine engine, Connection connection) => ActionManager.CopySerial(connection);

            public static void Reconnect(ConnectionEngine engine, Connection connection) => ActionManager.Reconnect(connection);

            public static void SendViaMessage(ConnectionEngine engine, Connection[] connections) => ActionManager.SendViaMessage(connections);

            public static void SwitchToConnectionRepository(ConnectionEngine engine, Connection connection, bool changeViewMode) => ActionManager.SwitchToConnectionRepository(connection, changeViewMode);

            public static void CheckIn(ConnectionEngine engine, IConnectionSource source) => ActionManager.CheckIn(source);

            public static void EditConnectionOverride(ConnectionEngine engine, IConnectionSource source, OverrideMode overrideMode) => ActionManager.EditConnectionOverride(source, overrideMode);

            public static void ExportCurrentConnections(ConnectionEngine engine, IConnectionSource source, SerializationFormat serializationFormat) => ActionManager.ExportCurrentConnections(source, serializationFormat);

            public static void ExportAllConnections(ConnectionEngine engine, SerializationFormat serializationFormat) => ActionManager.ExportAllConnections(serializationFormat);

            public static void RemoveFromLocalFavorite(ConnectionEngine engine, IConnectionSource source) => ActionManager.RemoveFromLocalFavorite(source);

            public static void TransferToRepository(ConnectionEngine engine, IConnectionSource source) => ActionManager.TransferToRepository(source);

            public static void EditRootSettings(ConnectionEngine engine) => ActionManager.EditRootSettings();

            public static void ShowAdvancedSearch(ConnectionEngine engine) => ActionManager.ShowAdvancedSearch();

            public static void OpenDocumentation(ConnectionEngine engine, Connection connection) => ActionManager.OpenDocumentation(connection);

            public static void ViewPamConnectionPendingCheckouts(ConnectionEngine engine, Connection connection) => ActionManager.ViewPamConnectionPendingCheckouts(connection);

            public static void RevokeTemporaryAccess(ConnectionEngine engine, IConnectionSource source) => ActionManager.RevokeTemporaryAccess(source);

            public static void ExecuteBackupAsync(ConnectionEngine engine) => ActionManager.ExecuteBackupAsync(engine?.DataSource ?? ConnectionManager.DataSource);

            public static void ManageLicenses(ConnectionEngine engine) => ActionManager.ManageLicenses();

            public static void ShowBackupRestoreWizard(ConnectionEngine engine) => ActionManager.ShowBackupRestoreWizard();

            public static void ChangeMasterKey(ConnectionEngine engine) => ActionManager.ChangeMasterKey();
        }

        extension(OfflineManager)
        {
            public static bool CanOpenDocumentInOfflineMode(ConnectionEngine engine, Connection connection) => OfflineManager.CanOpenDocumentInOfflineMode(connection, engine);

            public static bool CanSynchronizeInOfflineMode(ConnectionEngine engine, Connection connection) => OfflineManager.CanSynchronizeInOfflineMode(connection, engine);

            public static void GoOnline(ConnectionEngine engine) => OfflineManager.GoOnline(engine?.DataSource);
        }

        extension(ConnectionStatusUIManager)
        {
            public static void StatusClick(ConnectionEngine engine, ConnectionStatusDescriptor connectionStatusDescriptor, Connection[] connections) => ConnectionStatusUIManager.StatusClick(connectionStatusDescriptor, connections);

            public static void StatusEdit(ConnectionEngine engine, Connection[] connections, bool isGroupSelected) => ConnectionStatusUIManager.StatusEdit(connections, isGroupSelected);

            public static bool ProcessStatus(ConnectionEngine engine, Connection connection) => ConnectionStatusUIManager.ProcessStatus(connection, engine: engine);
        }

        extension(ConnectionTypeManager)
        {
            public static ConnectionTypeDescriptor Find(ConnectionEngine engine, Connection connection) => ConnectionTypeManager.Find(connection);
        }

        extension(SessionToolManager)
        {
            public static bool IsNativeSessionToolVisible(ConnectionEngine engine, Connection connection, string id) => SessionToolManager.IsNativeSessionToolVisible(connection, id);

            public static void Ping(ConnectionEngine engine, IConnectionSource source, bool ping, bool continuousPing = false) => SessionToolManager.Ping(source, ping, continuousPing);
        }

        extension(TemporaryAccessManager)
        {
            public static bool IsTemporaryAccessAllowed(ConnectionEngine engine, Connection connection) => TemporaryAccessManager.IsTemporaryAccessAllowed(connection, engine);

            public static bool CanGrantTemporaryAccess(ConnectionEngine engine, Connection connection) => TemporaryAccessManager.CanGrantTemporaryAccess(connection, engine);

            public static bool GrantTemporaryAccess(ConnectionEngine engine, Connection connection) => TemporaryAccessManager.GrantTemporaryAccess(connection, engine);

            public static bool CreateRequest(ConnectionEngine engine, System.Guid connectionID, AccessRequestAction action) => TemporaryAccessManager.CreateRequest(connectionID, action, engine);
        }

        extension(ConnectionManager)
        {
            public static bool UnsealEntry(ConnectionEngine engine, Connection connection) => ConnectionManager.UnsealEntry(connection);

            public static void Logoff(ConnectionEngine engine) => ConnectionManager.Logoff(engine: engine);
        }

        extension(LicenseManager)
        {
            public static bool HasValidPAMLicense(ConnectionEngine engine, out string statusMessage, Daldevel.Hub.Clients.HubClient hubClient = null)
                => LicenseManager.HasValidPAMLicense(engine?.DataSource ?? ConnectionManager.DataSource, out statusMessage, hubClient);
        }

        extension(BackupManager)
        {
            public static BackupDescriptor GetBackupDescriptor(ConnectionEngine engine) => BackupManager.GetBackupDescriptor(engine?.DataSource ?? ConnectionManager.DataSource);
        }

        extension(VariableManager)
        {
            public static Connection ApplyVariables(ConnectionEngine engine, bool toClipboard, bool inPlace, Connection connection, int level = 0)
                => VariableManager.ApplyVariables(toClipboard, inPlace, connection, level, engine: engine);
        }

        extension(VPNManager)
        {
            public static VpnResult OpenVPN(ConnectionEngine engine, Connection connection, OpenConnectionParameter parameter = null) => VPNManager.OpenVPN(connection, parameter);

            public static bool CloseVPN(ConnectionEngine engine, Connection connection, bool forceClose = false) => VPNManager.CloseVPN(connection, forceClose);
        }
    }

    /// <summary>
    /// PamVaultManager's, apart as their forms repeat ActionManager's.
    /// </summary>
    internal static class ActionStatePamCallForms
    {
        extension(PamVaultManager)
        {
            public static void Approve(ConnectionEngine engine, Connection connection) => PamVaultManager.Approve(connection);

            public static void CancelRequest(ConnectionEngine engine, Connection connection) => PamVaultManager.CancelRequest(connection);

            public static void CheckIn(ConnectionEngine engine, Connection connection) => PamVaultManager.CheckIn(connection);

            public static void CheckOut(ConnectionEngine engine, Connection connection) => PamVaultManager.CheckOut(connection);

            public static void GrantCheckOut(ConnectionEngine engine, Connection connection) => PamVaultManager.GrantCheckOut(connection);

            public static void Connect(ConnectionEngine engine, Connection connection) => PamVaultManager.Connect(connection);

            public static void CopyPassword(ConnectionEngine engine, Connection connection) => PamVaultManager.CopyPassword(connection);

            public static void CopyOTP(ConnectionEngine engine, Connection connection) => PamVaultManager.CopyOTP(connection);

            public static void ViewDocument(ConnectionEngine engine, Connection connection) => PamVaultManager.ViewDocument(connection);

            public static void ViewPassword(ConnectionEngine engine, Connection connection) => PamVaultManager.ViewPassword(connection);
        }
    }
}
