using System;
using System.Security;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The base a front end's connection service derives from to take BusinessManager.ConnectionService
    /// (ServiceInitializer sets it): the core's service with the connection queries and edits the front
    /// end answers itself. AfterConnect, FindConnection(Guid?), GetCredentialResolved and ResolveHostIP
    /// are the core service's virtual members.
    /// </summary>
    public abstract class BusinessConnectionServiceBase : BusinessConnectionService
    {
        public abstract void AfterClose(ConnectionResult connectionResult);

        public abstract Connection FindConnection(string id);

        public abstract Connection FindParent(Connection connection);

        public abstract IVPNTypeDescriptor FindVPNTypeDescriptor(VPNApplication application, string applicationSubType);

        public abstract ConnectionStatusBehavior GetConnectionStatusBehavior(Connection connection);

        public abstract int GetDynamicPort(Connection connection);

        public abstract string GetHost(Connection connection);

        public abstract string GetHostDomain(Connection connection, bool resolving = true);

        public abstract string GetHostExtended(Connection connection);

        public abstract string GetHostFull(Connection connection);

        public abstract bool GetHostHasPromptForCredentials(Connection connection);

        public abstract string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Full);

        public abstract int GetHostPort(Connection connection);

        public abstract string GetHostUrl(Connection connection);

        public abstract string GetHostUrlMain(Connection connection);

        public abstract string GetHostUserName(Connection connection, bool resolving = true);

        public abstract string GetHostWithPort(Connection connection);

        public abstract string[] GetMultiGroups(string groupName);

        public abstract ConnectionSettingOverrideMode? GetOverrideMode(Connection connection);

        public abstract string GetParameterValue(Connection connection);

        public abstract string GetPortLabel(Connection connection);

        public abstract DataPrivateKey GetPrivateKey(Connection connection, bool resolving = true);

        public abstract string GetTypeName(Connection connection);

        public abstract WebBrowserExtensionMode GetWebBrowserExtensionMode(DataEntryConnection dataEntryConnection);

        public abstract WebBrowserExtensionMode GetWebBrowserExtensionMode(WebConnection webConnection);

        public abstract bool? IsCrossDepartment(string groupName);

        public abstract bool IsLocalFavorite(Connection connection);

        public abstract bool IsSharedFavorite(Connection connection);

        public abstract void PrepareSessionToolCredentials(Connection connection, string originalConnectionID = "", SessionToolsPrepareCredentialsContext sessionToolsPrepareCredentialsContext = SessionToolsPrepareCredentialsContext.None);

        public abstract void SetConnectionString(Connection connection, DataConnectionString connectionString);

        public abstract void SetHost(Connection connection, string host);

        public abstract void SetHostDomain(Connection connection, string domain);

        public abstract void SetHostFull(Connection connection, string host);

        public abstract bool SetHostPassword(Connection connection, SecureString password);

        public abstract bool SetHostPassword(Connection connection, string password);

        public abstract void SetHostPort(Connection connection, int port);

        public abstract void SetHostUrl(Connection connection, string value);

        public abstract void SetHostUserName(Connection connection, string userName);

        public abstract void SetHostWithPort(Connection connection, string host);

        public abstract void SetPrivateKey(Connection connection, DataPrivateKey privateKey);

        public abstract int SortConnection(Connection x, Connection y);

        public abstract string UpdateConnectionStringToNewValue(string connectionString, string[] paramNames, string newValue, ConnectionStringDataProviderType providerType);
    }
}
