using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using RemoteDesktopManager.AddOn;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The session kinds Kernel hands out: every ConnectionTypeDescriptor of the core and of this program (as
    /// ConnectorFactory finds the connectors), each with its connector descriptor (the class named after it, else
    /// the plain one). An entry's host, credentials and port are read and written through its kind's descriptor;
    /// the other kinds of entry (data entries, credentials, folders, documents, contacts, tools) go to their own
    /// registries. It calls ConnectionTypeManager nowhere (that manager hands on to it).
    /// </summary>
    public class ConnectionTypeService : IConnectionTypeService
    {
        private ConnectionTypeDescriptor[] descriptors;
        private Dictionary<ConnectionTypeDescriptor, ConnectionConnectorDescriptor> connectors;

        public string ServiceName => "ConnectionTypeService";

        public ConnectionTypeDescriptor[] Descriptors => descriptors ??= DescriptorLoader.CreateAll<ConnectionTypeDescriptor>();

        IConnectionTypeDescriptor[] IBaseConnectionTypeService.Descriptors => Descriptors;

        public void AfterConnect(Connection connection)
        {
            if (connection != null)
            {
                FindConnector(connection.ConnectionType, connection.ConnectionSubType)?.AfterConnect(connection);
            }
        }

        public bool CanLogOff(Connection connection) => connection != null && SupportLogOff(connection.ConnectionType, connection.ConnectionSubType);

        /// <summary>
        /// A user's own settings for an entry start empty; ConnectionOverrideManager fills and saves them.
        /// </summary>
        public BaseConnectionOverride CreateConnectionOverride(ConnectionType connectionType, string connectionSubType) => new BaseConnectionOverride();

        public ConnectionTypeDescriptor Find(ConnectionType connectionType, string connectionSubType)
        {
            return Descriptors.FirstOrDefault(d => d.IsOfType(connectionType, connectionSubType));
        }

        public ConnectionTypeDescriptor Find(Connection connection) => connection == null ? null : Find(connection.ConnectionType, connection.ConnectionSubType);

        /// <summary>
        /// The kind's connector descriptor, made once per kind: the core's XxxConnectionConnectorDescriptor beside
        /// XxxConnectionTypeDescriptor, or the plain one, which picks the connector by the embedded flag.
        /// </summary>
        public ConnectionConnectorDescriptor FindConnector(ConnectionType connectionType, string connectionSubType)
        {
            var descriptor = Find(connectionType, connectionSubType);
            if (descriptor == null)
            {
                return null;
            }

            lock (this)
            {
                connectors ??= new Dictionary<ConnectionTypeDescriptor, ConnectionConnectorDescriptor>();
                if (!connectors.TryGetValue(descriptor, out var connector))
                {
                    var name = descriptor.GetType().Name.Replace("TypeDescriptor", "ConnectorDescriptor");
                    var type = DescriptorLoader.Types<ConnectionConnectorDescriptor>().FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
                    connector = type == null ? new ConnectionConnectorDescriptor() : (ConnectionConnectorDescriptor)Activator.CreateInstance(type);
                    connector.Descriptor = descriptor;
                    connectors[descriptor] = connector;
                }

                return connector;
            }
        }

        public ConnectionRootType GetConnectionRootType(Connection connection)
        {
            switch (connection?.ConnectionType)
            {
                case ConnectionType.Credential:
                    return ConnectionRootType.Credentials;
                case ConnectionType.SessionTool:
                case ConnectionType.Script:
                    return ConnectionRootType.SessionTools;
                default:
                    return ConnectionRootType.Sessions;
            }
        }

        /// <summary>
        /// A credential's or a folder's connection string, else the one the kind keeps; with resolving, its variables
        /// are replaced.
        /// </summary>
        public DataConnectionString GetConnectionString(Connection connection, bool resolving = true)
        {
            if (connection == null)
            {
                return null;
            }

            var connectionString = connection.ConnectionType == ConnectionType.Credential
                ? CredentialTypeManager.GetConnectionString(connection)
                : Find(connection)?.GetConnectionString(connection);
            if (resolving && connectionString != null)
            {
                connectionString.ConnectionString = VariableManager.ReplaceVariables(connectionString.ConnectionString, connection);
            }

            return connectionString;
        }

        public string GetDefaultOS(ConnectionType connectionType, string connectionSubType) => Find(connectionType, connectionSubType)?.DefaultOS;

        public int GetDefaultPort(Connection connection) => Find(connection)?.GetDefaultPort(connection) ?? 0;

        /// <summary>
        /// The entry's descriptor in its own registry: data entries by their common type, credentials by their
        /// resolver type, folders, documents, contacts and tools by theirs; other entries are session kinds.
        /// </summary>
        public BaseConnectionTypeDescriptor GetDescriptor(Connection connection)
        {
            switch (connection?.ConnectionType)
            {
                case null:
                    return null;
                case ConnectionType.DataEntry:
                    return Kernel.DataEntryConnectionTypeService.Find(connection.DataEntry.CommonConnectionType(), connection.DataEntry.CommonConnectionSubType());
                case ConnectionType.Credential:
                    return CredentialTypeManager.Find(connection.Credentials.CredentialType, connection.Credentials.ConnectionSubType);
                case ConnectionType.Group:
                    return (BaseConnectionTypeDescriptor)GroupConnectionTypeManager.Find(connection.GroupDetails.GroupType, connection.GroupDetails.ConnectionSubType) ?? Find(connection);
                case ConnectionType.Document:
                    return Kernel.DocumentTypeService.Find(connection.Document.DocumentType, connection.Document.ConnectionSubType);
                case ConnectionType.Contact:
                    return Kernel.ContactTypeService.Find(connection.MetaInformation.ContactType, connection.MetaInformation.ConnectionSubType);
                case ConnectionType.SessionTool:
                case ConnectionType.Script:
                    return Kernel.SessionToolTypeService.Find(connection.Tools.ConnectionType, connection.Tools.ConnectionSubType);
                default:
                    return Find(connection);
            }
        }

        /// <summary>
        /// The kinds under one entry type: the registry of that type where it has one, else the session kinds of it.
        /// </summary>
        public IConnectionTypeDescriptor[] GetDescriptors(ConnectionType type)
        {
            switch (type)
            {
                case ConnectionType.DataEntry:
                    return Kernel.DataEntryConnectionTypeService.Descriptors.ToArray<IConnectionTypeDescriptor>();
                case ConnectionType.Credential:
                    return CredentialTypeManager.Descriptors.ToArray<IConnectionTypeDescriptor>();
                case ConnectionType.Group:
                    return GroupConnectionTypeManager.Descriptors.ToArray<IConnectionTypeDescriptor>();
                case ConnectionType.Document:
                    return Kernel.DocumentTypeService.Descriptors.ToArray<IConnectionTypeDescriptor>();
                case ConnectionType.Contact:
                    return Kernel.ContactTypeService.Descriptors.ToArray<IConnectionTypeDescriptor>();
                case ConnectionType.SessionTool:
                case ConnectionType.Script:
                    return Kernel.SessionToolTypeService.Descriptors.ToArray<IConnectionTypeDescriptor>();
                case ConnectionType.VPN:
                    return Kernel.VPNService.Descriptors.ToArray<IConnectionTypeDescriptor>();
                default:
                    return Descriptors.Where(d => d.ConnectionType == type).ToArray<IConnectionTypeDescriptor>();
            }
        }

        /// <summary>
        /// A data entry's host is the data entry service's; another entry's is its kind's, with its variables
        /// replaced when resolve is set.
        /// </summary>
        public string GetHost(Connection connection, bool resolve = false)
        {
            if (connection?.ConnectionType == ConnectionType.DataEntry)
            {
                return Kernel.DataEntryConnectionTypeService.GetHost(connection, resolve);
            }

            return Resolve(Find(connection)?.GetHost(connection) ?? connection?.Url, resolve, connection);
        }

        /// <summary>
        /// The entry's own user name, domain and password as its kind keeps them (ConnectionManager.ExtractCredentials
        /// prepares the entry, its linked credentials applied, before it asks).
        /// </summary>
        public CredentialInfo GetHostCredentialInfo(Connection connection, Connection owner, CredentialRepositoryDestination destination, bool resolving = true, OpenConnectionParameter openConnectionParameters = null, CredentialResolveParameters resolveParameters = null)
        {
            var info = new CredentialInfo();
            if (connection == null)
            {
                return info;
            }

            info.UserName = GetHostUserName(connection, resolving);
            info.Domain = GetHostDomain(connection, resolving);
            info.Password = GetHostPassword(connection, CredentialTypeManager.ToCredentialResolveMode(resolving));
            return info;
        }

        /// <summary>
        /// A data entry's domain and a credential's are their own fields (ConnectionBusinessHelper); another entry's
        /// is its kind's.
        /// </summary>
        public string GetHostDomain(Connection connection, bool resolving = true, ConnectionEngine engine = null)
        {
            var domain = connection?.ConnectionType switch
            {
                ConnectionType.DataEntry => ConnectionBusinessHelper.GetDataEntryHostDomain(connection),
                ConnectionType.Credential => connection.Credentials.Domain,
                _ => Find(connection)?.GetHostDomain(connection) ?? connection?.Domain,
            };
            return Resolve(domain, resolving, connection);
        }

        /// <summary>
        /// The host with its port, then the entry's alternate hosts when it has any (the filters search both).
        /// </summary>
        public string GetHostExtended(Connection connection)
        {
            var host = GetHostWithPort(connection);
            var alternate = connection?.AlternateHosts;
            return string.IsNullOrEmpty(alternate) ? host : $"{host} {alternate}";
        }

        public string GetHostFull(Connection connection) => Find(connection)?.GetHostFull(connection) ?? connection?.Url;

        /// <summary>
        /// A credential entry prompts when its resolver does; another entry when it is set to prompt for credentials.
        /// </summary>
        public bool GetHostHasPromptForCredentials(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            if (connection.ConnectionType == ConnectionType.Credential)
            {
                return CredentialTypeManager.GetResolver(connection.Credentials)?.HasPromptForCredentials(connection) ?? false;
            }

            return connection.PromptCredentials;
        }

        public string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.CurrentUserContext)
        {
            switch (connection?.ConnectionType)
            {
                case null:
                    return null;
                case ConnectionType.DataEntry:
                    return ConnectionBusinessHelper.GetDataEntryHostPassword(connection);
                case ConnectionType.Credential:
                    return ConnectionBusinessHelper.GetCredentialHostPassword(connection);
                default:
                    return Find(connection)?.GetHostPassword(connection, resolving) ?? string.Empty;
            }
        }

        public int GetHostPort(Connection connection) => Find(connection)?.GetHostPort(connection) ?? 0;

        public string GetHostUrl(Connection connection) => Find(connection)?.GetHostUrl(connection) ?? connection?.Url;

        public string GetHostUrlMain(Connection connection) => Find(connection)?.GetHostUrlMain(connection) ?? connection?.Url;

        public string GetHostUserName(Connection connection, bool resolving = true)
        {
            var userName = connection?.ConnectionType switch
            {
                ConnectionType.DataEntry => ConnectionBusinessHelper.GetDataEntryHostUserName(connection),
                ConnectionType.Credential => connection.Credentials.UserName,
                _ => Find(connection)?.GetHostUserName(connection) ?? connection?.UserName,
            };
            return Resolve(userName, resolving, connection);
        }

        public string GetHostWithPort(Connection connection) => Find(connection)?.GetHostWithPort(connection) ?? connection?.Url;

        public string GetParameterValue(Connection connection) => Find(connection)?.GetParameter(connection) ?? connection?.Url;

        public DataPrivateKey GetPrivateKey(Connection connection, bool resolving = true) => Find(connection)?.GetPrivateKey(connection);

        public string GetTypeID(Connection connection) => connection == null ? string.Empty : GetTypeID(connection.ConnectionType, connection.ConnectionSubType);

        /// <summary>
        /// The kind's name followed by its subtype, as the other registries build theirs (GroupConnectionTypeManager,
        /// CredentialTypeManager): RDPConfigured, or WebBrowserChrome.
        /// </summary>
        public string GetTypeID(ConnectionType connectionType, string connectionSubType)
            => string.IsNullOrEmpty(connectionSubType) ? connectionType.ToString() : connectionType + connectionSubType;

        public string GetTypeName(Connection connection)
        {
            if (connection == null)
            {
                return string.Empty;
            }

            return GetDescriptor(connection)?.TypeName(connection) ?? connection.ConnectionType.ToString();
        }

        public string GetUrl(Connection connection) => Find(connection)?.GetUrl(connection) ?? connection?.Url;

        public WebBrowserExtensionMode GetWebBrowserExtensionMode(WebConnection webConnection)
            => webConnection != null && webConnection.EnableWebBrowserExtension ? WebBrowserExtensionMode.Enabled : WebBrowserExtensionMode.Disabled;

        public WebBrowserExtensionMode GetWebBrowserExtensionMode(DataEntryConnection dataEntryConnection)
            => dataEntryConnection != null && dataEntryConnection.EnableWebBrowserExtension ? WebBrowserExtensionMode.Enabled : WebBrowserExtensionMode.Disabled;

        public bool IsOfType(Connection connection, IConnectionTypeDescriptor type)
            => connection != null && IsOfType(connection.ConnectionType, connection, type);

        public bool IsOfType(ConnectionType connectionType, Connection connection, IConnectionTypeDescriptor type)
            => connection != null && type != null && type.IsOfType(connectionType, connection.ConnectionSubType);

        /// <summary>
        /// Whether this build holds the kind.
        /// </summary>
        public bool IsPlatformSupported(ConnectionType connectionType, string connectionSubType) => Find(connectionType, connectionSubType) != null;

        public bool IsSupported(Connection connection) => GetDescriptor(connection)?.IsSupported ?? false;

        public bool IsSupported(ConnectionType type, string subType) => Find(type, subType)?.IsSupported ?? false;

        public bool PrepareCustomOpen(Connection connection) => Find(connection)?.PrepareCustomOpen(connection) ?? false;

        public void SetHost(Connection connection, string host) => Set(connection, d => d.SetHost(connection, host), () => connection.Url = host);

        public void SetHostDomain(Connection connection, string domain) => Set(connection, d => d.SetHostDomain(connection, domain), () => connection.Domain = domain);

        public void SetHostFull(Connection connection, string host) => Set(connection, d => d.SetHostFull(connection, host), () => connection.Url = host);

        public bool SetHostPassword(Connection connection, string password) => connection != null && (Find(connection)?.SetHostPassword(connection, password) ?? false);

        public bool SetHostPassword(Connection connection, SecureString password) => SetHostPassword(connection, StringUtils.SecureStringToString(password));

        public void SetHostPort(Connection connection, int port) => Set(connection, d => d.SetHostPort(connection, port), null);

        public void SetHostUrl(Connection connection, string url) => Set(connection, d => d.SetHost(connection, url), () => connection.Url = url);

        public void SetHostUserName(Connection connection, string userName) => Set(connection, d => d.SetHostUserName(connection, userName), () => connection.UserName = userName);

        public void SetHostWithPort(Connection connection, string host) => Set(connection, d => d.SetHostWithPort(connection, host), () => connection.Url = host);

        public void SetPrivateKey(Connection connection, DataPrivateKey privateKey) => Set(connection, d => d.SetPrivateKey(connection, privateKey), null);

        /// <summary>
        /// A document kept as the entry's private attachment.
        /// </summary>
        public bool SupportAttachedDocument(Connection connection)
            => connection?.ConnectionType == ConnectionType.Document && connection.Document.DocumentDataMode == DocumentDataMode.EmbeddedInAttachment;

        public bool SupportBatchEdit(ConnectionType connectionType, string connectionSubType) => Find(connectionType, connectionSubType)?.SupportBatchEdit ?? false;

        public bool SupportConnectionString(Connection connection) => GetConnectionString(connection, false) != null;

        public bool SupportConsole(ConnectionType connectionType, string connectionSubType) => Find(connectionType, connectionSubType)?.SupportConsole ?? false;

        public bool SupportEmbedded(Connection connection) => connection != null && SupportEmbedded(connection.ConnectionType, connection.ConnectionSubType, connection.SubMode);

        public bool SupportEmbedded(ConnectionType connectionType, string connectionSubType, int subMode)
            => Find(connectionType, connectionSubType)?.SupportEmbeddedInSubMode(subMode) ?? false;

        public bool SupportExternal(Connection connection) => connection != null && SupportExternal(connection.ConnectionType, connection.ConnectionSubType, connection.SubMode);

        public bool SupportExternal(ConnectionType connectionType, string connectionSubType, int subMode)
            => Find(connectionType, connectionSubType)?.SupportExternalInSubMode(subMode) ?? false;

        public bool SupportFullScreen(ConnectionType connectionType, string connectionSubType) => Find(connectionType, connectionSubType)?.SupportFullscreen ?? false;

        public ConnectionLogCloseMode SupportLogCloseEmbedded(ConnectionType connectionType, string connectionSubType)
            => Find(connectionType, connectionSubType)?.SupportLogCloseEmbedded ?? default;

        public ConnectionLogCloseMode SupportLogCloseExternal(ConnectionType connectionType, string connectionSubType)
            => Find(connectionType, connectionSubType)?.SupportLogCloseExternal ?? default;

        public bool SupportLogOff(ConnectionType connectionType, string connectionSubType) => Find(connectionType, connectionSubType)?.SupportLogoff ?? false;

        public bool SupportNavigateTo(Connection connection) => Find(connection)?.SupportNavigateTo ?? false;

        public bool SupportNoConsole(ConnectionType connectionType, string connectionSubType) => Find(connectionType, connectionSubType)?.SupportNoConsole ?? false;

        /// <summary>
        /// True when every entry of the selection logs on without credentials.
        /// </summary>
        public bool SupportNoCredentialLogon(Connection[] connections)
            => connections != null && connections.Length > 0 && connections.All(c => c != null && SupportNoCredentialLogon(c.ConnectionType, c.ConnectionSubType));

        public bool SupportNoCredentialLogon(ConnectionType connectionType, string connectionSubType) => Find(connectionType, connectionSubType)?.SupportNoCredentialLogon ?? false;

        public bool SupportOpen(ConnectionType connectionType, string connectionSubType) => Find(connectionType, connectionSubType)?.SupportOpen ?? false;

        public bool SupportReconnectEmbedded(ConnectionType connectionType, string connectionSubType) => Find(connectionType, connectionSubType)?.SupportReconnectEmbedded ?? false;

        /// <summary>
        /// This version's kinds hold no secure gateway flag (no descriptor says which kinds a gateway carries), so
        /// no kind is opened over one.
        /// </summary>
        public bool SupportSecureGatewayUsage(ConnectionType connectionType, bool isExternal) => false;

        public bool SupportSessionRecording(ConnectionType connectionType, string connectionSubType) => Find(connectionType, connectionSubType)?.SupportSessionRecording ?? false;

        /// <summary>
        /// A user's own settings for an entry are its overrides: the kinds that take overrides.
        /// </summary>
        public bool SupportUserSettings(ConnectionType connectionType, string connectionSubType) => Find(connectionType, connectionSubType)?.SupportConnectionOverrides ?? false;

        private static string Resolve(string value, bool resolve, Connection connection)
            => resolve && connection != null ? VariableManager.ReplaceVariables(value, connection) : value;

        private void Set(Connection connection, Action<ConnectionTypeDescriptor> set, Action setOnEntry)
        {
            if (connection == null)
            {
                return;
            }

            var descriptor = Find(connection);
            if (descriptor != null)
            {
                set(descriptor);
            }
            else
            {
                setOnEntry?.Invoke();
            }
        }
    }

    /// <summary>
    /// The kinds of one family (connection, data entry, tool, sync, data source) as the program lists them: one
    /// instance of each concrete class of the family with a constructor taking nothing, in the core and in this
    /// program, in name order.
    /// </summary>
    internal static class DescriptorLoader
    {
        private static Type[] types;

        /// <summary>
        /// The concrete classes of the family; with newable, only those made with no argument.
        /// </summary>
        internal static IEnumerable<Type> Types<T>(bool newable = true)
        {
            types ??= new[] { typeof(ConnectionTypeDescriptor).Assembly, typeof(DescriptorLoader).Assembly }
                .Distinct()
                .SelectMany(LoadableTypes)
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters)
                .ToArray();
            return types.Where(t => IsOf<T>(t, newable));
        }

        /// <summary>
        /// A class of the family that can be made with no argument; not one whose signatures name a library this
        /// system lacks (the Windows-only ones on macOS).
        /// </summary>
        private static bool IsOf<T>(Type type, bool newable)
        {
            try
            {
                return typeof(T).IsAssignableFrom(type) && (!newable || type.GetConstructor(Type.EmptyTypes) != null);
            }
            catch (Exception ex) when (ex is System.IO.FileNotFoundException || ex is TypeLoadException)
            {
                return false;
            }
        }

        /// <summary>
        /// The assembly's types; where some can't be loaded (a library of theirs not installed), the others.
        /// </summary>
        private static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null).ToArray();
            }
        }

        internal static T[] CreateAll<T>() where T : class => Create<T>(Types<T>());

        internal static T[] Create<T>(IEnumerable<Type> classes) where T : class
        {
            var result = new List<T>();
            foreach (var type in classes)
            {
                try
                {
                    result.Add((T)Activator.CreateInstance(type));
                }
                catch (TargetInvocationException ex)
                {
                    LogManager.LogDebug($"{type.Name}: {ex.InnerException?.Message}");
                }
            }

            return result.OrderBy(d => d.ToString(), StringComparer.OrdinalIgnoreCase).ToArray();
        }
    }
}
