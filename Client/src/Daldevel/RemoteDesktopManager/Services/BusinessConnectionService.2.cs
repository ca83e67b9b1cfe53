/*
 * Adapts the business layer's connection service to the application's static managers by
 * overriding each base member with a direct call. Most host, port, credential and key reads and
 * writes go to ConnectionTypeManager. Lookups by ID or parent go to
 * EngineCurrencyManager.DataSourceEngine, the engine current at the time of the call. Groups,
 * favorites, status, overrides, VPN types, session tools, sorting and connection strings each go
 * to their own manager. No member keeps state, so results follow whatever the managers hold when
 * the call is made.
 */
using System;
using System.Security;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Services;

/// <summary>
/// Sealed override of BusinessConnectionServiceBase; each member adds nothing beyond choosing the
/// manager and, in a few places, a fixed argument or a result conversion.
/// </summary>
internal sealed class BusinessConnectionService : BusinessConnectionServiceBase
{
    public override void AfterClose(ConnectionResult connectionResult)
    {
        ConnectionTypeManager.AfterClose(connectionResult);
    }

    public override void AfterConnect(Connection connection)
    {
        ConnectionTypeManager.AfterConnect(connection);
    }

    /// <summary>
    /// Both ID overloads read DataSourceEngine at call time, so after the current engine changes,
    /// the same ID is looked up in the new engine.
    /// </summary>
    public override Connection FindConnection(Guid? id)
    {
        return EngineCurrencyManager.DataSourceEngine.FindConnection(id);
    }

    public override Connection FindConnection(string id)
    {
        return EngineCurrencyManager.DataSourceEngine.FindConnection(id);
    }

    public override Connection FindParent(Connection connection)
    {
        // Passes a fixed true as the second argument to the engine's FindParent, so callers of
        // this service cannot choose that flag.
        return EngineCurrencyManager.DataSourceEngine.FindParent(connection, true);
    }
    public override IVPNTypeDescriptor FindVPNTypeDescriptor(VPNApplication application, string applicationSubType)
    {
        return VPNManager.Find(application, applicationSubType);
    }

    public override ConnectionStatusBehavior GetConnectionStatusBehavior(Connection connection)
    {
        return ConnectionStatusManager.GetConnectionStatusBehavior(connection);
    }

    public override CredentialInfo GetCredentialResolved(Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination)
    {
        // Always asks for CredentialResolveMode.Full, whatever mode the caller needs elsewhere; a
        // different mode means calling CredentialTypeManager directly.
        return CredentialTypeManager.GetCredentialResolved(connection, credentialConnectionID, destination, CredentialResolveMode.Full);
    }

    public override int GetDynamicPort(Connection connection)
    {
        return ConnectionTypeManager.GetDynamicPort(connection);
    }

    public override string GetHost(Connection connection)
    {
        return ConnectionTypeManager.GetHost(connection);
    }

    public override string GetHostDomain(Connection connection, bool resolving = true)
    {
        return ConnectionTypeManager.GetHostDomain(connection, resolving);
    }

    public override string GetHostExtended(Connection connection)
    {
        return ConnectionTypeManager.GetHostExtended(connection);
    }

    public override string GetHostFull(Connection connection)
    {
        return ConnectionTypeManager.GetHostFull(connection);
    }

    public override bool GetHostHasPromptForCredentials(Connection connection)
    {
        return ConnectionTypeManager.GetHostHasPromptForCredentials(connection);
    }

