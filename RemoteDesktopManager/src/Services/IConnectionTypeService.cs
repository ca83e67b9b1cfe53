/*
 * Declares the connection type service: given a Connection, or a ConnectionType paired with a
 * string subtype, it finds descriptors and connectors, answers which features a type supports, and
 * gets or sets the host, port, URL, domain, user name, password and private key of a connection.
 * Several queries come in both forms, so a caller holding only a type and subtype can ask without
 * building a Connection. Implementations must also satisfy the generic IBaseConnectionTypeService
 * over ConnectionType and ConnectionTypeDescriptor, the non-generic IBaseConnectionTypeService and
 * IService.
 */
using Daldevel.RemoteDesktopManager.Business;
using RemoteDesktopManager.AddOn;
using System.Security;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IConnectionTypeService : IBaseConnectionTypeService<ConnectionType, ConnectionTypeDescriptor>, IBaseConnectionTypeService, IService
    {
        void AfterConnect(Connection connection);
        bool CanLogOff(Connection connection);
        /// <summary>
        /// Takes only a type and subtype, so no Connection is needed to obtain an override object.
        /// </summary>
        BaseConnectionOverride CreateConnectionOverride(ConnectionType connectionType, string connectionSubType);
        ConnectionTypeDescriptor Find(Connection connection);
        ConnectionConnectorDescriptor FindConnector(ConnectionType connectionType, string connectionSubType);

        ConnectionRootType GetConnectionRootType(Connection connection);
        /// <summary>
        /// resolving defaults to true here and on GetHostDomain, GetHostUserName and GetPrivateKey,
        /// while GetHost takes resolve defaulting to false, so the two kinds of getter differ when
        /// the flag is omitted.
        /// </summary>
        DataConnectionString GetConnectionString(Connection connection, bool resolving = true);
        string GetDefaultOS(ConnectionType connectionType, string connectionSubType);
        int GetDefaultPort(Connection connection);
        BaseConnectionTypeDescriptor GetDescriptor(Connection connection);
        IConnectionTypeDescriptor[] GetDescriptors(ConnectionType type);
        string GetHost(Connection connection, bool resolve = false);
		/// <summary>
		/// The last two parameters default to null, so callers may pass only the connection, owner,
		/// destination and resolving flag.
		/// </summary>
		CredentialInfo GetHostCredentialInfo(Connection connection, Connection owner, CredentialRepositoryDestination destination, bool resolving = true, OpenConnectionParameter openConnectionParameters = null, CredentialResolveParameters resolveParameters = null);
        string GetHostDomain(Connection connection, bool resolving = true, ConnectionEngine engine = null);
		string GetHostExtended(Connection connection);
        string GetHostFull(Connection connection);
        bool GetHostHasPromptForCredentials(Connection connection);
        /// <summary>
        /// Unlike the other credential getters, resolution here is chosen by a
        /// CredentialResolveMode value, defaulting to CredentialResolveMode.CurrentUserContext,
        /// rather than by a bool.
        /// </summary>
        string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.CurrentUserContext);
        int GetHostPort(Connection connection);
        string GetHostUrl(Connection connection);
        string GetHostUrlMain(Connection connection);
        string GetHostUserName(Connection connection, bool resolving = true);
        string GetHostWithPort(Connection connection);
        string GetParameterValue(Connection connection);
        DataPrivateKey GetPrivateKey(Connection connection, bool resolving = true);
        string GetTypeID(Connection connection);
        string GetTypeID(ConnectionType connectionType, string connectionSubType);
        string GetTypeName(Connection connection);
        string GetUrl(Connection connection);
        WebBrowserExtensionMode GetWebBrowserExtensionMode(WebConnection webConnection);
        /// <summary>
        /// Overloaded on the concrete connection class, so the compiler picks the overload from the
        /// argument's static type; a value typed only as a base class binds to neither without a
        /// cast.
        /// </summary>
        WebBrowserExtensionMode GetWebBrowserExtensionMode(DataEntryConnection dataEntryConnection);
        bool IsOfType(Connection connection, IConnectionTypeDescriptor type);
        bool IsOfType(ConnectionType connectionType, Connection connection, IConnectionTypeDescriptor type);
        bool IsPlatformSupported(ConnectionType connectionType, string connectionSubType);
        bool IsSupported(Connection connection);
        bool IsSupported(ConnectionType type, string subType);
        bool PrepareCustomOpen(Connection connection);
        void SetHost(Connection connection, string host);
        void SetHostDomain(Connection connection, string domain);
        void SetHostFull(Connection connection, string host);
        bool SetHostPassword(Connection connection, string password);
        /// <summary>
        /// Both password setters return a bool the caller can check; this overload lets a password
        /// be handed over without first turning it into a plain string.
        /// </summary>
        bool SetHostPassword(Connection connection, SecureString password);
        void SetHostPort(Connection connection, int port);
        void SetHostUrl(Connection connection, string url);
        void SetHostUserName(Connection connection, string userName);
        void SetHostWithPort(Connection connection, string host);
        void SetPrivateKey(Connection connection, DataPrivateKey privateKey);
        bool SupportAttachedDocument(Connection connection);
        bool SupportBatchEdit(ConnectionType connectionType, string connectionSubType);
        bool SupportConnectionString(Connection connection);
        bool SupportConsole(ConnectionType connectionType, string connectionSubType);
        bool SupportEmbedded(Connection connection);
        /// <summary>
        /// subMode is a plain int, so the embedded and external checks for a type take a raw number
        /// rather than an enum value.
        /// </summary>
        bool SupportEmbedded(ConnectionType connectionType, string connectionSubType, int subMode);
        bool SupportExternal(Connection connection);
        bool SupportExternal(ConnectionType connectionType, string connectionSubType, int subMode);
        bool SupportFullScreen(ConnectionType connectionType, string connectionSubType);
        ConnectionLogCloseMode SupportLogCloseEmbedded(ConnectionType connectionType, string connectionSubType);
        ConnectionLogCloseMode SupportLogCloseExternal(ConnectionType connectionType, string connectionSubType);
        bool SupportLogOff(ConnectionType connectionType, string connectionSubType);
        bool SupportNavigateTo(Connection connection);
        bool SupportNoConsole(ConnectionType connectionType, string connectionSubType);
        bool SupportNoCredentialLogon(Connection[] connections);
        bool SupportNoCredentialLogon(ConnectionType connectionType, string connectionSubType);
        bool SupportOpen(ConnectionType connectionType, string connectionSubType);
        bool SupportReconnectEmbedded(ConnectionType connectionType, string connectionSubType);
        /// <summary>
        /// Takes a flag for external use instead of a subtype, so gateway support is asked per type
        /// and mode only.
        /// </summary>
        bool SupportSecureGatewayUsage(ConnectionType connectionType, bool isExternal);
        bool SupportSessionRecording(ConnectionType connectionType, string connectionSubType);
        bool SupportUserSettings(ConnectionType connectionType, string connectionSubType);
    }
}
