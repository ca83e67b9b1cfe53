/*
 * Maps each kind of entry to delegates that read its host, user name, password and domain, and
 * answers type, template and vault questions about entries. The static constructor fills a private
 * list once with ConnectionEntryDefinition objects: one per kind, plus one per listed subtype for
 * VNC and web browser. GetHost, GetHostUserName, GetHostPassword and GetHostDomain find the
 * matching definition through NameIDManager.GetNameID and run its delegate on the given
 * connection. They return an empty string when there is no connection or no match. The other
 * methods are standalone predicates and mappers: credential source modes convert between enum and
 * string forms, and most Is...Type checks share an optional rule that rejects shared templates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Has no instance state; the only shared state is the definition list below.
    /// </summary>
    public static class ConnectionDefinitionManager
    {
        #region Member

        /// <summary>
        /// Filled only by the static constructor, which the runtime runs once before any member is
        /// used, so later lookups only read it. Order matters because lookups take the first entry
        /// whose NameID matches.
        /// </summary>
        private static readonly List<ConnectionEntryDefinition> ConnectionEntryDefinitions = new List<ConnectionEntryDefinition>();

        #endregion

        #region Constructor
        /// <summary>
        /// Registers one definition per supported kind. The lambdas are stored, not run: each runs
        /// later on the connection passed to GetHost and its siblings, so values are read at call
        /// time. For example, GetHostUserName on an RDPConfigured connection returns c.RDP.UserName
        /// as it stands then.
        /// </summary>
        static ConnectionDefinitionManager()
        {
            // After the key, the delegates come in the order user name, password, domain, host,
            // matching the parameters of the overloads below. Root and CommandLine supply an empty
            // host.
            AddConnectionDefinition(ConnectionType.Root, string.Empty, (c) => c.Root.UserName, (c) => c.Root.Password, (c) => c.Root.Domain, (c) => string.Empty);
            AddConnectionDefinition(ConnectionType.CommandLine, string.Empty, (c) => c.Cmd.UserName, (c) => c.Cmd.Password, (c) => c.Cmd.Domain, (c) => string.Empty);
            // TeamViewer reports its ID as the user name and leaves domain and host empty.
            AddConnectionDefinition(ConnectionType.TeamViewer, string.Empty, (c) => c.TeamViewer.ID, (c) => c.TeamViewer.Password, (c) => string.Empty, (c) => string.Empty);
            // Hosts for these remote kinds pass through HelperService.TrimPort, whereas the Host
            // and Putty definitions further down return their host field as stored.
            AddConnectionDefinition(ConnectionType.RDPConfigured, string.Empty, (c) => c.RDP.UserName, (c) => c.RDP.Password, (c) => c.RDP.Domain, (c) => BusinessManager.HelperService.TrimPort(c.Url));
            AddConnectionDefinition(ConnectionType.VPN, string.Empty, (c) => c.VPN.UserName, (c) => c.VPN.Password, (c) => c.VPN.Domain, (c) => BusinessManager.HelperService.TrimPort(c.VPN.Name));
            // SSHTunnel, Telnet, SSHShell and PortForward all read the same Terminal fields, so
            // they return identical values for one connection.
            AddConnectionDefinition(ConnectionType.SSHTunnel, string.Empty, (c) => c.Terminal.Username, (c) => c.Terminal.Password, (c) => c.Terminal.Domain, (c) => BusinessManager.HelperService.TrimPort(c.Terminal.Host));
            AddConnectionDefinition(ConnectionType.ProxyTunnel, string.Empty, (c) => c.ProxyTunnel.Username, (c) => c.ProxyTunnel.Password, (c) => string.Empty, (c) => BusinessManager.HelperService.TrimPort(c.ProxyTunnel.ProxyHost));
            AddConnectionDefinition(ConnectionType.Telnet, string.Empty, (c) => c.Terminal.Username, (c) => c.Terminal.Password, (c) => c.Terminal.Domain, (c) => BusinessManager.HelperService.TrimPort(c.Terminal.Host));
            // FtpNative and Sftp share the Ftp fields and give no domain.
            AddConnectionDefinition(ConnectionType.FtpNative, string.Empty, (c) => c.Ftp.UserName, (c) => c.Ftp.Password, (c) => string.Empty, (c) => BusinessManager.HelperService.TrimPort(c.Ftp.Host));
            AddConnectionDefinition(ConnectionType.Sftp, string.Empty, (c) => c.Ftp.UserName, (c) => c.Ftp.Password, (c) => string.Empty, (c) => BusinessManager.HelperService.TrimPort(c.Ftp.Host));
            AddConnectionDefinition(ConnectionType.WebDav, string.Empty, (c) => c.WebDav.UserName, (c) => c.WebDav.Password, (c) => string.Empty, (c) => BusinessManager.HelperService.TrimPort(c.WebDav.Host));
            AddConnectionDefinition(ConnectionType.SSHShell, string.Empty, (c) => c.Terminal.Username, (c) => c.Terminal.Password, (c) => c.Terminal.Domain, (c) => BusinessManager.HelperService.TrimPort(c.Terminal.Host));
            AddConnectionDefinition(ConnectionType.PortForward, string.Empty, (c) => c.Terminal.Username, (c) => c.Terminal.Password, (c) => c.Terminal.Domain, (c) => BusinessManager.HelperService.TrimPort(c.Terminal.Host));

            // The array overload adds seven definitions keyed by the listed names plus an eighth
            // with an empty key, eight in total, all sharing these VNC delegates.
            AddConnectionDefinition(ConnectionType.VNC, new[] { VNCEmbeddedType.Default.ToString(), VNCType.UltraVNC.ToString(), VNCType.TightVNC.ToString(), VNCType.RealVNC.ToString(), VNCType.DefaultEmbeddedConfiguration.ToString(), VNCType.Configured.ToString(), VNCType.RealVNCPlus.ToString() }, c => c.VNC.MsUser, c => c.VNC.MsPassword, c => c.VNC.MsDomain, c => BusinessManager.HelperService.TrimPort(c.Url));
            AddConnectionDefinition(ConnectionType.Host, string.Empty, (c) => c.HostDetails.UserName, (c) => c.HostDetails.Password, (c) => c.HostDetails.Domain, (c) => c.HostDetails.Host);
            AddConnectionDefinition(ConnectionType.AppleRemoteDesktop, string.Empty, (c) => c.VNC.MsUser, (c) => c.VNC.MsPassword, (c) => c.VNC.MsDomain, (c) => BusinessManager.HelperService.TrimPort(c.VNC.Host));
            AddConnectionDefinition(ConnectionType.Wayk, string.Empty, (c) => string.Empty, (c) => c.Wayk.Password, (c) => c.Wayk.Host, (c) => BusinessManager.HelperService.TrimPort(c.Wayk.Host));
            AddConnectionDefinition(ConnectionType.Putty, string.Empty, (c) => c.Putty.LoginName, (c) => c.Putty.Password, (c) => c.Putty.Domain, (c) => c.Putty.Host);
            // Same expansion for web browsers: seven named entries plus the empty-key one. The
            // host comes from ConnectionBusinessHelper.GetWebBrowserHost rather than a lambda.
            AddConnectionDefinition(ConnectionType.WebBrowser, new[] { WebBrowserApplication.Default.ToString(), WebBrowserApplication.FireFox.ToString(), WebBrowserApplication.GoogleChrome.ToString(), WebBrowserApplication.IE.ToString(), WebBrowserApplication.Safari.ToString(), WebBrowserApplication.Opera.ToString(), WebBrowserApplication.Edge.ToString() }, c => c.Web.UserName, c => c.Web.Password, c => c.Web.Domain, ConnectionBusinessHelper.GetWebBrowserHost);

            // No host delegate is given, so host stays null in this definition.
            AddConnectionDefinition(CredentialResolverConnectionType.Default, string.Empty, (c) => c.Credentials.UserName, (c) => c.Credentials.Password, (c) => c.Credentials.Domain);
            // Data entry kinds take all four values from ConnectionBusinessHelper's data entry
            // getters, through the one-argument overload below.
            AddConnectionDefinition(DataEntryConnectionType.Credential);
            AddConnectionDefinition(DataEntryConnectionType.Web);
            AddConnectionDefinition(DataEntryConnectionType.EmailAccount);
            // Every group kind reads the same GroupDetails fields through the one-argument group
            // overload.
            AddConnectionDefinition(GroupConnectionType.Folder);
            AddConnectionDefinition(GroupConnectionType.Site);
            AddConnectionDefinition(GroupConnectionType.Company);
            AddConnectionDefinition(GroupConnectionType.Workstation);
            AddConnectionDefinition(GroupConnectionType.Server);
            AddConnectionDefinition(GroupConnectionType.Device);
            AddConnectionDefinition(GroupConnectionType.Identity);
            AddConnectionDefinition(GroupConnectionType.Customer);
            AddConnectionDefinition(GroupConnectionType.Database);
            AddConnectionDefinition(GroupConnectionType.Printer);
            AddConnectionDefinition(GroupConnectionType.Domain);
            AddConnectionDefinition(GroupConnectionType.Software);
            
        }

        /// <summary>
        /// Gives each data entry kind the same four ConnectionBusinessHelper getters and an empty
        /// key.
        /// </summary>
        private static void AddConnectionDefinition(DataEntryConnectionType type)
        {
            AddConnectionDefinition(type, string.Empty, ConnectionBusinessHelper.GetDataEntryHostUserName, ConnectionBusinessHelper.GetDataEntryHostPassword, ConnectionBusinessHelper.GetDataEntryHostDomain, ConnectionBusinessHelper.GetDataEntryHost);
        }

        /// <summary>
        /// Adds one definition keyed by the connection type and keyExtension. Domain and host may
        /// be left null.
        /// </summary>
        private static void AddConnectionDefinition(ConnectionType connection, string keyExtension, ConnectionEntryDefinition.GetValueAction username, ConnectionEntryDefinition.GetValueAction password, ConnectionEntryDefinition.GetValueAction domain = null, ConnectionEntryDefinition.GetValueAction host = null)
        {
            ConnectionEntryDefinitions.Add(new ConnectionEntryDefinition(connection, keyExtension, username, password, domain, host));
        }

        /// <summary>
        /// Expands one type into a definition per subtype name, then a final one with an empty key,
        /// the same form the single-entry overloads use. With an empty array only that last entry
        /// is added; a null array throws at the foreach.
        /// </summary>
        private static void AddConnectionDefinition(ConnectionType connection, string[] subconnectiontypes, ConnectionEntryDefinition.GetValueAction username, ConnectionEntryDefinition.GetValueAction password, ConnectionEntryDefinition.GetValueAction domain = null, ConnectionEntryDefinition.GetValueAction host = null)
        {
            foreach (var subconnectiontype in subconnectiontypes)
                ConnectionEntryDefinitions.Add(new ConnectionEntryDefinition(connection, subconnectiontype, username, password, domain, host));
            ConnectionEntryDefinitions.Add(new ConnectionEntryDefinition(connection, string.Empty, username, password, domain, host));
        }

        /// <summary>
        /// Same as the ConnectionType overload, but for data entry kinds. These overloads differ
        /// only in which enum is handed to the ConnectionEntryDefinition constructor.
        /// </summary>
        private static void AddConnectionDefinition(DataEntryConnectionType connection, string keyExtension, ConnectionEntryDefinition.GetValueAction username, ConnectionEntryDefinition.GetValueAction password, ConnectionEntryDefinition.GetValueAction domain = null, ConnectionEntryDefinition.GetValueAction host = null)
        {
            ConnectionEntryDefinitions.Add(new ConnectionEntryDefinition(connection, keyExtension, username, password, domain, host));
        }

        /// <summary>
        /// Credential resolver kinds are registered the same way, so they share the lookup with
        /// connection kinds.
        /// </summary>
        private static void AddConnectionDefinition(CredentialResolverConnectionType connection, string keyExtension, ConnectionEntryDefinition.GetValueAction username, ConnectionEntryDefinition.GetValueAction password, ConnectionEntryDefinition.GetValueAction domain = null, ConnectionEntryDefinition.GetValueAction host = null)
        {
            ConnectionEntryDefinitions.Add(new ConnectionEntryDefinition(connection, keyExtension, username, password, domain, host));
        }

        private static void AddConnectionDefinition(GroupConnectionType connection, string keyExtension, ConnectionEntryDefinition.GetValueAction username, ConnectionEntryDefinition.GetValueAction password, ConnectionEntryDefinition.GetValueAction domain = null, ConnectionEntryDefinition.GetValueAction host = null)
        {
            ConnectionEntryDefinitions.Add(new ConnectionEntryDefinition(connection, keyExtension, username, password, domain, host));
        }

        /// <summary>
        /// Gives each group kind the same GroupDetails delegates and an empty key.
        /// </summary>
        private static void AddConnectionDefinition(GroupConnectionType connection)
        {
            AddConnectionDefinition(connection, string.Empty, (c) => c.GroupDetails.UserName, (c) => c.GroupDetails.Password, (c) => c.GroupDetails.Domain, (c) => c.GroupDetails.Host);
        }

        #endregion

        #region Member
        /// <summary>
        /// Nothing is stored; each read returns Guid.Empty.
        /// </summary>
        public static Guid DefaultRepositoryID
        {
            get
            {
                return Guid.Empty;
            }
        }
        /// <summary>
        /// Only web browser, data entry, IDrac and ILO connections supply browser extension
        /// metadata, each from its own sub-object. Any other type gets the empty instance created
        /// at the start.
        /// </summary>
        public static BrowserExtensionMetaData GetBrowserExtensionMetaData(Connection connection)
        {
            var meta = new BrowserExtensionMetaData();

            switch (connection.ConnectionType)
            {
                case ConnectionType.WebBrowser:
                    return connection.Web.GetBrowserExtensionMetaData();
                case ConnectionType.DataEntry:
                    return connection.DataEntry.GetBrowserExtensionMetaData();
                case ConnectionType.IDrac:
                    return connection.IDrac.GetBrowserExtensionMetaData();
                case ConnectionType.Ilo:
                    return connection.ILO.GetBrowserExtensionMetaData();
            }
            return meta;

        }

        /// <summary>
        /// Data entries keep the credential reference on their DataEntry sub-object; every other
        /// type keeps it on the connection itself. A null connection yields an empty string, which
        /// GetCredentialSourceMode reads as SessionSpecific.
        /// </summary>
        public static string GetCredentialConnectionId(Connection connection)
        {
            if (connection == null) return string.Empty;

            if (connection.ConnectionType == ConnectionType.DataEntry)
                return connection.DataEntry.CredentialConnectionID;

            return connection.CredentialConnectionID;
        }

        /// <summary>
        /// Turns a mode back into its stored string form. Modes with a fixed meaning replace the
        /// passed ID with a resolver name. Modes not listed, such as CredentialEntry, keep
        /// credentialConnectionId unchanged so the linked ID survives. Example: (Embedded, "x")
        /// gives "Embedded", while (CredentialEntry, "x") gives "x".
        /// </summary>
        public static string GetCredentialConnectionIdFromCredentialSourceMode(CredentialSourceMode mode, string credentialConnectionId)
        {
            var result = credentialConnectionId;

            switch (mode)
            {
                case CredentialSourceMode.None:
                    result = CredentialResolverConnectionType.None.ToString();
                    break;
                case CredentialSourceMode.Embedded:
                    result = CredentialResolverConnectionType.Embedded.ToString();
                    break;
                case CredentialSourceMode.MyDefault:
                    result = CredentialResolverConnectionType.MyDefault.ToString();
                    break;
                case CredentialSourceMode.Inherited:
                    result = CredentialResolverConnectionType.Inherited.ToString();
                    break;
                case CredentialSourceMode.Parent:
                    // Written as the literal "Parent". Reading it back through
                    // GetCredentialSourceMode yields Inherited, so Parent does not survive a round
                    // trip.
                    result = "Parent";
                    break;
                case CredentialSourceMode.Personal:
                    result = CredentialResolverConnectionType.Personal.ToString();
                    break;
                case CredentialSourceMode.PrivateVaultSearch:
                    result = CredentialResolverConnectionType.PrivateVaultSearch.ToString();
                    break;
                case CredentialSourceMode.SessionSpecific:
                    // SessionSpecific is stored as the empty string, which the reverse mapping
                    // recognises.
                    result = string.Empty;
                    break;
            }

            return result;
        }

        public static CredentialSourceMode GetCredentialSourceMode(Connection connection)
        {
            return GetCredentialSourceMode(GetCredentialConnectionId(connection));
        }

        /// <summary>
        /// Inverse of the mapping above: the fixed names map to their modes, "Parent" and
        /// "Inherited" both map to Inherited, and the empty string maps to SessionSpecific. Any
        /// other string, including null since it matches no case, falls to CredentialEntry.
        /// </summary>
        public static CredentialSourceMode GetCredentialSourceMode(string credentialConnectionID)
        {
            switch (credentialConnectionID)
            {
                case "None":
                    return CredentialSourceMode.None;
                case "Embedded":
                    return CredentialSourceMode.Embedded;
                case "MyDefault":
                    return CredentialSourceMode.MyDefault;
                case "Parent":
                case "Inherited":
                    return CredentialSourceMode.Inherited;
                case "Personal":
                    return CredentialSourceMode.Personal;
                case "PrivateVaultSearch":
                    return CredentialSourceMode.PrivateVaultSearch;
                case "":
                    return CredentialSourceMode.SessionSpecific;
                default:
                    return CredentialSourceMode.CredentialEntry;
            }
        }

        /// <summary>
        /// Each of these four accessors finds the definition for the connection and runs the
        /// matching delegate. A null connection or an unregistered kind gives an empty string, not
        /// null.
        /// </summary>
        public static string GetHost(Connection connection)
        {
            var definition = GetConnectionEntryDefinition(connection);
            return definition == null ? string.Empty : definition.GetHost(connection);
        }

        public static string GetHostDomain(Connection connection)
        {
            var definition = GetConnectionEntryDefinition(connection);
            return definition == null ? string.Empty : definition.GetHostDomain(connection);
        }

        public static string GetHostPassword(Connection connection)
        {
            var definition = GetConnectionEntryDefinition(connection);
            return definition == null ? string.Empty : definition.GetHostPassword(connection);
        }

        public static string GetHostUserName(Connection connection)
        {
            var definition = GetConnectionEntryDefinition(connection);
            return definition == null ? string.Empty : definition.GetHostUserName(connection);
        }

        /// <summary>
        /// Compares NameIDManager.GetNameID(connection) with each registered NameID in registration
        /// order and returns the first hit, or null when none matches. Each call is a linear scan
        /// of the list.
        /// </summary>
        private static ConnectionEntryDefinition GetConnectionEntryDefinition(Connection connection)
        {
            if (connection == null)
                return null;

            var id = NameIDManager.GetNameID(connection);
            return ConnectionEntryDefinitions.FirstOrDefault(c => c.NameID == id);
        }

        /// <summary>
        /// Only data entry, web browser, IDrac and ILO connections expose a URL; every other type,
        /// and a null connection, gives an empty string.
        /// </summary>
        public static string GetUrl(Connection connection)
        {
            if (connection == null) return string.Empty;

            switch (connection.ConnectionType)
            {
                case ConnectionType.DataEntry:
                    // Empty Url and Urls values are skipped so no blank pieces reach
                    // StringUtils.Concat, which receives "|" as its separator.
                    var list = new List<string>();
                    if (!string.IsNullOrEmpty(connection.DataEntry.Url))
                        list.Add(connection.DataEntry.Url);
                    if (!string.IsNullOrEmpty(connection.DataEntry.Urls))
                        list.Add(connection.DataEntry.Urls);

                    return StringUtils.Concat(list.ToArray(), "|");
                case ConnectionType.WebBrowser:
                    return connection.WebBrowserUrl;
                case ConnectionType.IDrac:
                    return connection.IDrac.Url;
                case ConnectionType.Ilo:
                    return connection.ILO.Url;
            }
            return string.Empty;
        }

        /// <summary>
        /// Most Is...Type checks below share this pattern. Null gives false, and when
        /// checkForTemplate is true a shared template is rejected before the type is compared,
        /// whatever its type.
        /// </summary>
        public static bool IsApplicationTool(Connection connection, bool checkForTemplate = false)
        {
            if (connection == null) return false;

            if (checkForTemplate)
            {
                if (connection.SharedTemplate) return false;
            }

            return connection.ConnectionType == ConnectionType.ApplicationTool;
        }

        /// <summary>
        /// For All, any non-null connection matches. The two template contents test only their
        /// flags and ignore the type, and Session excludes shared templates. Content values not
        /// handled here fall through to false.
        /// </summary>
        public static bool IsConnectionContent(Connection connection, ConnectionContent connectionContent)
        {
            if (connection == null) return false;

            switch (connectionContent)
            {
                case ConnectionContent.All:
                    return true;
                case ConnectionContent.VPN:
                    return connection.ConnectionType == ConnectionType.VPN;
                case ConnectionContent.Session:
                    return IsSessionType(connection, true);

                case ConnectionContent.LocalTemplate:
                    return connection.LocalTemplate;                
                case ConnectionContent.SharedTemplate:
                    return connection.SharedTemplate;
                case ConnectionContent.Credential:
                    return connection.ConnectionType == ConnectionType.Credential;
                case ConnectionContent.Group:
                    return connection.ConnectionType == ConnectionType.Group;
                case ConnectionContent.SessionTool:
                    return connection.ConnectionType == ConnectionType.SessionTool;
                case ConnectionContent.ApplicationTool:
                    return connection.ConnectionType == ConnectionType.ApplicationTool;
                case ConnectionContent.Contact:
                    return connection.ConnectionType == ConnectionType.Contact;
                case ConnectionContent.DataEntry:
                    return connection.ConnectionType == ConnectionType.DataEntry;
            }
            return false;
        }

        /// <summary>
        /// Same null and template rule as IsApplicationTool, for contacts.
        /// </summary>
        public static bool IsContactType(Connection connection, bool checkForTemplate = false)
        {
            if (connection == null) return false;

            if (checkForTemplate)
            {
                if (connection.SharedTemplate) return false;
            }

            return connection.ConnectionType == ConnectionType.Contact;
        }

        /// <summary>
        /// Same pattern, for credential entries. The Hub and password list checks below call it
        /// without the template option.
        /// </summary>
        public static bool IsCredentialType(Connection connection, bool checkForTemplate = false)
        {
            if (connection == null) return false;

            if (checkForTemplate)
            {
                if (connection.SharedTemplate) return false;
            }

            return connection.ConnectionType == ConnectionType.Credential;
        }

        /// <summary>
        /// A credential entry that takes its credentials from a Hub.
        /// </summary>
        public static bool IsHubCredentialType(Connection connection)
        {
            // IsCredentialType returns false for null and && short-circuits, so Credentials is
            // read only on a non-null credential entry. Shared templates are not excluded here.
            return IsCredentialType(connection) && connection.Credentials.CredentialType == CredentialResolverConnectionType.Hub;
        }

        public static bool IsPamType(Connection connection, bool checkForTemplate = false)
        {
            if (connection == null) return false;

            if (checkForTemplate)
            {
                if (connection.SharedTemplate) return false;
            }

            return connection.ConnectionType == ConnectionType.PAM;
        }

        /// <summary>
        /// Matches only the PAM provider kind, not plain PAM entries.
        /// </summary>
        public static bool IsPamProviderType(Connection connection, bool checkForTemplate = false)
        {
            if (connection == null) return false;

            if (checkForTemplate)
            {
                if (connection.SharedTemplate) return false;
            }

            return connection.ConnectionType == ConnectionType.PAMProvider;
        }

        /// <summary>
        /// A credential entry of the password list kind.
        /// </summary>
        public static bool IsPasswordListCredentialType(Connection connection)
        {
            // Guarded the same way as the Hub check: Credentials is read only after
            // IsCredentialType passes.
            return IsCredentialType(connection) && connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList;
        }

        public static bool IsDataEntryType(Connection connection, bool checkForTemplate = false)
        {
            if (connection == null) return false;

            if (checkForTemplate)
            {
                if (connection.SharedTemplate) return false;
            }

            return connection.ConnectionType == ConnectionType.DataEntry;
        }

        /// <summary>A data entry that holds a web login.</summary>
        public static bool IsWebDataEntry(Connection connection, bool checkForTemplate = false)
        {
            // The DataEntry null check comes before HasConnectionType, so a data entry without its
            // sub-object yields false instead of throwing.
            return IsDataEntryType(connection, checkForTemplate) && connection.DataEntry != null && connection.DataEntry.HasConnectionType(DataEntryConnectionType.Web);
        }

        /// <summary>A PAM entry whose account is a certificate.</summary>
        public static bool IsPamCertificateType(Connection connection, bool checkForTemplate = false)
        {
            if (connection == null) return false;

            if (checkForTemplate)
            {
                if (connection.SharedTemplate) return false;
            }

            // With no PAM sub-object, the null-conditional gives null, which does not equal
            // Certificate, so the result is false.
            return connection.ConnectionType == ConnectionType.PAM && connection.PAM?.PamType == PamConnectionType.Certificate;
        }

        /// <summary>A PAM entry that is the root of the PAM vault.</summary>
        public static bool IsPamRootType(Connection connection, bool checkForTemplate = false)
        {
            // Reuses IsPamType for the null and template handling, then needs the PAMRoot subtype.
            return IsPamType(connection, checkForTemplate) && connection.PAM?.PamType == PamConnectionType.PAMRoot;
        }

        public static bool IsDocumentType(Connection connection, bool checkForTemplate = false)
        {
            if (connection == null) return false;

            if (checkForTemplate)
            {
                if (connection.SharedTemplate) return false;
            }

            return connection.ConnectionType == ConnectionType.Document;
        }

        /// <summary>
        /// Matches only ConnectionType.Group; the Group content in IsConnectionContent does the
        /// same test without template filtering.
        /// </summary>
        public static bool IsGroupType(Connection connection, bool checkForTemplate = false)
        {
            if (connection == null) return false;

            if (checkForTemplate)
            {
                if (connection.SharedTemplate) return false;
            }

            return connection.ConnectionType == ConnectionType.Group;
        }

        /// <summary>
        /// Takes no template option; null gives false.
        /// </summary>
        public static bool IsRootType(Connection connection)
        {
            return connection != null && connection.ConnectionType == ConnectionType.Root;
        }

        public static bool IsPlaylistType(Connection connection, bool checkForTemplate = false)
        {
            if (connection == null) return false;

            if (checkForTemplate)
            {
                if (connection.SharedTemplate) return false;
            }

            return connection.ConnectionType == ConnectionType.PlayList; 
        }

        /// <summary>
        /// Matches the SessionTool kind.
        /// </summary>
        public static bool IsSessionScriptToolType(Connection connection, bool checkForTemplate = false)
        {
            if (connection == null) return false;

            if (checkForTemplate)
            {
                if (connection.SharedTemplate) return false;
            }

            return connection.ConnectionType == ConnectionType.SessionTool;
        }

        /// <summary>
        /// Applies the null and template rule, then defers to the type-only overload below.
        /// </summary>
        public static bool IsSessionType(Connection connection, bool checkForTemplate = false)
        {
            if (connection == null) return false;

            if (checkForTemplate)
            {
                if (connection.SharedTemplate) return false;
            }

            return IsSessionType(connection.ConnectionType);
        }

        /// <summary>
        /// Works as an exclusion list: the eight listed kinds are not sessions, and every other
        /// value is, including Root, VPN and any ConnectionType member not named here. For example,
        /// RDPConfigured gives true and Group gives false.
        /// </summary>
        public static bool IsSessionType(ConnectionType connectionType)
        {
            switch (connectionType)
            {
                case ConnectionType.ApplicationTool:
                case ConnectionType.Credential:
                case ConnectionType.DataEntry:
                case ConnectionType.Document:
                case ConnectionType.Contact:
                case ConnectionType.Group:
                case ConnectionType.SessionTool:
                case ConnectionType.TemplateGroup:
                    return false;
            }

            return true;
        }

        public static bool IsSyncType(Connection connection, bool checkForTemplate = false)
        {
            if (connection == null) return false;

            if (checkForTemplate)
            {
                if (connection.SharedTemplate) return false;
            }

            return connection.ConnectionType == ConnectionType.Sync;
        }

        /// <summary>
        /// Unlike the other checks, checkForTemplate defaults to true, so a plain call rejects
        /// shared templates.
        /// </summary>
        public static bool IsVPNType(Connection connection, bool checkForTemplate = true)
        {
            if (connection == null) return false;

            if (checkForTemplate)
            {
                if (connection.SharedTemplate) return false;
            }

            return connection.ConnectionType == ConnectionType.VPN;
        }

        #endregion

        #region Global vault

        public static bool IsGlobalRepository(Connection connection)
        {
            // RepositoryConsts.IsGlobalRepositoryID decides whether the repository ID counts as
            // global; a null connection short-circuits to false.
            return connection != null && RepositoryConsts.IsGlobalRepositoryID(connection.RepositoryID);
        }

        public static bool IsGlobalContact(Connection connection)
        {
            // Passes true, so shared templates in the global vault are not counted as contacts.
            return IsGlobalRepository(connection) && IsContactType(connection, true);
        }

        public static bool IsGlobalCustomImage(Connection connection)
        {
            // Checks the Image type directly, with no template filtering.
            return IsGlobalRepository(connection) && connection.ConnectionType == ConnectionType.Image;
        }

        public static bool IsGlobalMacroScriptTool(Connection connection)
        {
            // Delegates entirely to SessionToolManager.
            return SessionToolManager.IsGlobalMacroScriptTool(connection);
        }

        public static bool IsGlobalVPNType(Connection connection)
        {
            // Relies on IsVPNType's default of true, so shared VPN templates are excluded.
            return IsGlobalRepository(connection) && IsVPNType(connection);
        }

        /// <summary>
        /// A shared template kept in the global vault.
        /// </summary>
        public static bool IsSharedTemplateType(Connection connection)
        {
            // The type is not checked, so any shared template in the global vault qualifies.
            return IsGlobalRepository(connection) && connection.SharedTemplate;
        }

        #endregion

    }
}
