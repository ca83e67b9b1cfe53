/*
 * Describes the web browser connection type: the features it advertises, its cached icons for each
 * browser subtype, the browser installation paths it registers, and how a connection's URL and its
 * connection.Web credentials map to host, port, credential, XML and CSV values. Writes go through
 * SetHost, SetHostFull and SetHostPort, which all end in WebBrowserUrl. Most reads (full host,
 * URL, parameter, port, host with port) parse WebBrowserUrlMain instead. The constructor builds
 * every icon once, so the image lookups later only choose among stored instances by subtype name.
 */
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class WebBrowserConnectionTypeDescriptor : ConnectionTypeDescriptor
    {

        #region Constructors

        /// <summary>
        /// Passes the display name, type and default web icon to the base class, then turns on each
        /// supported feature. It builds the fourteen cached images and registers installation paths
        /// last, once every flag is set.
        /// </summary>
        public WebBrowserConnectionTypeDescriptor()
            : base(BusinessResources.ConnectionType_WebBrowser, ConnectionType.WebBrowser, SvgNames.Web)
        {
            UniversalCategory = ConnectionUniversalCategory.RemoteControl;
            SupportEmbedded = true;
            SupportExternal = true;
            SupportPreConnect = true;
            SupportBatchEdit = true;
            SupportCredentialRepository = true;
            SupportCredentials = true;
            SupportConnectionOverrides = true;
            SupportNetworkScan = true;
            SupportSessionRecording = true;
            SupportPAMCredential = true;
            // The image fields are readonly, so they can only be assigned here; one small and one
            // large image is built for each of the seven subtypes that GetSmallImage and
            // GetLargeImage recognise.
            smallImageDefault = ImageResources.GetSvgSmallImage(SvgNames.Web, ImagePaletteType.Original, ImageEffect.None, null);
            largeImageDefault = ImageResources.GetSvgLargeImage(SvgNames.Web, ImagePaletteType.Original, ImageEffect.None, null);
            smallImageFirefoxMozNET = ImageResources.GetSvgSmallImage(SvgNames.Firefox, ImagePaletteType.Original, ImageEffect.None, null);
            largeImageFirefoxMozNET = ImageResources.GetSvgLargeImage(SvgNames.Firefox, ImagePaletteType.Original, ImageEffect.None, null);
            smallImageIE = ImageResources.GetSvgSmallImage(SvgNames.IE, ImagePaletteType.Original, ImageEffect.None, null);
            largeImageIE = ImageResources.GetSvgLargeImage(SvgNames.IE, ImagePaletteType.Original, ImageEffect.None, null);
            smallImageSafari = ImageResources.GetSvgSmallImage(SvgNames.Safari, ImagePaletteType.Original, ImageEffect.None, null);
            largeImageSafari = ImageResources.GetSvgLargeImage(SvgNames.Safari, ImagePaletteType.Original, ImageEffect.None, null);
            smallImageChrome = ImageResources.GetSvgSmallImage(SvgNames.GoogleChrome, ImagePaletteType.Original, ImageEffect.None, null);
            largeImageChrome = ImageResources.GetSvgLargeImage(SvgNames.GoogleChrome, ImagePaletteType.Original, ImageEffect.None, null);
            smallImageEdge = ImageResources.GetSvgSmallImage(SvgNames.Edge, ImagePaletteType.Original, ImageEffect.None, null);
            largeImageEdge = ImageResources.GetSvgLargeImage(SvgNames.Edge, ImagePaletteType.Original, ImageEffect.None, null);
            smallImageOpera = ImageResources.GetSvgSmallImage(SvgNames.Opera, ImagePaletteType.Original, ImageEffect.None, null);
            largeImageOpera = ImageResources.GetSvgLargeImage(SvgNames.Opera, ImagePaletteType.Original, ImageEffect.None, null);
            this.SupportBuiltIn = true;
            // Read once at construction, so this descriptor keeps whatever repository support
            // HostTypeManager reports at that moment.
            SupportHostRepository = HostTypeManager.IsRepositorySupported;
            ConnectionCategory = ConnectionCategory.Web;
            RegisterInstallationPaths();
        }

        /// <summary>
        /// Adds three browser entries to InstallationPathInfoList, all rooted at the Program Files
        /// folder and tied to ConnectionType.WebBrowser. They differ only in name, setting key,
        /// file name, description, icon and the flags passed positionally; only the second entry
        /// passes true for the middle flag.
        /// </summary>
        private void RegisterInstallationPaths()
        {
            // Environment.SpecialFolder.ProgramFiles follows the process bitness, so a 32-bit
            // process on 64-bit Windows gets the x86 Program Files folder.
            string defaultInstallPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            InstallationPathInfoList.Add(new InstallationPathInfo(WebBrowserConnectionTypeDescriptor.GOOGLE_CHROME_APPLICATION_NAME, ConnectionType.WebBrowser, "GoogleChromeInstallationPath", defaultInstallPath, WebBrowserConnectionTypeDescriptor.GOOGLE_CHROME_APPLICATION_FILE_NAME, "Google Chrome (chrome.exe) " + MsgResources.InstallationPath, "Web", "https://www.google.com/chrome", SvgNames.GoogleChrome, false, false, false, "GoogleChrome"));
            InstallationPathInfoList.Add(new InstallationPathInfo(WebBrowserConnectionTypeDescriptor.FIREFOX_APPLICATION_NAME, ConnectionType.WebBrowser, "FirefoxInstallationPath", defaultInstallPath, WebBrowserConnectionTypeDescriptor.FIREFOX_APPLICATION_FILE_NAME, "Mozilla Firefox (firefox.exe) " + MsgResources.InstallationPath, "Web", "https://www.mozilla.com/en-US/firefox/firefox.html", SvgNames.Firefox, false, true, false, WebBrowserConnectionTypeDescriptor.FIREFOX_APPLICATION_NAME));
            InstallationPathInfoList.Add(new InstallationPathInfo(WebBrowserConnectionTypeDescriptor.SAFARI_APPLICATION_NAME, ConnectionType.WebBrowser, "SafariInstallationPath", defaultInstallPath, WebBrowserConnectionTypeDescriptor.SAFARI_APPLICATION_FILE_NAME, "Safari (safari.exe) " + MsgResources.InstallationPath, "Web", "https://www.apple.com/safari/download/", SvgNames.Safari, false, false, false, "safari"));
        }

        #endregion

        #region Members

        /// <summary>
        /// These names are the identifiers passed as the first argument of the installation path
        /// entries registered above.
        /// </summary>
        public const string FIREFOX_APPLICATION_NAME = "Firefox";
        public const string FIREFOX_XUL_RUNNER_APPLICATION_NAME = "FirefoxXulRunner";
        public const string GOOGLE_CHROME_APPLICATION_NAME = "Google Chrome";
        public const string SAFARI_APPLICATION_NAME = "Apple Safari";

        /// <summary>
        /// Passed as the application file name of the matching installation path entries.
        /// </summary>
        public const string FIREFOX_APPLICATION_FILE_NAME = "firefox.app";
        public const string GOOGLE_CHROME_APPLICATION_FILE_NAME = "chrome.app";
        public const string SAFARI_APPLICATION_FILE_NAME = "safari.app";

        /// <summary>
        /// A new one-element array is built on every read, so a caller that modifies the returned
        /// array does not change what later callers see.
        /// </summary>
        public static WebBrowserApplication[] ExcludedExternalTypes
        {
            get
            {
                return new[] { WebBrowserApplication.Safari };
            }
        }

        #endregion

        #region Properties
        public override string DefaultOS { get { return "None"; } }

        /// <summary>
        /// A new upper-case array is returned on every read; any caller matching search text
        /// against it must handle case itself.
        /// </summary>
        public override string[] Keywords
        {
            get
            {
                return new string[] {
               "CHROME", "FIREFOX", "IE", "INTERNET EXPLORER", "GOOGLE", "SAFARI", "GECKO", "MOZNET", "EDGE", "OPERA", "WEBBROWSER" };
            }
        }

        #region Images
        /// <summary>
        /// Built in the constructor and returned as shared instances by GetLargeImage and
        /// GetSmallImage; callers get the same object each time.
        /// </summary>
        private readonly Image largeImageDefault;
        private readonly Image largeImageChrome;
        private readonly Image largeImageFirefoxMozNET;
        private readonly Image largeImageIE;
        private readonly Image largeImageSafari;
        private readonly Image largeImageOpera;
        private readonly Image largeImageEdge;
        private readonly Image smallImageDefault;
        private readonly Image smallImageChrome;
        private readonly Image smallImageFirefoxMozNET;
        private readonly Image smallImageIE;
        private readonly Image smallImageSafari;
        private readonly Image smallImageOpera;
        private readonly Image smallImageEdge;
        #endregion

        #endregion

        #region Base Override

        /// <summary>
        /// Writes Host and URL nodes, then a Credential block when credentials are supported and
        /// any credential value is present, then any custom nodes. It returns the accumulated text
        /// rather than a complete XML document.
        /// </summary>
        public override string ExportToXml(Connection connection, bool allowPassword)
        {
            StringBuilder builder = new StringBuilder();

            // Resolved once so that every host and credential lookup below reads from the same
            // engine.
            var engine = EngineCurrencyManager.EngineOrDefault(connection);

            ExportXmlManager.AddXmlNode(builder, "Host", ConnectionTypeManager.GetHost(connection, false, engine), true);
            ExportXmlManager.AddXmlNode(builder, "URL", connection.WebBrowserUrl, true);
            builder.AppendLine();

            if (SupportCredentials)
            {
                string userName = ConnectionTypeManager.GetHostUserName(connection, false, engine);
                string domain = ConnectionTypeManager.GetHostDomain(connection, false, engine);
                string password = ConnectionTypeManager.GetHostPassword(connection, engine: engine);
                // The block is skipped only when user name, domain and password are all null or
                // empty. If only a password is stored and revealing is refused, a Credential
                // element holding just UserName and Domain is still written.
                if (!string.IsNullOrEmpty(userName) || !string.IsNullOrEmpty(domain) || !string.IsNullOrEmpty(password))
                {
                    builder.AppendLine("<Credential>");
                    ExportXmlManager.AddXmlNode(builder, "UserName", ConnectionTypeManager.GetHostUserName(connection, false, engine), true);
                    ExportXmlManager.AddXmlNode(builder, "Domain", ConnectionTypeManager.GetHostDomain(connection, false, engine), true);

                    // Three gates must all pass: the caller's allowPassword, the engine context
                    // not disabling reveal, and the security check. Short-circuiting means
                    // AllowRevealPassword is only called after the first two pass.
                    if (allowPassword && !engine.Context.RevealPasswordDisabled && engine.Security.AllowRevealPassword(connection, false))
                    {
                        ExportXmlManager.AddXmlNode(builder, "Password", ConnectionTypeManager.GetHostPassword(connection, engine: engine), true);
                    }
                    builder.AppendLine("</Credential>");
                }
            }
            // Custom nodes are appended after the Credential block, so they always come last in
            // the output.
            ExportToXmlCustom(connection, builder);
            return builder.ToString();
        }

        /// <summary>
        /// The five base columns are followed by ConnectionSubType and URL from
        /// GetCsvColumnsCustom, seven in all. The order must match GetCsvValues position by
        /// position.
        /// </summary>
        public override string[] GetCsvColumns(Connection connection)
        {
            List<string> columns = new List<string>()
            {
                "Host", "Port", "CredentialUserName", "CredentialDomain", "CredentialPassword"
            };
            GetCsvColumnsCustom(connection, columns);
            return columns.ToArray();
        }

        public override string[] GetCsvValues(Connection connection, bool allowPassword)
        {
            var engine = EngineCurrencyManager.EngineOrDefault(connection);

            string host = ConnectionTypeManager.GetHost(connection, false, engine);
            // A stored port of 8080 becomes "8080"; zero or a negative value becomes an empty
            // string instead of "0".
            string port = connection.HostPort > 0 ? connection.HostPort.ToString(CultureInfo.InvariantCulture) : string.Empty;
            // Defaults stay empty when credentials are unsupported or the password may not be
            // revealed, so each value keeps its column position.
            string userName = string.Empty;
            string domain = string.Empty;
            string password = string.Empty;
            if (SupportCredentials)
            {
                userName = ConnectionTypeManager.GetHostUserName(connection, false, engine);
                domain = ConnectionTypeManager.GetHostDomain(connection, false, engine);
                // Same three reveal gates as ExportToXml; when any fails the password column stays
                // empty while user name and domain are still exported.
                if (allowPassword && !engine.Context.RevealPasswordDisabled && engine.Security.AllowRevealPassword(connection, false))
                {
                    password = ConnectionTypeManager.GetHostPassword(connection, engine: engine);
                }
            }

            // Order must match the first five columns of GetCsvColumns.
            List<string> values = new List<string>() { host, port, userName, domain, password };
            GetCsvValuesCustom(connection, values);
            return values.ToArray();
        }

        public override int GetDefaultPort(Connection connection)
        {
            if (connection == null)
            {
                return 443;
            }
            if (connection.WebBrowserUrlMain.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
            {
                return 80;
            }
            return 443;
        }

        public override string GetHost(Connection connection)
        {
            return ConnectionBusinessHelper.GetWebBrowserHost(connection);
        }

        public override string GetHostDomain(Connection connection)
        {
            return connection.Web.Domain;
        }

        public override string GetHostFull(Connection connection)
        {
            return connection.WebBrowserUrlMain;
        }

        /// <summary>
        /// Returns the value stored on connection.Web as it stands.
        /// </summary>
        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Default)
        {
            return connection.Web.Password;
        }

        public override int GetHostPort(Connection connection)
        {
            Uri uri;
            Uri.TryCreate(connection.WebBrowserUrlMain, UriKind.Absolute, out uri);
            return uri?.Port ?? 80;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection.Web.UserName;
        }

        public override string GetHostWithPort(Connection connection)
        {
            Uri uri;
            Uri.TryCreate(connection.WebBrowserUrlMain, UriKind.Absolute, out uri);

            if (uri == null)
            {
                return null;
            }

            if (uri.Port == 80)
            {
                return uri.Host;
            }

            return $"{uri.Host}:{uri.Port}";
        }

        public override string GetParameter(Connection connection)
        {
            return connection.WebBrowserUrlMain;
        }

        /// <summary>
        /// Matches the subtype by exact, case-sensitive string equality with each enum member's
        /// name; a null or unrecognised value falls through to base.SvgName. GetLargeImage and
        /// GetSmallImage use the same mapping, so a new subtype needs an entry in all three.
        /// </summary>
        public override string GetSvgName(string connectionSubType)
        {
            if (connectionSubType == WebBrowserApplication.WebWindow.ToString())
            {
                return SvgNames.Web;
            }
            if (connectionSubType == WebBrowserApplication.FireFoxMozNetControl.ToString())
            {
                return SvgNames.Firefox;
            }
            if (connectionSubType == WebBrowserApplication.IExplore.ToString())
            {
                return SvgNames.IE;
            }
            if (connectionSubType == WebBrowserApplication.GoogleChrome.ToString())
            {
                return SvgNames.GoogleChrome;
            }
            if (connectionSubType == WebBrowserApplication.Safari.ToString())
            {
                return SvgNames.Safari;
            }
            if (connectionSubType == WebBrowserApplication.Opera.ToString())
            {
                return SvgNames.Opera;
            }
            if (connectionSubType == WebBrowserApplication.Edge.ToString())
            {
                return SvgNames.Edge;
            }

            return base.SvgName;
        }

        public override string GetUrl(Connection connection)
        {
            return connection.WebBrowserUrlMain;
        }

        /// <summary>
        /// The subtype is ignored, so every subtype string matches as long as the connection type
        /// is equal.
        /// </summary>
        public override bool IsOfType(ConnectionType connectionType, string connectionSubType)
        {
            return this.ConnectionType == connectionType;
        }

        /// <summary>
        /// Enum.TryParse is case-sensitive here, and it also accepts numeric strings. A string that
        /// fails to parse leaves the connection's current browser application unchanged.
        /// </summary>
        public override void SetConnectionSubType(Connection connection, string connectionSubType)
        {
            WebBrowserApplication result;
            if(Enum.TryParse(connectionSubType, out result))
            {
                connection.WebBrowserApplication = result;
            }
        }

        /// <summary>
        /// Null or empty input is ignored. Input starting with "http" is stored as the URL. Any
        /// other input is treated as a host: it is substituted into placeholders in the current
        /// URL, or else wrapped in an https or http scheme.
        /// </summary>
        public override void SetHost(Connection connection, string host)
        {
            if (string.IsNullOrEmpty(host))
            {
                return;
            }
            if (host.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                if (host.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && connection.Web.ForceHttps)
                {
                    host = System.Text.RegularExpressions.Regex.Replace(host, "http://", "https://", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                connection.WebBrowserUrl = host;
            }
            else
            {
                // The extracted port is only used below to decide between https and http; it is
                // not written anywhere itself.
                int port = ConnectionBusinessHelper.ExtractPort(host);
                // When the current URL is a template holding any of the three host placeholders,
                // the host is substituted into it and the rest of the URL is kept. Once
                // substituted the placeholders are gone, so a later call takes one of the other
                // branches and replaces the whole URL.
                if (connection.WebBrowserUrl?.Contains(VariableManager.HostVariable) == true || connection.WebBrowserUrl?.Contains(VariableManager.HostParentVariable) == true || connection.WebBrowserUrl?.Contains(VariableManager.HostWithoutDomainVariable) == true)
                {
                    connection.WebBrowserUrl = connection.WebBrowserUrl.Replace(VariableManager.HostVariable, host);
                    connection.WebBrowserUrl = connection.WebBrowserUrl.Replace(VariableManager.HostParentVariable, host);
                    // Only this placeholder gets the host with its domain stripped by
                    // GetHostWithoutDomain; the other two receive the host exactly as given.
                    connection.WebBrowserUrl = connection.WebBrowserUrl.Replace(VariableManager.HostWithoutDomainVariable, VariableManager.GetHostWithoutDomain(host));
                }
                else if (port == 443 || connection.Web.ForceHttps)
                {
                    // Reached for an explicit port 443 or when ForceHttps is set. The host passes
                    // through TrimPort in both cases, so with ForceHttps a host such as
                    // "server:8080" also goes through port trimming.
                    connection.WebBrowserUrl = "https://" + ConnectionBusinessHelper.TrimPort(host);
                }
                else
                {
                    connection.WebBrowserUrl = "http://" + host;
                }
            }
        }

        public override void SetHostDomain(Connection connection, string domain)
        {
            connection.Web.Domain = domain;
        }

        /// <summary>
        /// Stores the value verbatim, without the ForceHttps rewrite or placeholder substitution
        /// that SetHost applies.
        /// </summary>
        public override void SetHostFull(Connection connection, string host)
        {
            connection.WebBrowserUrl = host;
        }

        /// <summary>
        /// Always reports success, since the password is simply stored on connection.Web.
        /// </summary>
        public override bool SetHostPassword(Connection connection, string password)
        {
            connection.Web.Password = password;
            return true;
        }

        /// <summary>
        /// Replaces the "$DYNAMIC_PORT$" token in the current URL with the port, then routes the
        /// result through SetHost. A result starting with "http" therefore also gets the ForceHttps
        /// rewrite. If the token is absent, the URL is re-set otherwise unchanged.
        /// </summary>
        public override void SetHostPort(Connection connection, int port)
        {
            SetHost(connection, connection.WebBrowserUrl.Replace("$DYNAMIC_PORT$", port.ToString()));
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            connection.Web.UserName = userName;
        }

        /// <summary>
        /// These become the sixth and seventh columns, after the five base columns.
        /// </summary>
        protected override void GetCsvColumnsCustom(Connection connection, List<string> columns)
        {
            columns.AddRange(new[] { "ConnectionSubType", "URL" });
        }

        protected override void GetCsvValuesCustom(Connection connection, List<string> values)
        {
            // Supplies the values for the two custom columns in the same order: the subtype's enum
            // name, then the main URL.
            values.AddRange(new[] { connection.WebBrowserApplication.ToString(), connection.WebBrowserUrlMain });
        }

        #endregion

        #region Images Override

        /// <summary>
        /// Returns the cached large image for a recognised subtype name, matched exactly and
        /// case-sensitively. Anything else, including null, falls through to the base class's
        /// DefaultLargeImage.
        /// </summary>
        public override Image GetLargeImage(string connectionSubType)
        {
            if (connectionSubType == WebBrowserApplication.WebWindow.ToString())
            {
                return largeImageDefault;
            }
            if (connectionSubType == WebBrowserApplication.FireFoxMozNetControl.ToString())
            {
                return largeImageFirefoxMozNET;

            }
            if (connectionSubType == WebBrowserApplication.IExplore.ToString())
            {
                return largeImageIE;
            }
            if (connectionSubType == WebBrowserApplication.GoogleChrome.ToString())
            {
                return largeImageChrome;
            }
            if (connectionSubType == WebBrowserApplication.Safari.ToString())
            {
                return largeImageSafari;
            }
            if (connectionSubType == WebBrowserApplication.Opera.ToString())
            {
                return largeImageOpera;
            }
            if (connectionSubType == WebBrowserApplication.Edge.ToString())
            {
                return largeImageEdge;
            }
            return DefaultLargeImage;
        }

        /// <summary>
        /// Small-image counterpart of GetLargeImage with the same subtype matching; unmatched names
        /// fall back to DefaultSmallImage.
        /// </summary>
        public override Image GetSmallImage(string connectionSubType)
        {
            if (connectionSubType == WebBrowserApplication.WebWindow.ToString())
            {
                return smallImageDefault;
            }
            if (connectionSubType == WebBrowserApplication.FireFoxMozNetControl.ToString())
            {
                return smallImageFirefoxMozNET;
            }
            if (connectionSubType == WebBrowserApplication.IExplore.ToString())
            {
                return smallImageIE;
            }
            if (connectionSubType == WebBrowserApplication.GoogleChrome.ToString())
            {
                return smallImageChrome;
            }
            if (connectionSubType == WebBrowserApplication.Safari.ToString())
            {
                return smallImageSafari;
            }
            if (connectionSubType == WebBrowserApplication.Opera.ToString())
            {
                return smallImageOpera;
            }
            if (connectionSubType == WebBrowserApplication.Edge.ToString())
            {
                return smallImageEdge;
            }

            return DefaultSmallImage;
        }
        #endregion
    }
}
