using System;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The managers' call forms as other versions' callers write them: the engine first, or the
    /// entry kind's own enum. Each hands on to the manager's method, with the engine where that
    /// method takes one (or the engine's data source). Static extensions, so that the calls that
    /// bind now keep their overload.
    /// </summary>
    internal static class EngineCallForms
    {
        extension(FilterManager)
        {
            public static bool Include(ConnectionEngine engine, Connection connection, bool disableCheckSubConnection = false, string filter = null)
                => FilterManager.Include(connection, disableCheckSubConnection, filter);
        }

        extension(ImageManager)
        {
            internal static Image GetDefaultLargeImage(ContactConnectionType connectionType, string connectionSubType) => Kernel.ImageService.GetDefaultLargeImage(connectionType, connectionSubType);

            internal static Image GetDefaultLargeImage(DataEntryConnectionType connectionType, string connectionSubType) => Kernel.ImageService.GetDefaultLargeImage(connectionType, connectionSubType);

            internal static Image GetDefaultLargeImage(GroupConnectionType connectionType, string connectionSubType) => Kernel.ImageService.GetDefaultLargeImage(connectionType, connectionSubType);

            internal static Image GetDefaultLargeImage(VPNApplication connectionType, string connectionSubType) => Kernel.ImageService.GetDefaultLargeImage(connectionType, connectionSubType);

            internal static Image GetDefaultLargeImage(ConnectionEngine engine, CredentialResolverConnectionType connectionType, string connectionSubType) => Kernel.ImageService.GetDefaultLargeImage(connectionType, connectionSubType);

            internal static Image GetDefaultLargeImage(ConnectionEngine engine, VPNApplication connectionType, string connectionSubType) => Kernel.ImageService.GetDefaultLargeImage(connectionType, connectionSubType);

            /// <summary>
            /// The default image name of the entry's kind.
            /// </summary>
            internal static string GetDefaultSvgName(Connection connection)
                => ImageManager.GetDefaultSvgName(connection.ConnectionType, connection.ConnectionSubType, connection.ConnectionMasterSubType);

            internal static string GetDefaultSvgName(ConnectionEngine engine, Connection connection) => ImageManager.GetDefaultSvgName(connection);
        }

        extension(AdvancedSearchManager)
        {
            public static SearchDescriptor GetDescriptor(ConnectionEngine engine, SearchItemType searchItemType) => AdvancedSearchManager.GetDescriptor(searchItemType);
        }

        extension(DataSourceMessageManager)
        {
            public static void SaveEntriesAndAttachmentsAs(ConnectionEngine engine, DataSourceMessage message, bool isPrivateVault = false, string selectedGroup = null)
                => DataSourceMessageManager.SaveEntriesAndAttachmentsAs(message, engine, isPrivateVault, selectedGroup == null, selectedGroup);

            public static void SendMessage(ConnectionEngine engine, DataSourceMessage message, bool includesPassword = false, Connection connection = null)
                => DataSourceMessageManager.SendMessage(message, includesPassword, connection, engine);
        }

        extension(PrivateConnectionManager)
        {
            /// <summary>
            /// Whether the engine's data source has a private vault.
            /// </summary>
            public static bool IsSupported(ConnectionEngine engine) => PrivateConnectionManager.IsSupported(engine?.DataSource);
        }

        extension(OtpHelper)
        {
            public static OtpResult Generate(ConnectionEngine engine, OTPInfo otpInfo, Connection connection = null) => OtpHelper.Generate(otpInfo, connection, engine);

            public static OtpResult Generate(ConnectionEngine engine, Connection connection, bool promptIfNeeded = true, bool requiresSessionSpecific = false)
                => OtpHelper.Generate(connection, promptIfNeeded, requiresSessionSpecific, engine);
        }

        extension(CredentialTypeManager)
        {
            public static bool SupportCredentialDynamicValue(ConnectionEngine engine, string credentialConnectionId, bool isPrivateVault = false)
                => CredentialTypeManager.SupportCredentialDynamicValue(credentialConnectionId, isPrivateVault);

            public static CredentialDynamicParameterBrowseResult BrowseDynamicValue(ConnectionEngine engine, Connection connection, Connection credential, string credentialDynamicValue, string credentialDynamicDescription)
                => CredentialTypeManager.BrowseDynamicValue(connection, credential, credentialDynamicValue, credentialDynamicDescription);

            public static CredentialResolverConnectionTypeDescriptor Find(ConnectionEngine engine, CredentialResolverConnectionType connectionType, string connectionSubType)
                => CredentialTypeManager.Find(connectionType, connectionSubType, engine);
        }

        extension(ConnectionTypeManager)
        {
            internal static string GetHostUserName(ConnectionEngine engine, Connection connection, bool resolving = true) => ConnectionTypeManager.GetHostUserName(connection, resolving, engine);

            internal static string GetHostDomain(ConnectionEngine engine, Connection connection, bool resolving = true) => ConnectionTypeManager.GetHostDomain(connection, resolving, engine);

            internal static bool SupportSessionRecording(ConnectionEngine engine, ConnectionType connectionType, string connectionSubType) => ConnectionTypeManager.SupportSessionRecording(connectionType, connectionSubType);

            internal static bool SupportFullScreen(ConnectionEngine engine, ConnectionType connectionType, string connectionSubType) => ConnectionTypeManager.SupportFullScreen(connectionType, connectionSubType);

            internal static BaseConnectionOverride CreateConnectionOverride(ConnectionEngine engine, ConnectionType connectionType, string connectionSubType) => Kernel.ConnectionTypeService.CreateConnectionOverride(connectionType, connectionSubType);
        }

        extension(ContactTypeManager)
        {
            internal static string FormatContactName(ConnectionEngine engine, string contactID) => ContactTypeManager.FormatContactName(contactID);
        }

        extension(ConnectionStateManager)
        {
            public static bool IsLockEditElsewhere(ConnectionEngine engine, Connection connection) => ConnectionStateManager.IsLockEditElsewhere(connection);

            public static bool IsRunningElsewhere(ConnectionEngine engine, Connection connection) => ConnectionStateManager.IsRunningElsewhere(connection);
        }

        extension(TemporaryAccessManager)
        {
            public static bool ApproveRequest(ConnectionEngine engine, AccessRequestEntity request) => TemporaryAccessManager.ApproveRequest(request, engine);

            public static bool DenyRequest(ConnectionEngine engine, AccessRequestEntity request) => TemporaryAccessManager.DenyRequest(request, engine);

            public static bool CanApproveRequest(ConnectionEngine engine, AccessRequestEntity request) => TemporaryAccessManager.CanApproveRequest(request, engine);
        }

        extension(OpenedConnectionManager)
        {
            internal static bool IsOpened(ConnectionEngine engine, Connection connection, bool checkForConnectionType = false) => OpenedConnectionManager.IsOpened(connection, checkForConnectionType);

            internal static void Close(ConnectionEngine engine, Connection connection) => OpenedConnectionManager.Close(connection);
        }

        extension(SessionRecordingManager)
        {
            public static void ResolveSessionRecordingPath(ConnectionEngine engine, Connection connection, string logID, string localFile)
                => SessionRecordingManager.ResolveSessionRecordingPath(connection, logID, localFile, engine);
        }

        extension(ConnectionManager)
        {
            public static Connection CreateVirtualGroupConnection(ConnectionEngine engine, string groupName) => ConnectionManager.CreateVirtualGroupConnection(groupName);
        }

        extension(LogManager)
        {
            public static void LogVaultMasterPasswordChanged(ConnectionEngine engine, RepositoryEntity repository) => LogManager.LogVaultMasterPasswordChanged(repository);
        }

        extension(BaseConnectionDataSource dataSource)
        {
            public bool SaveConnectionsFromMessage(ConnectionEngine engine, Connection[] connections, Guid repositoryID, DataSourceMessage message, string selectedGroupName = null)
                => dataSource.SaveConnectionsFromMessage(connections, repositoryID, message, selectedGroupName, engine);
        }

        extension(DaldevelGatewaySubDataSource gateway)
        {
            public (DaldevelRecordingToken token, string server) GenerateRecordingToken(ConnectionEngine engine, Connection connection, Guid sessionId)
                => gateway.GenerateRecordingToken(connection, sessionId);
        }

        extension(BaseConnectionDataSource dataSource)
        {
            /// <summary>
            /// Opens a batch on the engine's data source; disposing the handle ends it, as EndBatch does.
            /// </summary>
            public IDisposable BeginBatch(ConnectionEngine engine)
            {
                dataSource.BeginBatch();
                return new BatchScope(dataSource);
            }

            public void EndBatch(ConnectionEngine engine) => dataSource.EndBatch();
        }

        /// <summary>
        /// Ends its data source's batch once, when disposed.
        /// </summary>
        private sealed class BatchScope(BaseConnectionDataSource dataSource) : IDisposable
        {
            private BaseConnectionDataSource dataSource = dataSource;

            public void Dispose()
            {
                dataSource?.EndBatch();
                dataSource = null;
            }
        }

        extension(SecuritySubDataSource security)
        {
            /// <summary>
            /// Saves the whole role.
            /// </summary>
            public SaveDataRowResult SaveRole(RoleEntity role) => security.SaveRole(role, SaveRoleElement.All);
        }

        extension(Services.IPrivateConnectionService service)
        {
            public void Refresh(ConnectionEngine engine) => service.Refresh(engine?.DataSource);
        }

        extension(DataEntryConnectionTypeManager)
        {
            internal static DataEntryConnectionTypeDescriptor Find(ConnectionEngine engine, DataEntryConnectionType connectionType, string connectionSubType)
                => DataEntryConnectionTypeManager.Find(connectionType, connectionSubType);
        }

        extension(ConnectionManager)
        {
            public static bool IsExcludedType(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) => ConnectionManager.IsExcludedType(descriptor, engine);
        }

        extension(LogManager)
        {
            public static void LogRemoteRecordingInterrupted(ConnectionEngine engine, Connection connection) => LogManager.LogRemoteRecordingInterrupted(connection);
        }

        extension(ProtocolHandlerManager)
        {
            public static string GenerateUri(ConnectionEngine engine, Connection connection, ProtocolHandlerAction action) => ProtocolHandlerManager.GenerateUri(connection, action);
        }

        extension(HtmlExportManager)
        {
            internal static string Export(ConnectionEngine engine, System.Collections.Generic.List<Connection> connections, string exportPath, HtmlExportParameters parameters)
                => HtmlExportManager.Export(connections, exportPath, parameters);
        }

        extension(PamVaultManager)
        {
            public static string GenerateRootDashboardOverview(ConnectionEngine engine) => PamVaultManager.GenerateRootDashboardOverview();
        }

        extension(RepositoryManager)
        {
            public static bool ChangeRepository(ConnectionEngine engine, Guid repositoryID) => RepositoryManager.ChangeRepository(repositoryID);
        }

        extension(UIManager)
        {
            /// <summary>
            /// The generator with its select button, as ShowPasswordGenerator() opens it, on the engine.
            /// </summary>
            internal static string ShowPasswordGenerator(ConnectionEngine engine) => UIManager.ShowPasswordGenerator(engine, true);
        }

        extension(EngineCurrencyManager)
        {
            /// <summary>
            /// The engine the view shows when it has one, else the engine of the view's context.
            /// </summary>
            public static ConnectionEngine FromConnectionSourceContext(ConnectionEngine engine, ConnectionSourceContext connectionSourceContext)
                => engine ?? EngineCurrencyManager.FromConnectionSourceContext(connectionSourceContext);
        }

        extension(ConnectionStatusUIManager)
        {
            public static void StatusClick(ConnectionEngine engine, ConnectionStatusDescriptor connectionStatusDescriptor, Connection connection)
                => ConnectionStatusUIManager.StatusClick(connectionStatusDescriptor, connection);
        }

        extension(ImageManager)
        {
            internal static Image GetDefaultLargeImage(CredentialResolverConnectionType connectionType, string connectionSubType) => Kernel.ImageService.GetDefaultLargeImage(connectionType, connectionSubType);
        }

        extension(Connection connection)
        {
            public Connection[] GetChildrenSorted(ConnectionEngine engine) => connection.GetChildrenSorted();

            /// <summary>
            /// The column's text with its variables replaced on the engine, as the engine-less form
            /// replaces them on the entry's own.
            /// </summary>
            public string GetDescriptionColumnValue(ConnectionEngine engine) => connection.GetDescriptionColumnValue((s, c) => VariableManager.ReplaceVariables(engine, s, false, true, c));

            public string GetCustomField1ValueLabel(ConnectionEngine engine) => connection.GetCustomField1ValueLabel((s, c) => VariableManager.ReplaceVariables(engine, s, false, true, c));

            public string GetCustomField2ValueLabel(ConnectionEngine engine) => connection.GetCustomField2ValueLabel((s, c) => VariableManager.ReplaceVariables(engine, s, false, true, c));

            public string GetCustomField3ValueLabel(ConnectionEngine engine) => connection.GetCustomField3ValueLabel((s, c) => VariableManager.ReplaceVariables(engine, s, false, true, c));

            public string GetCustomField4ValueLabel(ConnectionEngine engine) => connection.GetCustomField4ValueLabel((s, c) => VariableManager.ReplaceVariables(engine, s, false, true, c));

            public string GetCustomField5ValueLabel(ConnectionEngine engine) => connection.GetCustomField5ValueLabel((s, c) => VariableManager.ReplaceVariables(engine, s, false, true, c));
        }

        extension(TemplateManager)
        {
            /// <summary>
            /// The kind's default template on the engine shown in the UI.
            /// </summary>
            internal static Connection CreateDefaultTypeTemplate(ConnectionType connectionType, string connectionSubType, bool allowNull, string currentGroup)
                => TemplateManager.CreateDefaultTypeTemplate(connectionType, connectionSubType, allowNull, currentGroup, EngineCurrencyManager.CurrentUIEngine);

            internal static Connection CreateDefaultTypeTemplate(DataEntryConnectionType connectionType, string connectionSubType, bool allowNull, string currentGroup)
                => Kernel.TemplateService.CreateDefaultTypeTemplate(connectionType, connectionSubType, allowNull, currentGroup);

            /// <summary>
            /// The default template of the kind with that type ID (any kind of entry).
            /// </summary>
            internal static Connection CreateDefaultTypeTemplate(ConnectionEngine engine, string typeID)
                => Kernel.TemplateService.CreateDefaultTypeTemplate(typeID, string.Empty, false, null);
        }

        extension<T, D>(Services.IBaseConnectionTypeService<T, D> service) where D : IConnectionTypeDescriptor
        {
            public D Find(ConnectionEngine engine, T connectionType, string connectionSubType) => service.Find(connectionType, connectionSubType);
        }

        extension(ConnectionTypeManager)
        {
            internal static ConnectionTypeDescriptor Find(ConnectionEngine engine, ConnectionType connectionType, string connectionSubType) => ConnectionTypeManager.Find(connectionType, connectionSubType);
        }

        extension(ContactTypeManager)
        {
            internal static ContactTypeDescriptor Find(ContactConnectionType connectionType, string connectionSubType) => Kernel.ContactTypeService.Find(connectionType, connectionSubType);
        }

        extension(Services.IUIService uiService)
        {
            public Services.IConnectionEditorResult ShowConnectionEditor(ConnectionEngine engine, Services.IConnectionEditorParameters connectionEditorParameters)
                => uiService.ShowConnectionEditor(connectionEditorParameters);
        }

        extension(LogManager)
        {
            public static void LogLicenseAdded(ConnectionEngine engine, DataSourceLicense license) => LogManager.LogLicenseAdded(engine?.DataSource, license);

            public static void LogLicenseEdited(ConnectionEngine engine, DataSourceLicense license) => LogManager.LogLicenseEdited(engine?.DataSource, license);

            public static void LogLicenseDeleted(ConnectionEngine engine, DataSourceLicense license) => LogManager.LogLicenseDeleted(engine?.DataSource, license);
        }

        extension(UIManager)
        {
            /// <summary>
            /// The question with its details, as the UI service asks it.
            /// </summary>
            internal static System.Windows.Forms.DialogResult ShowYesNoCancelMessage(Image largeImage, string message, string yesText, string noText, string cancelText, string informativeText)
                => Kernel.UIService.ShowYesNoCancelMessage(largeImage, message, yesText, noText, cancelText, informativeText);
        }

        extension(SerializationManager)
        {
            /// <summary>
            /// As the non-generic form: no instance is made when the file is missing.
            /// </summary>
            public static T LoadObjectFromFile<T>(string fileName) where T : new() => SerializationManager.LoadObjectFromFile<T>(fileName, false);
        }

        extension(SessionToolTypeManager)
        {
            internal static SessionToolConnectionTypeDescriptor Find(ConnectionEngine engine, SessionToolConnectionType connectionType, string connectionSubType)
                => Kernel.SessionToolTypeService.Find(connectionType, connectionSubType);
        }

        extension(BaseConnectionTypeDescriptor descriptor)
        {
            /// <summary>
            /// The small image of the type itself, with no subtype, as GetLargeImage() gives the large one.
            /// </summary>
            public Image GetSmallImage() => descriptor.GetSmallImage(null);
        }

        extension(GroupConnectionTypeManager)
        {
            public static bool IsDuplicate(ConnectionEngine engine, Connection connection, bool isTemplate, bool silent = true)
                => GroupConnectionTypeManager.IsDuplicate(connection, isTemplate, silent, engine);
        }

        extension(LogManager)
        {
            public static void LogConnectionViewed(ConnectionEngine engine, Connection connection, string message, OpenSessionComment prompt, ConnectionLogMessage connectionLogMessage, string username = null)
                => LogManager.LogConnectionViewed(connection, message, prompt, connectionLogMessage, username, engine);
        }

        extension(Services.IUIService uiService)
        {
            public bool ShowMyAccountSettings(ConnectionEngine engine, MyAccountSettingsType myAccountSettingsType) => uiService.ShowMyAccountSettings(myAccountSettingsType, engine);

            public string SelectGroup(ConnectionEngine engine, string title, string group, Connection[] connections, bool showSessionGroupOnly, bool showCredentialGroupOnly, bool showCurrentGroupButton = true)
                => uiService.SelectGroup(title, group, connections, showSessionGroupOnly, showCredentialGroupOnly, showCurrentGroupButton);
        }

        extension(ConnectionManager)
        {
            public static Business.Connectors.Results.ConnectionResult OpenConnection(ConnectionEngine engine, Connection connection) => ConnectionManager.OpenConnection(connection);

            public static bool CanFocusConnection(ConnectionEngine engine, Connection currentConnection) => ConnectionManager.CanFocusConnection(currentConnection);
        }

        extension(CyberArkManager)
        {
            public static CyberArkAccountV10 GetAccountExtended(ConnectionEngine engine, CyberArkContext context, string accountID, CyberArkDomainSearchMethod domainSearchMethod, CyberArkDomainField domainField, string domainCustomField, bool fillMissingInformation = false, bool throwOnError = false)
                => CyberArkManager.GetAccountExtended(context, accountID, domainSearchMethod, domainField, domainCustomField, fillMissingInformation, throwOnError);
        }

        extension(TemporaryAccessManager)
        {
            public static TemporaryAccessAuthorizer GetTemporaryAccessAuthorizer(ConnectionEngine engine, Connection connection) => TemporaryAccessManager.GetTemporaryAccessAuthorizer(connection, engine);
        }

        extension(OtpHelper)
        {
            public static bool UsesOTP(ConnectionEngine engine, Connection connection, bool linkable = false) => OtpHelper.UsesOTP(connection, linkable, engine);
        }

        extension(TemporaryAccessManager)
        {
            public static AccessRequestEntity GetAccessRequest(ConnectionEngine engine, Guid id) => TemporaryAccessManager.GetAccessRequest(id, engine?.DataSource);
        }

        extension(CredentialTypeManager)
        {
            /// <summary>
            /// The entry's credential resolved for the entry's own session.
            /// </summary>
            public static global::RemoteDesktopManager.AddOn.CredentialInfo GetCredentialResolved(Connection connection, string credentialConnectionID)
                => CredentialTypeManager.GetCredentialResolved(connection, credentialConnectionID, CredentialRepositoryDestination.Session);
        }

        extension(ConnectionManager)
        {
            public static global::RemoteDesktopManager.AddOn.CredentialInfo ExtractCredentials(ConnectionEngine engine, Connection connection, bool applyCredentials, CredentialResolveMode resolveMode,
                bool bypassCanCopyPassword = false, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
                => ConnectionManager.ExtractCredentials(connection, applyCredentials, resolveMode, bypassCanCopyPassword, resolveParameters, openConnectionParameters);
        }

        // Engine-first forms of the calls the front end's views make (the engine, or its data source, goes
        // where this version's method takes it).
        extension(DataSourceMessageManager)
        {
            public static void DeleteMessage(ConnectionEngine engine, DataSourceMessage message) => DataSourceMessageManager.DeleteMessage(message, engine);

            public static void MarkUnreadMessage(ConnectionEngine engine, DataSourceMessage message) => DataSourceMessageManager.MarkUnreadMessage(message, engine);

            public static void UpdateMessage(ConnectionEngine engine, DataSourceMessage message) => DataSourceMessageManager.UpdateMessage(message, engine);
        }

        extension(AnalyticsManager)
        {
            public static void AddFeatureEvent(ConnectionEngine engine, FeatureType feature, string action = null, string value = null, string detail = null)
                => AnalyticsManager.AddFeatureEvent(feature, action, value, detail);
        }

        extension(BackupManager)
        {
            public static bool BackupForce(ConnectionEngine engine, bool isManual = true) => BackupManager.BackupForce(engine?.DataSource, isManual);

            public static BackupHistory[] GetBackupHistory(ConnectionEngine engine) => BackupManager.GetBackupHistory(engine?.DataSource);
        }

        extension(ConnectionManager)
        {
            public static Connection CreateConnectionDynamicInstance(ConnectionEngine engine, ConnectionType connectionType, bool useDefaultSettings = false)
                => ConnectionManager.CreateConnectionDynamicInstance(connectionType, useDefaultSettings, engine);

            public static string ExtractHostName(ConnectionEngine engine, Connection connection, bool applyCredentials) => ConnectionManager.ExtractHostName(connection, applyCredentials, engine);

            /// <summary>
            /// The credentials resolved in the mode the parameters name.
            /// </summary>
            public static global::RemoteDesktopManager.AddOn.CredentialInfo ExtractCredentials(ConnectionEngine engine, Connection connection, bool applyCredentials, CredentialResolveParameters resolveParameters, bool bypassCanCopyPassword = false)
                => ConnectionManager.ExtractCredentials(connection, applyCredentials, resolveParameters?.CredentialResolveMode ?? CredentialResolveMode.Resolve, bypassCanCopyPassword, resolveParameters);
        }

        extension(ConnectionOverrideManager)
        {
            public static void EditConnectionOverride(ConnectionEngine engine, Connection currentConnection, OverrideMode overrideMode)
                => ConnectionOverrideManager.EditConnectionOverride(currentConnection, overrideMode, engine);

            public static void RemoveUserOverride(ConnectionEngine engine, Connection currentConnection, OverrideMode mode, bool refreshDashboardAndMainForm = true)
                => ConnectionOverrideManager.RemoveUserOverride(engine?.DataSource, currentConnection, mode, refreshDashboardAndMainForm);
        }

        extension(ConnectionTypeManager)
        {
            internal static string GetHost(ConnectionEngine engine, Connection connection, bool resolve = false) => ConnectionTypeManager.GetHost(connection, resolve, engine);
        }

        extension(CredentialTypeManager)
        {
            /// <summary>
            /// Prepares the entry's credential named by the parameters (else the entry's own), for the
            /// parameters' destination.
            /// </summary>
            public static bool PrepareCredentials(ConnectionEngine engine, Connection connection, CredentialResolveParameters resolveParameters, OpenConnectionParameter openConnectionParameters = null, Business.Connectors.Results.CredentialsResult credentialsResult = null)
                => CredentialTypeManager.PrepareCredentials(connection, resolveParameters?.CredentialConnectionID ?? connection?.CredentialConnectionID,
                    resolveParameters?.Destination ?? CredentialRepositoryDestination.All, null, CredentialResolveMode.Resolve, resolveParameters, openConnectionParameters, credentialsResult);
        }

        extension(PrivateKeyManager)
        {
            public static DataPrivateKey ResolvePrivateKey(ConnectionEngine engine, Connection connection) => PrivateKeyManager.ResolvePrivateKey(connection);
        }

        extension(DashboardWidgetManager)
        {
            public static global::RemoteDesktopManager.Business.Shared.Dashboard.DashboardWidgetBasicInformation? GetDefaultWidgetBasicInformation(ConnectionEngine engine, string widgetID) => DashboardWidgetManager.GetDefaultWidgetBasicInformation(widgetID, engine);
        }

        extension(GoogleDriveManager)
        {
            public static string ValidateGoogleDriveAccount(ConnectionEngine engine, string clientId, string clientSecret, bool restricted = false)
                => GoogleDriveManager.ValidateGoogleDriveAccount(clientId, clientSecret, restricted, engine?.DataSource as GoogleDriveConnectionDataSource);
        }

        extension(HandbookManager)
        {
            public static void SaveHandbookPagesToConnection(ConnectionEngine engine, Business.Connections.ConnectionHandbookPage[] handbookPages, Connection connection)
                => HandbookManager.SaveHandbookPagesToConnection(handbookPages, connection, engine?.DataSource);

            public static Business.Connections.ConnectionHandbookPage[] SearchPages(ConnectionEngine engine, Connection connection, string filter) => HandbookManager.SearchPages(connection, filter, engine);
        }

        extension(InMemoryFieldManager)
        {
            public static bool SetupInMemoryFields(ConnectionEngine engine, Connection connection) => InMemoryFieldManager.SetupInMemoryFields(connection);
        }

        extension(LogManager)
        {
            public static void LogConnectionPasswordSentByEmailWithDaldevelSend(ConnectionEngine engine, Connection connection, string[] recipients = null)
                => LogManager.LogConnectionPasswordSentByEmailWithDaldevelSend(connection, recipients);
            public static void LogConnectionShareableLinkCreatedWithDaldevelSend(ConnectionEngine engine, Connection connection)
                => LogManager.LogConnectionShareableLinkCreatedWithDaldevelSend(connection);
        }

        extension(PamVaultManager)
        {
            public static PamSyncStatus GetSyncStatus(ConnectionEngine engine, Connection connection) => PamVaultManager.GetSyncStatus(connection, engine);
        }

        extension(RepositoryManager)
        {
            public static SaveDataRowResult SaveRepository(ConnectionEngine engine, RepositoryEntity repository) => RepositoryManager.SaveRepository(repository);
        }

        extension(SessionToolManager)
        {
            public static bool PrepareCredentials(ConnectionEngine engine, Connection connection, CredentialResolveParameters resolveParameters)
                => SessionToolManager.PrepareCredentials(connection, resolveParameters: resolveParameters);
        }

        extension(TemplateManager)
        {
            internal static void ApplySpecificSettingsToTemplate(ConnectionEngine engine, Connection destination, Connection source) => TemplateManager.ApplySpecificSettingsToTemplate(destination, source);

            internal static Connection CreateFromTemplate(ConnectionEngine engine, string id, bool allowEmpty = true) => TemplateManager.CreateFromTemplate(id, allowEmpty, engine: engine);
        }

        extension(UIManager)
        {
            internal static string ShowTextFieldDialog(ConnectionEngine engine, string title, string defaultValue = null, string label = null) => UIManager.ShowTextFieldDialog(title, defaultValue, label);
        }

        extension(VPNManager)
        {
            internal static bool IsLinkableVPN(ConnectionEngine engine, Connection connection) => VPNManager.IsLinkableVPN(connection);
        }

        extension(Services.ITwoFactorService service)
        {
            public bool ValidateDataSourceMode(ConnectionEngine engine, TwoFactorInfo info) => service.ValidateDataSourceMode(info, engine?.DataSource);
        }

        extension(Services.IUIService uiService)
        {
            public int GeneratePort(ConnectionEngine engine, int[] excludedPorts = null) => uiService.GeneratePort(excludedPorts);

            public string SelectHost(ConnectionEngine engine) => uiService.SelectHost();

            public Services.IUserLoginResult ShowLoginUsernamePassword(ConnectionEngine engine, string username = null, string password = null, string title = null, Image icon = null)
                => uiService.ShowLoginUsernamePassword(username, password, title, icon);

            public PMProToken ShowPMProAccountEditor(ConnectionEngine engine, PMProToken[] tokens, PMProToken currentToken, bool isNew) => uiService.ShowPMProAccountEditor(tokens, currentToken, isNew);

            public Connection ShowSelectEntry(ConnectionEngine engine, Connection[] connections) => uiService.ShowSelectEntry(connections);

            public Connection SelectCredential(ConnectionEngine engine, Connection[] credentialsList) => uiService.SelectCredential(credentialsList);

            public string ShowPasswordGenerator(ConnectionEngine engine, bool withSelectButton) => uiService.ShowPasswordGenerator(withSelectButton);

            public global::Core.ISelectPassPortalEntryResult ShowSelectPassPortalEntry(ConnectionEngine engine, string url, string username, string password, string passphrase, string mfaBypassCode)
                => uiService.ShowSelectPassPortalEntry(url, username, password, passphrase, mfaBypassCode, null);

            public global::Core.ISelectSecretServerRestEntryResult ShowSelectSecretServerRestEntry(ConnectionEngine engine, Business.SecretServer.ISecretServerReader reader) => uiService.ShowSelectSecretServerRestEntry(reader);

            public string ShowTextFieldDialog(ConnectionEngine engine, string title, string defaultValue = null, string label = null) => uiService.ShowTextFieldDialog(title, defaultValue, label);
        }

        extension(TemporaryAccessManager)
        {
            /// <summary>
            /// The authorizer of the entry, on the engine of the current data source.
            /// </summary>
            public static TemporaryAccessAuthorizer GetTemporaryAccessAuthorizer(Connection connection) => TemporaryAccessManager.GetTemporaryAccessAuthorizer(connection, EngineCurrencyManager.DataSourceEngine);
        }

        extension(SessionRecordingManager)
        {
            /// <summary>
            /// The entry's recording mode, on the engine of the current data source.
            /// </summary>
            public static SessionRecordingMode ResolveSessionRecordingMode(Connection connection) => SessionRecordingManager.ResolveSessionRecordingMode(connection, EngineCurrencyManager.DataSourceEngine);
        }
    }
}
