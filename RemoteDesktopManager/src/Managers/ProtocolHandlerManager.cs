using System;
using System.Collections.Generic;
using System.Security;
using System.Text.RegularExpressions;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ProtocolHandlerManager
    {
        /// <summary>
        /// The hosts of the links a report's page holds: "SessionUrl" carries a command and its entry id in its
        /// query (the command "Connect" selects the entry), "SessionUrlOpen" the entry and its data source.
        /// </summary>
        public const string ProtocolHandlerName = "SessionUrl";
        /// <summary>
        /// The host written into links that open an entry together with its data source.
        /// </summary>
        public const string ProtocolHandlerNameGateway = "SessionUrlOpen";
        /// <summary>
        /// Holds the same text as ProtocolHandlerName.
        /// </summary>
        public const string ProtocolHandlerNameSessionUrl = "SessionUrl";
        public const string ConnectionCommand = "Connect";

        /// <summary>
        /// The name-based extractors all go through ExtractUrlOpenParameter. They return an empty
        /// string when the url is null, the name is absent or the pair has no '='.
        /// </summary>
        public static string ExtractAccessRequestIDParameter(this Uri url)
        {
            return ExtractUrlOpenParameter(url, "accessrequestID");
        }

        public static string ExtractDataSourceUrlOpenParameter(this Uri url)
        {
            return ExtractUrlOpenParameter(url, "datasource");
        }

        public static string ExtractPAMCredentialOpenParameter(this Uri url)
        {
            return ExtractUrlOpenParameter(url, "pamcheckoutid");
        }

        /// <summary>
        /// Reads by position, not by name, so the order must match GenerateDaldevelSendUri:
        /// Session, Property, PasswordListId, PamAccountId. Each of the first four pairs must
        /// contain '='.
        /// </summary>
        public static void ExtractDaldevelSendParameter(this Uri url, out string connectionID, out string propertyName, out string passwordListID, out string pamAccountID)
        {
            // The outputs are cleared first, so every early return leaves all four null rather
            // than partly filled.
            connectionID = null;
            propertyName = null;
            passwordListID = null;
            pamAccountID = null;

            if (url == null)
            {
                return;
            }

            // Removing every '?' also removes the "&?" separators that GenerateDaldevelSendUri
            // writes, so "Session=5&?Property=Password" becomes the pairs "Session=5" and
            // "Property=Password".
            var param = url.Query.Replace("?", string.Empty).Split('&');

            // A query with fewer than four pairs yields no values at all, not the ones that are
            // present.
            if (param.Length < 4)
            {
                return;
            }

            connectionID = param[0].Split('=')[1];
            propertyName = param[1].Split('=')[1];
            passwordListID = param[2].Split('=')[1];
            pamAccountID = param[3].Split('=')[1];
        }

        public static void ExtractPAMCredentialsOpenParameter(Uri url, out string checkoutID, out string vaultID)
        {
            checkoutID = null;
            vaultID = null;

            if (url == null)
            {
                return;
            }

            // Positional like ExtractDaldevelSendParameter. The checkout id comes first and the
            // vault id second, matching GeneratePamCheckoutUri.
            var param = url.Query.Replace("?", string.Empty).Split('&');

            if (param.Length < 2)
            {
                checkoutID = param[0].Contains("=") ? param[0].Split('=')[1] : null;
                return;
            }

            checkoutID = param[0].Split('=')[1];
            vaultID = param[1].Split('=')[1];
        }

        public static string ExtractRepositoryUrlOpenParameter(this Uri url)
        {
            return ExtractUrlOpenParameter(url, "repository");
        }

        public static string ExtractSessionUrlOpenParameter(this Uri url)
        {
            return ExtractUrlOpenParameter(url, "session");
        }

        public static string ExtractUserIDUrlOpenParameter(this Uri url)
        {
            return ExtractUrlOpenParameter(url, "userid");
        }

        public static string ExtractUrlDefaultParameter(this Uri url)
        {
            return ExtractUrlOpenParameter(url, "parameter");
        }

        /// <summary>
        /// The action's enum name becomes the host, and the id is written as given, without
        /// encoding.
        /// </summary>
        public static string GenerateAccessRequestUri(ProtocolHandlerAction action, string accessRequestID)
        {
            return $"rdm://{action}?accessrequestID={accessRequestID}";
        }

        public static string GenerateDaldevelSendUri(Connection connection, string propertyName, string passwordListId = "", string pamAccountId = "")
        {
            if (connection == null)
            {
                // Without an entry, a link is produced only for a PAM account id, with Session,
                // Property and PasswordListId left empty. Otherwise the result is an empty string.
                return string.IsNullOrEmpty(pamAccountId) ? string.Empty : $"rdm://daldevelSend?Session=&?Property=&?PasswordListId=&?PamAccountId={pamAccountId}";
            }

            // The "&?" separators are read back by ExtractDaldevelSendParameter, which strips the
            // '?' and splits on '&'.
            return $"rdm://daldevelSend?Session={connection.ID}&?Property={propertyName}&?PasswordListId={passwordListId}&?PamAccountId={pamAccountId}";
        }

        public static string GenerateFilterUri(string value)
        {
            // An empty or null filter gives an empty string instead of a link.
            return string.IsNullOrEmpty(value) ? string.Empty : $"rdm://action?Filter={value}";
        }

        public static string GeneratePamCheckoutUri(PamCheckout pamCheckout, ProtocolHandlerAction action)
        {
            if (pamCheckout == null)
            {
                return string.Empty;
            }

            // Only the three PAM actions have a host name here. Any other action maps to empty,
            // which makes the method return an empty string below.
            var actionName = action switch
            {
                ProtocolHandlerAction.CheckInPam => "checkInPAM",
                ProtocolHandlerAction.ApprovePam => "approvePAM",
                ProtocolHandlerAction.CancelPam => "cancelPAM",
                _ => string.Empty,
            };

            if (string.IsNullOrEmpty(actionName))
            {
                return string.Empty;
            }

            // The vaultID is supported only in cloud mode.
            if (DataSourceManager.IsHub)
            {
                return $"rdm://{actionName}?pamCheckoutID={pamCheckout.ID}&vaultID={pamCheckout.VaultId}";
            }

            return $"rdm://{actionName}?pamCheckoutID={pamCheckout.ID}";
        }

        /// <summary>
        /// Shorthand for the Open action.
        /// </summary>
        public static string GenerateUri(Connection connection) => GenerateUri(connection, ProtocolHandlerAction.Open);

        public static string GenerateUri(Connection connection, ProtocolHandlerAction action)
        {
            if (connection == null)
            {
                return string.Empty;
            }

            // Actions without their own host name, including Open, fall back to "open".
            var actionName = action switch
            {
                ProtocolHandlerAction.Edit => "edit",
                ProtocolHandlerAction.View => "view",
                ProtocolHandlerAction.Select => "select",
                _ => "open",
            };

            if (connection.IsTemplate)
            {
                // Template links carry the template id and an empty "Host=?" value instead of a
                // session. They take no repository.
                return $"rdm://{actionName}?DataSource={DataSourceManager.DBID}&Template={connection.ID}&Host=?";
            }

            // The engine is chosen from the entry itself, not from the current UI engine. The
            // repository it holds is what goes into the link.
            var engine = EngineCurrencyManager.FromConnection(connection);
            var ds = engine.DataSource;
            var repo = string.Empty;

            if (connection.IsPrivate || ds.Security.IsRepositorySupported)
            {
                repo = "&Repository=" + engine.RepositoryID;
            }

            return $"rdm://{actionName}?DataSource={DataSourceManager.DBID}{repo}&Session={connection.ID}";
        }

        public static string GenerateUriExecuteAction(ProtocolHandlerExecuteAction parameter, string id = null)
        {
            // Both the host and the parameter value are enum names. The optional id is appended as
            // a second pair that ExtractIDParameter can read back.
            string uri = $"rdm://{ProtocolHandlerAction.ExecuteAction}?parameter={parameter}";

            if (!string.IsNullOrEmpty(id))
            {
                uri += "&id=" + id;
            }

            return uri;
        }

        public static string ExtractIDParameter(this Uri url)
        {
            return ExtractUrlOpenParameter(url, "id");
        }

        public static string GenerateUriAction(ProtocolHandlerAction action, string parameter = null)
        {
            if (!string.IsNullOrEmpty(parameter))
            {
                // Without a parameter the link is only the scheme and the action name, with no
                // query.
                return $"rdm://{action}?parameter={parameter}";
            }

            return $"rdm://{action}";
        }

        /// <summary>
        /// Hands the parsed link to AutoOpenManager by setting its static properties. The return
        /// value is null on both paths.
        /// </summary>
        public static int? Process(string argument)
        {
            var info = ParseUri(argument);

            // The && tests bind tighter than ||, so the no-parameter case applies when parsing
            // failed, or when the data source, session, template, filter and host are all empty.
            if (info == null || string.IsNullOrEmpty(info.DataSourceID) && string.IsNullOrEmpty(info.ConnectionID) && string.IsNullOrEmpty(info.TemplateID) && string.IsNullOrEmpty(info.Filter) && string.IsNullOrEmpty(info.HostName))
            {
                AutoOpenManager.Action = ProtocolHandlerAction.OpenedWithNoParameters;
                return null;
            }

            AutoOpenManager.Action = info.Action;
            // The data source and session ids are converted with ToGuid even when one of them is
            // empty. Only one connection id is ever passed on.
            AutoOpenManager.DataSourceID = info.DataSourceID.ToGuid();
            AutoOpenManager.ConnectionIDs = new[] { info.ConnectionID.ToGuid() };

            AutoOpenManager.CredentialID = info.CredentialID;
            AutoOpenManager.DynamicCredentialID = info.DynamicCredentialID;
            AutoOpenManager.Department = info.Department;
            AutoOpenManager.Repository = info.Repository;

            AutoOpenManager.HostName = info.HostName;
            AutoOpenManager.PortText = info.PortText;
            AutoOpenManager.UserName = info.UserName;
            AutoOpenManager.Domain = info.Domain;
            AutoOpenManager.Password = info.Password;
            AutoOpenManager.RDGateway = info.RDGateway;

            AutoOpenManager.TabPageText = info.TabPage;
            AutoOpenManager.TabTitle = info.TabTitle;

            AutoOpenManager.TemplateID = info.TemplateID;
            AutoOpenManager.Filter = info.Filter;

            AutoOpenManager.CustomField1 = info.CustomField1;
            AutoOpenManager.CustomField2 = info.CustomField2;
            AutoOpenManager.CustomField3 = info.CustomField3;
            AutoOpenManager.CustomField4 = info.CustomField4;
            AutoOpenManager.CustomField5 = info.CustomField5;

            return null;
        }

        /// <summary>
        /// Matches the pair by prefix rather than by exact name (see GetParameterIndex). It returns
        /// the text between the first and second '=', so "session=5" gives "5".
        /// </summary>
        private static string ExtractUrlOpenParameter(Uri url, string paramName)
        {
            if (url == null)
            {
                return string.Empty;
            }

            // Dropping every '?' lets both "&" and "&?" separated queries split into the same
            // pairs.
            var param = url.Query.Replace("?", string.Empty).Split('&');

            var index = GetParameterIndex(param, paramName);

            if (index < 0)
            {
                return string.Empty;
            }

            param = param[index].Split('=');

            // A pair such as "session" with no '=' splits into one piece and gives an empty
            // string.
            return param.IsNullOrEmpty() || param.Length < 2
                ? string.Empty
                : param[1];
        }

        /// <summary>
        /// A missing key gives an empty string, never null, so results can be tested with
        /// string.IsNullOrEmpty. By default the stored value is passed through UrlDecode.
        /// </summary>
        private static string GetParameter(Dictionary<string, string> parameters, string property, bool decode = true)
        {
            if (!parameters.ContainsKey(property))
            {
                return string.Empty;
            }

            return decode ? parameters[property].UrlDecode() : parameters[property];
        }

        /// <summary>
        /// Returns the first element that begins with the name, ignoring case, or -1 when none
        /// does.
        /// </summary>
        private static int GetParameterIndex(string[] values, string paramName)
        {
            for (var i = 0; i < values.Length; ++i)
            {
                if (values[i].StartsWith(paramName, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }

            return -1;
        }

        private static Dictionary<string, string> ParseQueryString(string query)
        {
            // When the text has no '?', IndexOf gives -1 and the +1 makes the substring start at
            // 0, so the whole text is parsed.
            var index = query.Substring(query.IndexOf("?", StringComparison.Ordinal) + 1).Split('&');

            var pairs = new Dictionary<string, string>();

            foreach (var element in index)
            {
                var param = element.Split('=');

                // Only pieces that split into exactly two parts are kept, so a value containing
                // '=' or a bare key is dropped. Keys are upper-cased so lookups use names like
                // "SESSION", and a repeated key makes Dictionary.Add throw.
                if (param.Length == 2)
                {
                    pairs.Add(param[0].ToUpper(), param[1]);
                }
            }

            return pairs;
        }

        /// <summary>
        /// Returns null for empty input, for text that fails the absolute web-url check, or for a
        /// host that is not one of the five known actions. Process treats each of these as opened
        /// with no parameters.
        /// </summary>
        private static ProtocolHandlerResult ParseUri(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            // The argument is decoded once here, and individual values may be decoded again by
            // GetParameter.
            value = value.UrlDecode();

            // On windows workstation the value ends always with a '/' that will cause Utils function to fail
            value = value.TrimEnd('/');

            // The Uri class uses the backslash "\" to denote directory path for URIs, but it doesn't escape the backslash character
            // specify the standard resource, or object, on that server
            // For absolute pathname, the convention is to use the slash "/" as a delimiter.
            value = value.Replace("\\", "%5C");

            // Spaces are encoded so the text can pass the url validation and Uri construction
            // below.
            value = value.Replace(" ", "%20");

            // we want to support a filter with a '&' in it. So we find, extract, replace and normalize
            // find the filter
            var pattern = "Filter=\"((?!\").)*\"";

            // When no quoted filter exists, the match text is empty. The Regex.Replace below then
            // finds nothing and leaves the value unchanged.
            var filter = Regex.Match(value, pattern).ToString().Replace("\"", string.Empty);

            // 'escape' the &
            value = Regex.Replace(value, pattern, filter);

            // Rejecting invalid text here keeps the Uri constructor below from receiving malformed
            // input.
            if (!ValidationHelper.IsValidWebUrl(value, UriKind.Absolute))
            {
                return null;
            }

            var url = new Uri(value);

            var parameters = ParseQueryString(url.Query);

            // The host is the action, compared in upper case, so "Open", "open" and "OPEN" all
            // select ProtocolHandlerAction.Open.
            var actionName = url.Host.ToUpperInvariant();

            var action = actionName switch
            {
                var _ when string.Equals(actionName, "OPEN", StringComparison.Ordinal) => ProtocolHandlerAction.Open,
                var _ when string.Equals(actionName, "FIND", StringComparison.Ordinal) => ProtocolHandlerAction.Find,
                var _ when string.Equals(actionName, "VIEW", StringComparison.Ordinal) => ProtocolHandlerAction.View,
                var _ when string.Equals(actionName, "EDIT", StringComparison.Ordinal) => ProtocolHandlerAction.Edit,
                var _ when string.Equals(actionName, "SELECT", StringComparison.Ordinal) => ProtocolHandlerAction.Select,
                _ => ProtocolHandlerAction.None,
            };

            if (action == ProtocolHandlerAction.None)
            {
                return null;
            }

            // The DATASOURCE value is the DBID that GenerateUri writes. It is resolved through
            // DataSourceManager.FindDataSourceIDByDBID rather than used directly.
            var info = new ProtocolHandlerResult
            {
                Action = action,
                DataSourceID = DataSourceManager.FindDataSourceIDByDBID(GetParameter(parameters, "DATASOURCE")),
                Department = GetParameter(parameters, "DEPARTMENT"),
                Repository = GetParameter(parameters, "REPOSITORY"),
                ConnectionID = GetParameter(parameters, "SESSION"),
                CredentialID = GetParameter(parameters, "CREDENTIAL"),
                DynamicCredentialID = GetParameter(parameters, "DYNAMICCREDENTIAL"),
                TemplateID = GetParameter(parameters, "TEMPLATE"),
                RDGateway = GetParameter(parameters, "RDGATEWAY"),
            };

            // The host is read only when the current UI engine has no data source settings or its
            // settings allow a host override. Otherwise HostName stays null. HOST takes
            // precedence, and HOSTNAME is used only when HOST is empty.
            if (!EngineCurrencyManager.CurrentUIEngine.SupportDataSourceSettings ||
                EngineCurrencyManager.CurrentUIEngine.DataSourceSettings.AllowHostOverride)
            {
                info.HostName = GetParameter(parameters, "HOST");

                if (string.IsNullOrEmpty(info.HostName))
                {
                    info.HostName = GetParameter(parameters, "HOSTNAME");
                }
            }

            info.PortText = GetParameter(parameters, "PORT");
            info.UserName = GetParameter(parameters, "USERNAME");
            info.Domain = GetParameter(parameters, "DOMAIN");
            // The password is wrapped in a SecureString as soon as it is read, and it stays in
            // that form through Process.
            info.Password = GetParameter(parameters, "PASSWORD").ToSecureString();
            info.TabPage = GetParameter(parameters, "TABPAGE");

            info.CustomField1 = GetParameter(parameters, "CUSTOMFIELD1");
            info.CustomField2 = GetParameter(parameters, "CUSTOMFIELD2");
            info.CustomField3 = GetParameter(parameters, "CUSTOMFIELD3");
            info.CustomField4 = GetParameter(parameters, "CUSTOMFIELD4");
            info.CustomField5 = GetParameter(parameters, "CUSTOMFIELD5");

            info.TabTitle = GetParameter(parameters, "TITLE");

            // A non-empty TABTITLE replaces any TITLE value.
            var tabTitle = GetParameter(parameters, "TABTITLE");
            if (!string.IsNullOrEmpty(tabTitle))
            {
                // Some product are using TABTITLE, we want it as the main title.
                info.TabTitle = tabTitle;
            }

            info.Filter = GetParameter(parameters, "FILTER");

            return info;
        }

        /// <summary>
        /// Filled only by ParseUri and copied field by field into AutoOpenManager by Process.
        /// HostName is left null when host override is not allowed, and Password holds the PASSWORD
        /// value as a SecureString.
        /// </summary>
        public class ProtocolHandlerResult
        {
            public ProtocolHandlerAction Action { get; set; }
            public string ConnectionID { get; set; }
            public string CredentialID { get; set; }

            public string CustomField1 { get; set; }
            public string CustomField2 { get; set; }
            public string CustomField3 { get; set; }
            public string CustomField4 { get; set; }
            public string CustomField5 { get; set; }

            public string DataSourceID { get; set; }
            public string Department { get; set; }
            public string Domain { get; set; }
            public string DynamicCredentialID { get; set; }
            public string Filter { get; set; }
            public string HostName { get; set; }
            public SecureString Password { get; set; }
            public string PortText { get; set; }
            public string RDGateway { get; set; }
            public string Repository { get; set; }
            public string TabPage { get; set; }
            public string TabTitle { get; set; }
            public string TemplateID { get; set; }
            public string UserName { get; set; }
        }
    }
}