    /// <summary>
    /// The default Full mode matches GetCredentialResolved; callers that pass another mode get it
    /// forwarded unchanged.
    /// </summary>
    public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Full)
    {
        return ConnectionTypeManager.GetHostPassword(connection, resolving);
    }

    public override int GetHostPort(Connection connection)
    {
        return ConnectionTypeManager.GetHostPort(connection);
    }

    public override string GetHostUrl(Connection connection)
    {
        return ConnectionTypeManager.GetHostUrl(connection);
    }

    public override string GetHostUrlMain(Connection connection)
    {
        return ConnectionTypeManager.GetHostUrlMain(connection);
    }

    public override string GetHostUserName(Connection connection, bool resolving = true)
    {
        return ConnectionTypeManager.GetHostUserName(connection, resolving);
    }

    public override string GetHostWithPort(Connection connection)
    {
        return ConnectionTypeManager.GetHostWithPort(connection);
    }

    public override string[] GetMultiGroups(string groupName)
    {
        return GroupConnectionTypeManager.GetMultiGroups(groupName);
    }

    public override ConnectionSettingOverrideMode? GetOverrideMode(Connection connection)
    {
        return ConnectionOverrideManager.GetOverrideMode(connection);
    }

    public override string GetParameterValue(Connection connection)
    {
        return ConnectionTypeManager.GetParameterValue(connection);
    }

    /// <summary>
    /// The label is the port number formatted with int.ToString, for example port 3389 gives
    /// "3389"; there is no separate label logic, so it always agrees with GetHostPort.
    /// </summary>
    public override string GetPortLabel(Connection connection)
    {
        return ConnectionTypeManager.GetHostPort(connection).ToString();
    }

    public override DataPrivateKey GetPrivateKey(Connection connection, bool resolving = true)
    {
        return ConnectionTypeManager.GetPrivateKey(connection, resolving);
    }

    public override string GetTypeName(Connection connection)
    {
        return ConnectionTypeManager.GetTypeName(connection);
    }

    /// <summary>
    /// The overload is picked by the argument's static type at compile time, so a WebConnection
    /// typed as DataEntryConnection goes through this one.
    /// </summary>
    public override WebBrowserExtensionMode GetWebBrowserExtensionMode(DataEntryConnection dataEntryConnection)
    {
        return ConnectionTypeManager.GetWebBrowserExtensionMode(dataEntryConnection);
    }

    public override WebBrowserExtensionMode GetWebBrowserExtensionMode(WebConnection webConnection)
    {
        return ConnectionTypeManager.GetWebBrowserExtensionMode(webConnection);
    }

    /// <summary>
    /// The nullable result is passed through as is, so callers must handle null as well as true and
    /// false.
    /// </summary>
    public override bool? IsCrossDepartment(string groupName)
    {
        return GroupConnectionTypeManager.IsCrossDepartment(groupName);
    }

    public override bool IsLocalFavorite(Connection connection)
    {
        return FavoriteManager.IsLocalFavorite(connection);
    }

    public override bool IsSharedFavorite(Connection connection)
    {
        return FavoriteManager.IsSharedFavorite(connection);
    }

    public override void PrepareSessionToolCredentials(Connection connection, string originalConnectionID = "", SessionToolsPrepareCredentialsContext sessionToolsPrepareCredentialsContext = SessionToolsPrepareCredentialsContext.None)
    {
        // Forwards the original connection ID and context by name so their order cannot be mixed
        // up.
        SessionToolManager.PrepareCredentials(connection, originalConnectionID: originalConnectionID, sessionToolsPrepareCredentialsContext: sessionToolsPrepareCredentialsContext);
    }

    public override string ResolveHostIP(string host)
    {
        // The false argument is fixed here; the resolved address object is turned into text below.
        var ipAddress = PingManager.ResolveHostIP(host, false);

        // A null address, when the host does not resolve, becomes an empty string, so callers test
        // for empty text rather than null.
        return ipAddress != null ? ipAddress.ToString() : string.Empty;
    }

    public override void SetConnectionString(Connection connection, DataConnectionString connectionString)
    {
        ConnectionTypeManager.SetConnectionString(connection, connectionString);
    }

    public override void SetHost(Connection connection, string host)
    {
        ConnectionTypeManager.SetHost(connection, host);
    }

    public override void SetHostDomain(Connection connection, string domain)
    {
        ConnectionTypeManager.SetHostDomain(connection, domain);
    }

    public override void SetHostFull(Connection connection, string host)
    {
        ConnectionTypeManager.SetHostFull(connection, host);
    }

    /// <summary>
    /// The SecureString overload goes to ConnectionTypeManager, while the string overload below
    /// goes through Kernel.ConnectionTypeService, so a change to one path does not reach the other.
    /// </summary>
    public override bool SetHostPassword(Connection connection, SecureString password)
    {
        return ConnectionTypeManager.SetHostPassword(connection, password);
    }

    public override bool SetHostPassword(Connection connection, string password)
    {
        return Kernel.ConnectionTypeService.SetHostPassword(connection, password);
    }

    public override void SetHostPort(Connection connection, int port)
    {
        ConnectionTypeManager.SetHostPort(connection, port);
    }

    public override void SetHostUrl(Connection connection, string value)
    {
        ConnectionTypeManager.SetHostUrl(connection, value);
    }

    public override void SetHostUserName(Connection connection, string userName)
    {
        ConnectionTypeManager.SetHostUserName(connection, userName);
    }

    public override void SetHostWithPort(Connection connection, string host)
    {
        ConnectionTypeManager.SetHostWithPort(connection, host);
    }

    public override void SetPrivateKey(Connection connection, DataPrivateKey privateKey)
    {
        ConnectionTypeManager.SetPrivateKey(connection, privateKey);
    }

    /// <summary>
    /// Returns ConnectionManager's comparison result unchanged, so any sort using this service
    /// orders entries exactly as ConnectionManager does.
    /// </summary>
    public override int SortConnection(Connection x, Connection y)
    {
        return ConnectionManager.SortConnection(x, y);
    }

    /// <summary>
    /// Replaces the value of the named parameters in the connection string, following the rules of
    /// the given provider type, and returns the new string.
    /// </summary>
    public override string UpdateConnectionStringToNewValue(string connectionString, string[] paramNames, string newValue, ConnectionStringDataProviderType providerType)
    {
        return ConnectionStringManager.UpdateConnectionStringToNewValue(connectionString, paramNames, newValue, providerType);
    }
}
