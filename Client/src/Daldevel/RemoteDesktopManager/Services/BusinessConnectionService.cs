/*
 * Adapts the business layer's abstract connection service to the client's static managers, so
 * every member forwards its arguments to one of those managers. Most host, credential, key and VPN
 * calls pass EngineCurrencyManager.CurrentEngine, while the close and connect hooks and the
 * connection and parent lookups pass EngineCurrencyManager.DataSourceEngine. Which engine a call
 * sees therefore depends on what EngineCurrencyManager holds at the moment of the call. The class
 * keeps no state of its own. Favorites, grouping, status, ping and connection-string work go to
 * managers that take no engine.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services;

/// <summary>
/// Business code works against BusinessConnectionServiceBase, and this override binds each of its
/// calls to the running client's managers.
/// </summary>
internal sealed class BusinessConnectionService : BusinessConnectionServiceBase
{
    /// <summary>
    /// The close hook runs against the data-source engine rather than the current engine, as do
    /// AfterConnect, both FindConnection overloads and FindParent.
    /// </summary>
    public override void AfterClose(Business.Connectors.Results.ConnectionResult connectionResult)
        => ConnectionTypeManager.AfterClose(EngineCurrencyManager.DataSourceEngine, connectionResult);

    public override void AfterConnect(Business.Connection connection)
        => ConnectionTypeManager.AfterConnect(EngineCurrencyManager.DataSourceEngine, connection);

    /// <summary>
    /// The nullable Guid overload and the string overload below both ask the data-source engine, so
    /// they search the same place.
    /// </summary>
    public override Business.Connection FindConnection(Guid? id)
        => EngineCurrencyManager.DataSourceEngine.FindConnection(id);

    public override Business.Connection FindConnection(string id)
        => EngineCurrencyManager.DataSourceEngine.FindConnection(id);

    /// <summary>
    /// The true flag goes as-is to the data-source engine's FindParent, and callers cannot change
    /// it.
    /// </summary>
    public override Business.Connection FindParent(Business.Connection connection)
        => EngineCurrencyManager.DataSourceEngine.FindParent(connection, true);

    /// <summary>
    /// VPN descriptors are looked up by application and subtype on the current engine, not on the
    /// data-source engine.
    /// </summary>
    public override Business.IVPNTypeDescriptor FindVPNTypeDescriptor(VPNApplication application, string applicationSubType)
        => VPNManager.Find(EngineCurrencyManager.CurrentEngine, application, applicationSubType);

    /// <summary>
    /// Status behavior is chosen from the connection alone, and no engine is passed.
    /// </summary>
    public override ConnectionStatusBehavior GetConnectionStatusBehavior(Business.Connection connection)
        => ConnectionStatusManager.GetConnectionStatusBehavior(connection);

    /// <summary>
    /// credentialConnectionID and destination go through unchanged, and resolution runs on the
    /// current engine through CredentialTypeManager.
    /// </summary>
    public override Business.CredentialInfo GetCredentialResolved(Business.Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination)
        => CredentialTypeManager.GetCredentialResolved(EngineCurrencyManager.CurrentEngine, connection, credentialConnectionID, destination);

    public override int GetDynamicPort(Business.Connection connection)
        => ConnectionTypeManager.GetDynamicPort(connection);

    /// <summary>
    /// The third argument is fixed at false here, whereas GetHostDomain and GetHostUserName let
    /// callers set their flag, which defaults to true.
    /// </summary>
    public override string GetHost(Business.Connection connection)
        => ConnectionTypeManager.GetHost(EngineCurrencyManager.CurrentEngine, connection, false);

    public override string GetHostDomain(Business.Connection connection, bool resolving = true)
        => ConnectionTypeManager.GetHostDomain(EngineCurrencyManager.CurrentEngine, connection, resolving);

    public override string GetHostExtended(Business.Connection connection)
        => ConnectionTypeManager.GetHostExtended(EngineCurrencyManager.CurrentEngine, connection);

    public override string GetHostFull(Business.Connection connection)
        => ConnectionTypeManager.GetHostFull(EngineCurrencyManager.CurrentEngine, connection);

    public override bool GetHostHasPromptForCredentials(Business.Connection connection)
        => ConnectionTypeManager.GetHostHasPromptForCredentials(EngineCurrencyManager.CurrentEngine, connection);

    /// <summary>
    /// Callers that omit the mode pass CredentialResolveMode.FullResolve to the manager.
    /// </summary>
    public override string GetHostPassword(Business.Connection connection, CredentialResolveMode resolving = CredentialResolveMode.FullResolve)
        => ConnectionTypeManager.GetHostPassword(EngineCurrencyManager.CurrentEngine, connection, resolving);

    public override int GetHostPort(Business.Connection connection)
        => ConnectionTypeManager.GetHostPort(EngineCurrencyManager.CurrentEngine, connection);

    public override string GetHostUrl(Business.Connection connection)
        => ConnectionTypeManager.GetHostUrl(EngineCurrencyManager.CurrentEngine, connection);
    public override string GetHostUrlMain(Business.Connection connection)
        => ConnectionTypeManager.GetHostUrlMain(EngineCurrencyManager.CurrentEngine, connection);

    public override string GetHostUserName(Business.Connection connection, bool resolving = true)
        => ConnectionTypeManager.GetHostUserName(EngineCurrencyManager.CurrentEngine, connection, resolving);

    public override string GetHostWithPort(Business.Connection connection)
        => ConnectionTypeManager.GetHostWithPort(EngineCurrencyManager.CurrentEngine, connection);

    public override string[] GetMultiGroups(string groupName)
        => GroupConnectionTypeManager.GetMultiGroups(groupName);

    /// <summary>
    /// Reads the user override from the current engine's Context, so CurrentEngine and its Context
    /// must be set. The nullable result is returned unchanged.
    /// </summary>
    public override Nullable<ConnectionSettingOverrideMode> GetOverrideMode(Business.Connection connection)
        => EngineCurrencyManager.CurrentEngine.Context.UserOverride.GetOverrideMode(connection);

    public override string GetParameterValue(Business.Connection connection)
        => ConnectionTypeManager.GetParameterValue(EngineCurrencyManager.CurrentEngine, connection);

    /// <summary>
    /// Formats the value from GetHostPort with ToString, so a port of 3389 gives the label "3389";
    /// there is no separate label lookup.
    /// </summary>
    public override string GetPortLabel(Business.Connection connection)
        => ConnectionTypeManager.GetHostPort(EngineCurrencyManager.CurrentEngine, connection).ToString();

    public override Business.DataPrivateKey GetPrivateKey(Business.Connection connection, bool resolving = true)
        => ConnectionTypeManager.GetPrivateKey(EngineCurrencyManager.CurrentEngine, connection, resolving);

    public override string GetTypeName(Business.Connection connection)
        => ConnectionTypeManager.GetTypeName(EngineCurrencyManager.CurrentEngine, connection);
    /// <summary>
    /// The two overloads reach the matching manager overload by static type, one for a
    /// DataEntryConnection and one for a WebConnection.
    /// </summary>
    public override WebBrowserExtensionMode GetWebBrowserExtensionMode(Business.DataEntryConnection dataEntryConnection)
        => ConnectionTypeManager.GetWebBrowserExtensionMode(EngineCurrencyManager.CurrentEngine, dataEntryConnection);

    public override WebBrowserExtensionMode GetWebBrowserExtensionMode(Business.WebConnection webConnection)
        => ConnectionTypeManager.GetWebBrowserExtensionMode(EngineCurrencyManager.CurrentEngine, webConnection);

    /// <summary>
    /// The nullable result from the group manager is passed through unchanged, null included.
    /// </summary>
    public override bool? IsCrossDepartment(string groupName)
        => GroupConnectionTypeManager.IsCrossDepartment(groupName);

    /// <summary>
    /// Favorite checks need no engine. FavoriteManager answers the local and shared questions
    /// separately, through this method and IsSharedFavorite.
    /// </summary>
    public override bool IsLocalFavorite(Business.Connection connection)
        => FavoriteManager.IsLocalFavorite(connection);

    public override bool IsSharedFavorite(Business.Connection connection)
        => FavoriteManager.IsSharedFavorite(connection);

    /// <summary>
    /// Prepares credentials for session tools on the current engine. The two unnamed arguments are
    /// passed as their types' default values, originalConnectionID defaults to an empty string, and
    /// the context defaults to Unspecified.
    /// </summary>
    public override void PrepareSessionToolCredentials(Business.Connection connection, string originalConnectionID = "", SessionToolsPrepareCredentialsContext sessionToolsPrepareCredentialsContext = SessionToolsPrepareCredentialsContext.Unspecified)
    {
        var cp = new Business.CredentialResolveParameters(){ApplicationContext = PamAvailableApplicationContext.SessionTools };
        SessionToolManager.PrepareCredentials(EngineCurrencyManager.CurrentEngine, connection, default, default, originalConnectionID, sessionToolsPrepareCredentialsContext);
    }

    /// <summary>
    /// A null result from PingManager becomes string.Empty; otherwise the caller gets the address's
    /// ToString text.
    /// </summary>
    public override string ResolveHostIP(string host)
        => PingManager.ResolveHostIP(host, false)?.ToString() ?? string.Empty;

    /// <summary>
    /// The setters from here down all write through the current engine, and this class caches
    /// nothing, so a later getter reads whatever the manager stored.
    /// </summary>
    public override void SetConnectionString(Business.Connection connection, Business.DataConnectionString connectionString)
        => ConnectionTypeManager.SetConnectionString(EngineCurrencyManager.CurrentEngine, connection, connectionString);

    public override void SetHost(Business.Connection connection, string host)
        => ConnectionTypeManager.SetHost(EngineCurrencyManager.CurrentEngine, connection, host);

    public override void SetHostDomain(Business.Connection connection, string domain)
        => ConnectionTypeManager.SetHostDomain(EngineCurrencyManager.CurrentEngine, connection, domain);

    public override void SetHostFull(Business.Connection connection, string host)
        => ConnectionTypeManager.SetHostFull(EngineCurrencyManager.CurrentEngine, connection, host);

    /// <summary>
    /// The SecureString and plain string overloads both return the manager's bool result unchanged.
    /// </summary>
    public override bool SetHostPassword(Business.Connection connection, System.Security.SecureString password)
        => ConnectionTypeManager.SetHostPassword(EngineCurrencyManager.CurrentEngine, connection, password);

    public override bool SetHostPassword(Business.Connection connection, string password)
        => ConnectionTypeManager.SetHostPassword(EngineCurrencyManager.CurrentEngine, connection, password);

    public override void SetHostPort(Business.Connection connection, int port)
        => ConnectionTypeManager.SetHostPort(EngineCurrencyManager.CurrentEngine, connection, port);

    public override void SetHostUrl(Business.Connection connection, string value)
        => ConnectionTypeManager.SetHostUrl(EngineCurrencyManager.CurrentEngine, connection, value);

    public override void SetHostUserName(Business.Connection connection, string userName)
        => ConnectionTypeManager.SetHostUserName(EngineCurrencyManager.CurrentEngine, connection, userName);

    public override void SetHostWithPort(Business.Connection connection, string host)
        => ConnectionTypeManager.SetHostWithPort(EngineCurrencyManager.CurrentEngine, connection, host);

    public override void SetPrivateKey(Business.Connection connection, Business.DataPrivateKey privateKey)
        => ConnectionTypeManager.SetPrivateKey(EngineCurrencyManager.CurrentEngine, connection, privateKey);

    /// <summary>
    /// Returns the manager's comparison value for two connections, with the current engine passed
    /// in.
    /// </summary>
    public override int SortConnection(Business.Connection x, Business.Connection y)
        => ConnectionManager.SortConnection(EngineCurrencyManager.CurrentEngine, x, y);

    /// <summary>
    /// No engine is involved; all four arguments go to ConnectionStringManager as given.
    /// </summary>
    public override string UpdateConnectionStringToNewValue(string connectionString, string[] paramNames, string newValue, ConnectionStringDataProviderType providerType)
        => ConnectionStringManager.UpdateConnectionStringToNewValue(connectionString, paramNames, newValue, providerType);
}
