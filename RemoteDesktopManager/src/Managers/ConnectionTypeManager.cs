/*
 * Gives the rest of the program static access to what each connection kind supports and to an
 * entry's host, port, credentials and type identity, mostly by handing each call to the kernel's
 * ConnectionTypeService. Type-based lookups take a connection type plus a subtype string, and
 * entry-based ones take the Connection itself. SupportBatchEdit, SupportCredentials and
 * SupportHostRepository go through Find and read one flag from the descriptor it returns.
 * GetDynamicPort is the only member that reads the entry directly rather than asking the service.
 * The class holds no state of its own.
 */
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class ConnectionTypeManager
    {
        /// <summary>
        /// The array is fetched from the service on every access, so callers get whatever the
        /// service holds at that moment.
        /// </summary>
        internal static ConnectionTypeDescriptor[] Descriptors => ConnectionTypeService.Descriptors;

        /// <summary>
        /// Asks about one particular entry. SupportLogOff below asks only by type and subtype.
        /// </summary>
        internal static bool CanLogOff(Connection connection)
        {
            return ConnectionTypeService.CanLogOff(connection);
        }

        /// <summary>
        /// Entry-based lookup. The type-and-subtype overload below is the one the flag checks use.
        /// </summary>
        internal static ConnectionTypeDescriptor Find(Connection connection)
        {
            return ConnectionTypeService.Find(connection);
        }

        internal static ConnectionTypeDescriptor Find(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeService.Find(connectionType, connectionSubType);
        }

        internal static bool SupportBatchEdit(ConnectionType connectionType, string connectionSubType)
        {
            // When Find returns null for an unknown type and subtype pair, ?. yields null and ??
            // turns it into false. A known descriptor's own SupportBatchEdit value is returned as
            // it is.
            return Find(connectionType, connectionSubType)?.SupportBatchEdit ?? false;
        }

        internal static bool SupportCredentials(ConnectionType connectionType, string connectionSubType)
        {
            // Same null-to-false rule as SupportBatchEdit: no descriptor means no credential
            // support.
            return Find(connectionType, connectionSubType)?.SupportCredentials ?? false;
        }

        internal static ConnectionConnectorDescriptor FindConnector(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeService.FindConnector(connectionType, connectionSubType);
        }

        /// <summary>
        /// resolving defaults to true and reaches the service unchanged. Pass false to ask without
        /// resolving.
        /// </summary>
        internal static DataConnectionString GetConnectionString(Connection connection,bool resolving = true)
        {
            return ConnectionTypeService.GetConnectionString(connection, resolving);
        }

        /// <summary>
        /// Gives the kind's default port as the service reports it. For the local port a running
        /// entry's VPN opened, see GetDynamicPort.
        /// </summary>
        internal static int GetDefaultPort(Connection connection)
        {
            return ConnectionTypeService.GetDefaultPort(connection);
        }

        /// <summary>
        /// Whether the type and subtype take their host from the host repository (an unknown type
        /// does not).
        /// </summary>
        internal static bool SupportHostRepository(ConnectionType connectionType, string connectionSubType)
        {
            return Find(connectionType, connectionSubType)?.SupportHostRepository ?? false;
        }

        /// <summary>
        /// Needs no entry, only its type and subtype.
        /// </summary>
        internal static string GetDefaultOS(ConnectionType connectionType,string connectionSubType)
        {
            return ConnectionTypeService.GetDefaultOS(connectionType, connectionSubType);
        }

        /// <summary>The front end's engine-first form: the kind's descriptor is the same for every engine.</summary>
        internal static BaseConnectionTypeDescriptor GetDescriptor(ConnectionEngine engine, Connection connection) => GetDescriptor(connection);

        internal static BaseConnectionTypeDescriptor GetDescriptor(Connection connection)
        {
            return ConnectionTypeService.GetDescriptor(connection);
        }

        /// <summary>
        /// Unlike the credential getters below, resolve defaults to false here, so a plain GetHost
        /// call asks the service without resolving.
        /// </summary>
        internal static string GetHost(Connection connection, bool resolve = false, ConnectionEngine engine = null)
        {
            return ConnectionTypeService.GetHost(connection, resolve);
        }

        /// <summary>
        /// All six arguments are passed on in order. owner and destination have no defaults, so
        /// every caller must supply them, while the two parameter objects may stay null.
        /// </summary>
        internal static CredentialInfo GetHostCredentialInfo(
            Connection connection, 
            Connection owner, 
            CredentialRepositoryDestination destination,
            bool resolving = true, 
            OpenConnectionParameter openConnectionParameters = null, 
            CredentialResolveParameters resolveParameters = null)
        {
            return ConnectionTypeService.GetHostCredentialInfo(connection, owner, destination,resolving, openConnectionParameters, resolveParameters);
        }

        /// <summary>
        /// Here the engine argument is handed to the service together with the connection and the
        /// resolving flag.
        /// </summary>
        internal static string GetHostDomain(Connection connection, bool resolving = true, ConnectionEngine engine = null)
        {
            return ConnectionTypeService.GetHostDomain(connection, resolving, engine);
        }

        internal static bool GetHostHasPromptForCredentials(Connection connection)
        {
            return ConnectionTypeService.GetHostHasPromptForCredentials(connection);
        }

        /// <summary>
        /// Resolution is chosen by a CredentialResolveMode instead of a bool, and defaults to
        /// Resolve.
        /// </summary>
        internal static string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Resolve, ConnectionEngine engine = null)
        {
            return ConnectionTypeService.GetHostPassword(connection, resolving);
        }

        /// <summary>
        /// resolving defaults to true, as in GetHostDomain.
        /// </summary>
        internal static string GetHostUserName(Connection connection, bool resolving = true, ConnectionEngine engine = null)
        {
            return ConnectionTypeService.GetHostUserName(connection, resolving);
        }

        internal static string GetHostWithPort(Connection connection)
        {
            return ConnectionTypeService.GetHostWithPort(connection);
        }

        /// <summary>
        /// resolving defaults to true. SetPrivateKey below stores a key through the same service.
        /// </summary>
        internal static DataPrivateKey GetPrivateKey(Connection connection, bool resolving = true)
        {
            return ConnectionTypeService.GetPrivateKey(connection, resolving);
        }

        /// <summary>
        /// An entry's type ID and one built from a type and subtype pair both come from the
        /// service. The second form needs no entry.
        /// </summary>
        internal static string GetTypeID(Connection connection)
        {
            return ConnectionTypeService.GetTypeID(connection);
        }
        internal static string GetTypeID(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeService.GetTypeID(connectionType, connectionSubType);
        }

        internal static string GetTypeName(Connection connection)
        {
            return ConnectionTypeService.GetTypeName(connection);
        }

        internal static string GetUrl(Connection connection)
        {
            return ConnectionTypeService.GetUrl(connection);
        }

        /// <summary>
        /// Which of the two overloads runs is chosen at compile time by the argument's static type,
        /// WebConnection or DataEntryConnection.
        /// </summary>
        internal static WebBrowserExtensionMode GetWebBrowserExtensionMode(WebConnection webConnection)
        {
            return ConnectionTypeService.GetWebBrowserExtensionMode(webConnection);
        }

        internal static WebBrowserExtensionMode GetWebBrowserExtensionMode(DataEntryConnection dataEntryConnection)
        {
            return ConnectionTypeService.GetWebBrowserExtensionMode(dataEntryConnection);
        }

        internal static bool IsPlatformSupported(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeService.IsPlatformSupported(connectionType, connectionSubType);
        }

        internal static bool PrepareCustomOpen(Connection connection)
        {
            return ConnectionTypeService.PrepareCustomOpen(connection);
        }

        /// <summary>
        /// Each setter hands its value to the service unchanged and is the counterpart of the
        /// matching Get method above.
        /// </summary>
        internal static void SetHostDomain(Connection connection, string domain)
        {
            ConnectionTypeService.SetHostDomain(connection, domain);
        }

        internal static void SetHostPassword(Connection connection, string password)
        {
            ConnectionTypeService.SetHostPassword(connection, password);
        }

        internal static void SetHostUserName(Connection connection, string userName)
        {
            ConnectionTypeService.SetHostUserName(connection, userName);
        }

        internal static void SetPrivateKey(Connection connection,DataPrivateKey privateKey)
        {
            ConnectionTypeService.SetPrivateKey(connection, privateKey);
        }

        internal static bool SupportAttachedDocument(Connection connection)
        {
            return ConnectionTypeService.SupportAttachedDocument(connection);
        }

        /// <summary>
        /// Embedded and external sessions each get their own log-close mode, looked up by type and
        /// subtype.
        /// </summary>
        internal static ConnectionLogCloseMode SupportLogCloseEmbedded(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeService.SupportLogCloseEmbedded(connectionType, connectionSubType);
        }

        internal static ConnectionLogCloseMode SupportLogCloseExternal(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeService.SupportLogCloseExternal(connectionType, connectionSubType);
        }

        internal static bool SupportLogOff(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeService.SupportLogOff(connectionType, connectionSubType);
        }

        internal static bool SupportNavigateTo(Connection connection)
        {
            return ConnectionTypeService.SupportNavigateTo(connection);
        }

        /// <summary>
        /// The Support methods from here down pass type and subtype straight to the service. Unlike
        /// the flag checks that go through Find, they have no null-to-false fallback of their own.
        /// </summary>
        internal static bool SupportOpen(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeService.SupportOpen(connectionType, connectionSubType);
        }

        internal static bool SupportSessionRecording(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeService.SupportSessionRecording(connectionType, connectionSubType);
        }

        internal static bool SupportFullScreen(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeService.SupportFullScreen(connectionType, connectionSubType);
        }

        internal static bool SupportNoConsole(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeService.SupportNoConsole(connectionType, connectionSubType);
        }

        /// <summary>
        /// The local port the entry's VPN opened for it while it runs (0 when none).
        /// </summary>
        internal static int GetDynamicPort(Connection connection)
        {
            // The ?. and ?? 0 make a null entry answer 0 instead of throwing.
            return connection?.DynamicPort ?? 0;
        }

    }
}
