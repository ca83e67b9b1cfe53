/*
 * Reads passwords, password lists, one-time passwords and the API key type from a Passwordstate
 * web server configured by a CredentialsConnection entry. Each public reader picks one of three
 * endpoint templates: API key in the query, API key in a header, or the winapi path with network
 * credentials. It then hands the template to GetObject. GetObject fills the template, sends a
 * synchronous GET and deserializes the XML reply into the requested type. When no reply is read,
 * GetObject returns an empty array or a default instance rather than null, recording any exception
 * in LastError. GetPassword(int) and GetPasswordList(int) fetch the whole list and filter it
 * locally.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class PasswordstateReader : IDisposable
    {
        public const string NAME_FORMAT = "{0} ({1})";
        /// <summary>
        /// GetObject fills these placeholders: {0} is the API key (empty when it goes in a header),
        /// {1} is "xml", {2} is the password list ID and {3} is the password ID. Variants without
        /// {0} drop the key from the query. string.Format ignores arguments that a template does
        /// not use.
        /// </summary>
        private const string PASSWORDSTATE_APIKEYTYPE = "api/remotedesktopmanager/?apikey={0}&ReturnKeyType&format={1}";
        private const string PASSWORDSTATE_APIKEYTYPE_NOAPIKEY = "api/remotedesktopmanager/?ReturnKeyType&format={1}";
        private const string PASSWORDSTATE_OTP = "api/onetimepassword/{3}?apikey={0}&format={1}";
        private const string PASSWORDSTATE_OTP_NOAPIKEY = "api/onetimepassword/{3}?format={1}";
        private const string PASSWORDSTATE_OTP_WINAPI = "winapi/onetimepassword/{3}?format={1}";
        private const string PASSWORDSTATE_PASSWORD = "api/passwords/{3}?apikey={0}&format={1}";
        private const string PASSWORDSTATE_PASSWORD_NOAPIKEY = "api/passwords/{3}?format={1}";
        private const string PASSWORDSTATE_PASSWORD_WINAPI = "winapi/passwords/{3}?format={1}";
        private const string PASSWORDSTATE_PASSWORDLISTS = "api/remotedesktopmanager/?apikey={0}&format={1}";
        private const string PASSWORDSTATE_PASSWORDLISTS_NOAPIKEY = "api/remotedesktopmanager/?format={1}";
        private const string PASSWORDSTATE_PASSWORDLISTS_WINAPI = "winapi/remotedesktopmanager/?format={1}";
        private const string PASSWORDSTATE_PASSWORDS = "api/remotedesktopmanager/{2}?apikey={0}&format={1}";
        private const string PASSWORDSTATE_PASSWORDS_NOAPIKEY = "api/remotedesktopmanager/{2}?format={1}";
        private const string PASSWORDSTATE_PASSWORDS_WINAPI = "winapi/remotedesktopmanager/{2}?format={1}";
        private readonly CredentialsConnection credentialConnection;

        public PasswordstateReader(CredentialsConnection credential)
        {
            this.credentialConnection = credential;
        }

        public Exception LastError { get; private set; }

        /// <summary>
        /// -1 on the entry means no password has been chosen yet.
        /// </summary>
        public bool PromptForPassword
        {
            get { return credentialConnection.PasswordstatePasswordID == -1; }
        }

        public bool PromptForPasswordList
        {
            get { return credentialConnection.PasswordstatePasswordListID == -1; }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Request failures are already handled inside GetObject. This catch turns into null the
        /// exceptions raised before the request is sent, such as an unparsable PasswordstateWebUrl
        /// in UriBuilder.
        /// </summary>
        public Otp GetOTP()
        {
            try
            {
                if (credentialConnection.PasswordstateAPIMode == PasswordStateApiMode.Database)
                {
                    return credentialConnection.PasswordStateSendAPIKeyThroughHeader ? (Otp)GetObject(typeof(Otp), PASSWORDSTATE_OTP_NOAPIKEY) : (Otp)GetObject(typeof(Otp), PASSWORDSTATE_OTP);
                }
                else
                {
                    return (Otp)GetObject(typeof(Otp), PASSWORDSTATE_OTP_WINAPI);
                }
            }
            catch
            {
                return null;
            }
        }

        public Password GetPassword()
        {
            try
            {
                if (credentialConnection.PasswordstateAPIMode == PasswordStateApiMode.Database)
                {
                    // The endpoint replies with an array. FirstOrDefault gives null when GetObject
                    // fell back to an empty array.
                    return credentialConnection.PasswordStateSendAPIKeyThroughHeader ? ((Password[])GetObject(typeof(Password[]), PASSWORDSTATE_PASSWORD_NOAPIKEY)).FirstOrDefault() : ((Password[])GetObject(typeof(Password[]), PASSWORDSTATE_PASSWORD)).FirstOrDefault();
                }
                else
                {
                    return ((Password[])GetObject(typeof(Password[]), PASSWORDSTATE_PASSWORD_WINAPI)).FirstOrDefault();
                }
            }
            catch
            {
                return null;
            }
        }

        public RDMPassword GetPassword(int passwordID)
        {
            // Fetches every password in the entry's configured list ({2}) and matches on ID,
            // returning null when none matches. Unlike GetOTP, exceptions raised while building
            // the request reach the caller.
            return this.GetPasswords().FirstOrDefault((RDMPassword pl) => pl.PasswordID == passwordID);
        }

        public RDMPasswordList GetPasswordList(int passwordListID)
        {
            return this.GetPasswordLists().FirstOrDefault((RDMPasswordList pl) => pl.PasswordListID == passwordListID);
        }

        public RDMPasswordList[] GetPasswordLists()
        {
            // The API key travels in the query or in a header only in Database mode; in Windows
            // API mode, authentication relies on the network credentials set in GetObject.
            if (credentialConnection.PasswordstateAPIMode == PasswordStateApiMode.Database)
            {
                return credentialConnection.PasswordStateSendAPIKeyThroughHeader ? (RDMPasswordList[])GetObject(typeof(RDMPasswordList[]), PASSWORDSTATE_PASSWORDLISTS_NOAPIKEY) : (RDMPasswordList[])GetObject(typeof(RDMPasswordList[]), PASSWORDSTATE_PASSWORDLISTS);
            }
            else
            {
                return (RDMPasswordList[])GetObject(typeof(RDMPasswordList[]), PASSWORDSTATE_PASSWORDLISTS_WINAPI);
            }
        }

        public RDMPassword[] GetPasswords()
        {
            if (credentialConnection.PasswordstateAPIMode == PasswordStateApiMode.Database)
            {
                return credentialConnection.PasswordStateSendAPIKeyThroughHeader ? (RDMPassword[])GetObject(typeof(RDMPassword[]), PASSWORDSTATE_PASSWORDS_NOAPIKEY) : (RDMPassword[])GetObject(typeof(RDMPassword[]), PASSWORDSTATE_PASSWORDS);
            }
            else
            {
                return (RDMPassword[])GetObject(typeof(RDMPassword[]), PASSWORDSTATE_PASSWORDS_WINAPI);
            }
        }

        public RDMAPIKeyType GetRDMAPIKeyType()
        {
            return credentialConnection.PasswordStateSendAPIKeyThroughHeader ? (RDMAPIKeyType)GetObject(typeof(RDMAPIKeyType), PASSWORDSTATE_APIKEYTYPE_NOAPIKEY) : (RDMAPIKeyType)GetObject(typeof(RDMAPIKeyType), PASSWORDSTATE_APIKEYTYPE);
        }

        public string GetUserName(string passwordId)
        {
            return null;
        }

        public bool IsSystemApiKey()
        {
            var apikeytype = credentialConnection.PasswordStateSendAPIKeyThroughHeader ? (RDMAPIKeyType)GetObject(typeof(RDMAPIKeyType), PASSWORDSTATE_APIKEYTYPE_NOAPIKEY) : (RDMAPIKeyType)GetObject(typeof(RDMAPIKeyType), PASSWORDSTATE_APIKEYTYPE);
            return apikeytype.IsSystemApiKey;
        }

        public bool Validate()
        {
            // Each call makes its own request. After a failed request, the flags of the
            // default-constructed RDMAPIKeyType decide the result.
            var apikeytype = credentialConnection.PasswordStateSendAPIKeyThroughHeader ? (RDMAPIKeyType)GetObject(typeof(RDMAPIKeyType), PASSWORDSTATE_APIKEYTYPE_NOAPIKEY) : (RDMAPIKeyType)GetObject(typeof(RDMAPIKeyType), PASSWORDSTATE_APIKEYTYPE);
            if (apikeytype.IsInvalidKey)
            {
                UIService.ShowErrorMessage(Properties.MsgResources.PasswordstateApiKeyIsInvalid);
                return false;
            }

            // A key that is valid but neither a password-list key nor a system key gives false
            // without any message.
            return (apikeytype.IsPasswordListKey || apikeytype.IsSystemApiKey);
        }

        private object GetObject(Type type, string path)
        {
            // Cleared first so that LastError describes only the latest request.
            this.LastError = null;
            UriBuilder path1 = new UriBuilder(credentialConnection.PasswordstateWebUrl);
            // The entry's port replaces any port written in the web URL.
            path1.Port = credentialConnection.PasswordstatePort;

            // Example: the PASSWORDSTATE_PASSWORDS template, list ID 12 and the key in the query
            // give "api/remotedesktopmanager/12?apikey=<key>&format=xml".
            path = string.Format(path,
                credentialConnection.PasswordStateSendAPIKeyThroughHeader ? string.Empty : credentialConnection.PasswordstateAPIKey,
                "xml",
                credentialConnection.PasswordstatePasswordListID,
                credentialConnection.PasswordstatePasswordID);

            // Path and query are set separately because UriBuilder.Path would escape a '?'. Split
            // always returns at least one element, so the path is always assigned.
            var queyparams = path.Split('?');

            if (queyparams.Length > 0)
            {
                path1.Path = queyparams[0];
                if (queyparams.Length > 1)
                {
                    path1.Query = queyparams[1];
                }
            }

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(path1.Uri);
            // A 10-second limit for the blocking GetResponse call; a timeout surfaces as an
            // exception stored in LastError.
            request.Timeout = 10000;

            if (this.credentialConnection.PasswordStateSendAPIKeyThroughHeader)
            {
                // In header mode, {0} was filled with an empty string, so the key is sent only
                // here.
                request.Headers.Add("APIKey", this.credentialConnection.PasswordstateAPIKey);
            }

            var engine = EngineCurrencyManager.CurrentUIEngine;

            // Network credentials are attached only for the winapi endpoints; Database mode relies
            // on the API key alone.
            if (credentialConnection.PasswordstateAPIMode == PasswordStateApiMode.WindowsApi)
            {
                if (credentialConnection.PasswordStateUseDefaultCredentials)
                {
                    request.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                else
                {
                    NetworkCredential credentials = new NetworkCredential();
                    if (credentialConnection.PasswordstateUseMyAccountSettings)
                    {
                        DataSourceUserSettings settings = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.PasswordstateSaveLocation, engine);

                        // Windows uses the current user's network credentials, Custom uses the
                        // stored user, domain and password, and Connection borrows another entry's
                        // host credentials. Any other mode leaves request.Credentials unset.
                        switch (settings.PasswordstateCredentialMode)
                        {
                            case CredentialMode.Windows:
                                request.Credentials = CredentialCache.DefaultNetworkCredentials;
                                break;
                            case CredentialMode.Custom:
                                credentials.UserName = settings.PasswordstateUsername;
                                credentials.Domain = settings.PasswordstateDomain;
                                credentials.Password = settings.PasswordstatePassword;
                                request.Credentials = credentials;
                                break;
                            case CredentialMode.Connection:
                                Connection passwordstateConnection = engine.FindConnection(settings.PasswordstateCredentialID);
                                // When the referenced entry no longer exists, empty credentials
                                // are sent rather than none.
                                if (passwordstateConnection == null)
                                {
                                    credentials.UserName = string.Empty;
                                    credentials.Domain = string.Empty;
                                    credentials.Password = string.Empty;
                                }
                                else
                                {
                                    credentials.UserName = passwordstateConnection.HostUserName;
                                    credentials.Domain = passwordstateConnection.HostDomain;
                                    credentials.Password = passwordstateConnection.HostPassword;
                                }
                                request.Credentials = credentials;
                                break;
                        }
                    }
                    else
                    {
                        credentials.UserName = credentialConnection.PasswordstateUsername;
                        credentials.Domain = credentialConnection.PasswordstateDomain;
                        credentials.Password = credentialConnection.PasswordstatePassword;
                        request.Credentials = credentials;
                    }
                }
            }

            try
            {
                // Error statuses from GetResponse arrive as a WebException and land in the catch.
                // A non-OK success status simply falls through to the empty fallback.
                using var response = (HttpWebResponse)request.GetResponse();

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    using (var stream = response.GetResponseStream())
                    {
                        if (stream != null)
                        {
                            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                var rawString = reader.ReadToEnd();
                                // Rewrites the element casing and the winapi data-contract
                                // namespace to what the deserializer expects, so replies from both
                                // API modes load into the same types.
                                rawString = rawString
                                    .Replace("<UserName>", "<Username>")
                                    .Replace("</UserName>", "</Username>")
                                    .Replace("http://schemas.datacontract.org/2004/07/PasswordstateWinAPI", "http://schemas.datacontract.org/2004/07/PasswordstateAPI");

                                return SerializationManager.LoadObjectFromString(rawString, type, false, "http://schemas.datacontract.org/2004/07/PasswordstateAPI");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.LastError = ex;
            }

            // Array types get a zero-length array, and other types get their parameterless
            // constructor. Callers can therefore index or call FirstOrDefault without checking for
            // null.
            return type.IsArray ? Activator.CreateInstance(type, 0) : Activator.CreateInstance(type);
        }
    }
}
