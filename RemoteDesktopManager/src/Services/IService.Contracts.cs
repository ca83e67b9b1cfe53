/*
 * Declares six service contracts. Five extend IService directly; the group one goes through the
 * generic IBaseConnectionTypeService. They cover auto-open processing, credential resolution,
 * data-source authentication, group handling, logging and embedded manifest text. Each is only a
 * signature set, so behaviour lives in the implementations; the defaults written here apply to
 * every caller that omits those arguments.
 */
using System;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IAutoOpenService : IService
    {
        void Process();
    }
    /// <summary>
    /// Credential resolution works on Business.Connection pairs: the entry that needs credentials
    /// and the credential entry or its ID. Every resolve-style member here defaults
    /// credentialResolveMode to CredentialResolveMode.Resolve, so callers get that mode unless they
    /// pass another.
    /// </summary>
    public interface ICredentialTypeService : IService
    {
        string GetTypeID(CredentialResolverConnectionType connectionType, string connectionSubType);
        void ApplyCredentialEntry(Business.Connection credential, Business.Connection currentConnection);
        Business.CredentialResolverConnectionTypeDescriptor[] Descriptors { get; }
        /// <summary>
        /// isPrivateVault defaults to false, so a bare call asks about the non-private case.
        /// </summary>
        bool SupportCredentialDynamicValue(string credentialConnectionId, bool isPrivateVault = false);
        Business.CredentialResolverConnectionTypeDescriptor Find(Business.Connection connection);
        /// <summary>
        /// Takes the entry, its credential and the current dynamic value and description, and
        /// returns a browse result object rather than changing either connection.
        /// </summary>
        Business.CredentialDynamicParameterBrowseResult BrowseDynamicValue(Business.Connection connection, Business.Connection credential, string credentialDynamicValue, string credentialDynamicDescription);
        
        void PrepareCredentialsDomainOnly(Business.Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination);
        /// <summary>
        /// Returns a Business.CredentialResolver. GetCredentialResolved returns an add-on
        /// CredentialInfo instead, from a connection plus credential ID rather than a credential
        /// connection and owner.
        /// </summary>
        Business.CredentialResolver ResolveCredentials(Business.Connection connectionCredential, Business.Connection owner, CredentialRepositoryDestination destination, CredentialResolveMode credentialResolveMode = CredentialResolveMode.Resolve);
        /// <summary>
        /// privateVaultSearchString is optional and null when omitted; the return type is void, so
        /// any prepared result must show up through the passed connection.
        /// </summary>
        void PrepareCredentials(Business.Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination, string privateVaultSearchString = null, CredentialResolveMode credentialResolveMode = CredentialResolveMode.Resolve);
        global::RemoteDesktopManager.AddOn.CredentialInfo GetCredentialResolved(Business.Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination, CredentialResolveMode credentialResolveMode = CredentialResolveMode.Resolve);
        Business.Connection GetInheritedCredentialConnection(Business.Connection childConnection);
    }

    public interface IDataSourceAuthenticationService : IService
    {
        bool IsAuthenticated(Business.DataSources.BaseConnectionDataSource dataSource);
        void Logoff(Business.DataSources.BaseConnectionDataSource dataSource);
    }
    
    /// <summary>
    /// Binds the generic base to GroupConnectionType and its descriptor. The GetTypeID here
    /// overloads on GroupConnectionType, parallel to ICredentialTypeService.GetTypeID on
    /// CredentialResolverConnectionType.
    /// </summary>
    public interface IGroupConnectionTypeService : IBaseConnectionTypeService<GroupConnectionType, Business.GroupConnectionTypeDescriptor>
    {
        void EnsureNonVirtualGroup(Business.Connection connection);
        Business.Connection[] GetInheritedGroups(Business.Connection connection, bool includeParent);
        string[] GetMultiGroups(string groupName);
        string GetParentGroup(string group);
        string GetTypeID(GroupConnectionType connectionType, string connectionSubType);
        bool IsCrossDepartment(string groupName);
        void SetMultiGroups(Business.Connection currentConnection, string[] groupList);
        string[] SplitGroup(string groupName);
        /// <summary>
        /// allowNull and isPrivateConnection are both caller choices; isPrivateConnection defaults
        /// to false.
        /// </summary>
        Business.Connection[] SplitInGroupConnections(string groupName, bool allowNull, bool isPrivateConnection = false);
    }

    /// <summary>
    /// For errors, the Exception-taking overloads return bool while the string-taking ones return
    /// void, so only the former report a result to the caller. LogDebug's string overload defaults
    /// level to DebugLevel.Debug.
    /// </summary>
    public interface ILogService : IService
    {
        void EditLogEntryComment(Business.Entities.ConnectionLogEntity connectionLog);

        void FlagAsClosed(Business.Entities.ConnectionLogEntity connectionLog);

        string GetLogPropertyToString(Business.Entities.ConnectionLogEntity row, string dataPropertyName, ConnectionLogGridDateKind dateKind);

        void LogConnectionCheckedIn(Business.Connection connection);

        void LogConnectionCheckedOut(Business.Connection connection, string comment, DateTime? expirationDate);

        void LogConnectionClosed(LogConnectionClosedInfo logConnectionClosedInfo);

        void LogConnectionInformation(Business.Connection connection, string message);

        void LogConnectionOpened(LogConnectionOpenedInfo logConnectionOpenedInfo);


        void LogConnectionShortcutAdded(Business.Connection connection);

        void LogConnectionViewed(Business.Connection connection, string message, string prompt, ConnectionLogMessage connectionLogMessage);

        void LogCredentialsSentToPlugin(Business.Connection connection);

        void LogDebug(Exception exception);

        void LogDebug(string message, DebugLevel level = DebugLevel.Debug);

        bool LogError(Exception e);

        void LogError(string error);

        void LogInfo(string message);

        /// <summary>
        /// viaAgent defaults to false. The overload below takes a single info object instead of
        /// separate connections.
        /// </summary>
        void LogMacroScriptToolExecution(Business.Connection connection, Business.Connection scriptConnection, bool viaAgent = false);

        void LogMacroScriptToolExecution(LogMacroScriptToolExecutionInfo logMacroScriptToolExecutionInfo);

        void LogRepositoryAdded(Business.Entities.RepositoryEntity repository);

        void LogRepositoryDeleted(Business.Entities.RepositoryEntity repository);

        void LogRepositoryEdited(Business.Entities.RepositoryEntity repository);

        void LogRoleAdded(Business.Entities.RoleEntity role);

        void LogRoleDeleted(Business.Entities.RoleEntity role);

        void LogRoleEdited(Business.Entities.RoleEntity role);

        /// <summary>
        /// LogSilentErrorWithoutErrorHandling is a separate bool-returning variant, so callers
        /// choose between the two by name, not by an argument.
        /// </summary>
        bool LogSilentError(Exception e);

        void LogSilentError(string error);

        bool LogSilentErrorWithoutErrorHandling(Exception e);

        void LogToFile(string path, string message);

        /// <summary>
        /// details is optional and null when omitted; the deleted and edited variants take no
        /// details.
        /// </summary>
        void LogUserAdded(Business.Entities.UserEntity user, string details = null);

        void LogUserDeleted(Business.Entities.UserEntity user);

        void LogUserEdited(Business.Entities.UserEntity user);

        void LogVPNClosed(LogVPNClosedInfo logVPNClosedInfo);

        void LogVPNOpened(LogVPNOpenedInfo logVpnOpenedInfo);

        void ViewLogClosePrompt(Business.Entities.ConnectionLogEntity connectionLog);

        void ViewLogEntry(Business.Entities.ConnectionLogEntity connectionLog);

        void ViewLogOpenPrompt(Business.Entities.ConnectionLogEntity connectionLog);
        void WriteToFile(string fileName, string text);
        /// <summary>
        /// HandleAction takes a delegate and HandleException an exception; neither returns a value
        /// to the caller.
        /// </summary>
        void HandleAction(Action action);
        void HandleException(Exception exception);
    }

    /// <summary>
    /// Exposes fixed HTML style and DiffPlex strings as properties. GetText looks up text by
    /// manifest name, with one overload taking an explicit Encoding.
    /// </summary>
    public interface IManifestService : IService
    {
        string DiffPlexHtml { get; }
        string EntryInformationReportHtmlStyle { get; }

        string ExportHtmlStyle { get; }

        string MyDataSourceInformationHtmlStyle { get; }
        string GetText(string manifestName);
        string GetText(string manifestName, Encoding encoding);
    }
}
