/*
 * Runs a loopback HTTP listener that a browser extension calls to pair with the application, list
 * the entries that match a page URL, fetch one entry's credentials, add or update entries, and
 * query what the linker supports. StartHttp creates the listener and a background thread. Its Run
 * loop keeps one BeginGetContext pending, and each accepted request goes to DoRequestHandlerV2,
 * which checks the origin, the lock state, the options and the application key, then dispatches on
 * the raw URL. Pairing stores a mixed key in the sensitive options under a new login id; later
 * requests carry that login id and a payload encrypted with that key, and their responses are
 * encrypted with the same key. Entry lookup gathers the extension-enabled entries, applies their
 * variables, and compares URLs using each entry's own compare type. Instance state is limited to
 * the listener, its thread, the volatile stopped flag and a domain parser that is built on first
 * use.
 */
using Core.Ava.Interfaces;
using Core.Ava.Services;
using Core.Graphics;
using Core.Models.Browser;
using Core.Models.CredentialType;
using Core.Models.Hosts;
using Core.Models.Http;
using Core.Models.PasswordList;
using Core.Models.PasswordList.FormFields;
using Core.Models.PasswordList.JsonMessages;
using Core.Services;
using Core.Services.Interfaces;
using Core.Utilities;
using DataLibrary.Models;
using DataLibrary.Models.Entry;
using DataLibrary.Models.Option;
using DataLibrary.ProprietaryExtensions;
using DataLibrary.Services;
using DataLibrary.Services.HostTypeService.Wmi;
using DataLibrary.Utilities;
using Daldevel.Cryptography;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Nager.PublicSuffix;
using RemoteDesktopManager.AddOn;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using CredentialInfo = RemoteDesktopManager.AddOn.CredentialInfo;
using CryptoUtils = Daldevel.Cryptography.Utils;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Everything that touches the listener's lifetime or the cached domain parser is an instance
    /// member. The request handlers, the credential builders and the serialization helpers are
    /// static and share nothing except the options and managers they call.
    /// </summary>
    public sealed class HttpBrowserLinker : MarshalByRefObject, IHttpBrowserLinker
    {
        private const string HttpPrefix = "http://localhost:";
        
        /// <summary>
        /// Null until the first Domain comparison in IsUrlMatching. That call loads it from
        /// public_suffix_list.dat in the application directory, and later comparisons reuse it.
        /// </summary>
        private DomainParser domainParser;
        /// <summary>
        /// Non-null while a listener thread exists. StartHttp refuses to start again while it is
        /// set, and StopHttp joins the thread and clears it so that a later start can succeed.
        /// </summary>
        private Thread httpThread;
        private HttpListener listener;
        /// <summary>
        /// Written by StopHttp on the caller's thread and read by Run and by the accept callback on
        /// other threads, hence volatile. Once it is true, the loop ends and any late callback
        /// returns without ending its context.
        /// </summary>
        private volatile bool stopped;

        #region Helpers

        /// <summary>
        /// Registration has to be ready before anything else counts. After that, readiness comes
        /// from the private connection manager when it is current, otherwise from the regular
        /// connection manager. The add handlers refuse to save when this is false.
        /// </summary>
        private static bool IsReady
        {
            get
            {
                if (!RegistrationManager.IsReady())
                {
                    return false;
                }

                bool ready = ConnectionManager.IsReady;

                if (PrivateConnectionManager.IsCurrent)
                {
                    ready = PrivateConnectionManager.IsReady;
                }

                return ready;
            }
        }

        /// <summary>
        /// Searches only the data source engine. The private vault is not consulted here, unlike in
        /// PasswordV2.
        /// </summary>
        public static Connection FindConnection(Guid connectionID)
        {
            return EngineCurrencyManager.DataSourceEngine.FindConnection(connectionID);
        }

        public IEnumerable<Connection> Find(string url)
        {
            return SearchEntries(url);
        }

        /// <summary>
        /// Takes the single entry chosen by GetSingleConnection. It returns an empty array when
        /// there is none: no match, the application locked, or the selection prompt cancelled.
        /// Otherwise it returns a two-element array holding the user name and the password, and the
        /// password is resolved synchronously.
        /// </summary>
        public string[] GetUrlData(string url)
        {
            List<Connection> connectionList = Find(url).ToList();

            Connection conn = GetSingleConnection(connectionList);
            if (conn == null)
            {
                return ArrayUtils.Empty;
            }

            return new[] { ConnectionManager.ExtractUserName(conn), ConnectionManager.ExtractPassword(conn, CredentialResolveMode.Synchronous) };
        }

        /// <summary>
        /// Narrows every extension-enabled entry, from the data source and possibly the private
        /// vault, down to the ones whose URL rules match the given URL.
        /// </summary>
        public IEnumerable<Connection> SearchEntries(string url)
        {
            return GetMatches(SearchEntries(), url);
        }

        public bool Start()
        {
            return StartHttp();
        }

        /// <summary>
        /// Once stopped is set, further calls do nothing, so the listener is not aborted and the
        /// thread not joined a second time. Before any start, stopped is still false; StopHttp then
        /// runs, and it handles the null listener and the null thread.
        /// </summary>
        public void Stop()
        {
            if (stopped)
            {
                return;
            }

            StopHttp();
        }

        #endregion

        #region Handlers

        /// <summary>
        /// Only the exact string "Passkey" in the "type" field selects the passkey path. A missing
        /// type, or any other value, is handled as a website entry.
        /// </summary>
        private static bool AddEntryHandler(JObject requestData)
        {
            string type = requestData["type"]?.Value<string>();

            if (type == "Passkey")
            {
                return AddPasskeyEntryHandler(requestData);
            }

            return AddWebsiteEntryHandler(requestData);
        }

        /// <summary>
        /// Creates a new Passkey entry from the decrypted request. A missing destinationGroup
        /// becomes an empty group, a missing isPrivateVault means the shared data source, and a
        /// false return makes the dispatcher answer 500.
        /// </summary>
        private static bool AddPasskeyEntryHandler(JObject requestData)
        {
            string destinationGroup = requestData["destinationGroup"]?.Value<string>() ?? string.Empty;
            bool isPrivateVault = requestData["isPrivateVault"]?.Value<bool>() ?? false;
            string name = requestData["name"]?.Value<string>();
            string passkeyRpId = requestData["passkeyRpId"]?.Value<string>();
            string passkeyId = requestData["passkeyId"]?.Value<string>();
            PasskeyOtherUI passkeyOtherUI = requestData["passkeyOtherUI"]?.Value<PasskeyOtherUI>();
            string passkeyUserHandle = requestData["passkeyUserHandle"]?.Value<string>();
            string passkeyCredentialType = requestData["passkeyCredentialType"]?.Value<string>();
            string passkeyPrivateKey = requestData["passkeyPrivateKey"]?.Value<string>();
            string faviconData = requestData["faviconData"]?.Value<string>();

            ConnectionEngine engine = isPrivateVault
                ? EngineCurrencyManager.PrivateVaultEngine
                : EngineCurrencyManager.DataSourceEngine;

            // The template is created against the chosen engine so that its defaults come from
            // that vault. The credential type is then marked as supplied by the browser extension.
            Connection conn = TemplateManager.CreateDefaultTypeTemplate(ConnectionType.Passkey, null, false, string.Empty, engine);
            conn.Credentials.CredentialType = CredentialResolverConnectionType.BrowserExtension;
            conn.IsPrivate = isPrivateVault;
            conn.RepositoryID = engine.RepositoryID;
            conn.Group = destinationGroup;

            // The permission check runs on a one-item virtual source that holds the new entry.
            // IsPrivate, RepositoryID and Group are set first so that CanAdd is judged for the
            // real destination.
            var controlState = new ConnectionControlStates(new VirtualConnectionSource(new[] { conn }));

            // The save is refused if the application is not ready, if the data cannot be written
            // offline, if adding is not allowed, or if the private vault credential policy forbids
            // it for this engine.
            if (!IsReady || !OfflineManager.IsOnlineOrWritableOffline || !controlState.CanAdd || !ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(engine))
            {
                if (OptionManager.Options.IsDebugLevel(DebugLevel.BrowserExtension))
                {
                    LogManager.LogDebug("AddPasskeyEntryHandler: Cancelled", DebugLevel.BrowserExtension);
                }

                return false;
            }

            // Even when every permission passes, the option that disables private vault use by the
            // linker blocks saving a private entry.
            if (isPrivateVault && OptionManager.Options.DisableHttpLinkerPrivateVault)
            {
                if (OptionManager.Options.IsDebugLevel(DebugLevel.BrowserExtension))
                {
                    LogManager.LogDebug("AddPasskeyEntryHandler: Cannot save in the private vault", DebugLevel.BrowserExtension);
                }

                return false;
            }

            // With no name given, the name is built from the relying party id plus the display
            // name when there is one. For example, "example.com" and "Work" give "example.com -
            // Work", while a missing display name leaves "example.com".
            if (string.IsNullOrEmpty(name))
            {
                conn.Name = passkeyRpId;
                if (!string.IsNullOrEmpty(passkeyOtherUI?.DisplayName))
                {
                    conn.Name += " - " + passkeyOtherUI.DisplayName;
                }
            }
            else
            {
                conn.Name = name;
            }

            // Clears every credential-link field so that the entry keeps its own passkey data
            // instead of pointing at another entry or a dynamic source.
            conn.CredentialConnectionID = string.Empty;
            conn.CredentialConnectionGroup = string.Empty;
            conn.PersonalConnectionID = string.Empty;
            conn.CredentialDynamicValue = string.Empty;
            conn.CredentialDynamicDescription = string.Empty;
            conn.CredentialPrivateVaultSearchString = string.Empty;

            conn.Credentials.PasskeyID = passkeyId;
            conn.Credentials.PasskeyRpID = passkeyRpId;
            conn.Credentials.PasskeyOtherUI = passkeyOtherUI;
            conn.Credentials.PasskeyUserHandle = passkeyUserHandle;
            // When the string is null or unknown, TryParse leaves the enum at its default value
            // and does not throw, so the entry is still saved.
            Enum.TryParse(passkeyCredentialType, out PublicKeyCredentialType publicKeyCredentialType);
            conn.Credentials.PasskeyCredentialType = publicKeyCredentialType;
            conn.Credentials.PasskeyPrivateKey = passkeyPrivateKey;

            if (!string.IsNullOrEmpty(faviconData))
            {
                // The favicon has to be valid base64, and it is created at size 32. Invalid base64
                // throws, and that exception reaches DoRequestHandlerV2's catch, which answers
                // 500.
                IBitmapWrapper bitmap = BitmapWrapperFactory.Create(Convert.FromBase64String(faviconData), 32);
                conn.Image = ImageService.GetImageBytes(bitmap.ToImage());
                conn.CustomImageID = string.Empty;
            }

            // Group, data source and repository are assigned again just before the save, so they
            // always match the chosen engine.
            conn.Group = destinationGroup;
            conn.DisplayMode = ConnectionDisplayMode.Tile;
            conn.DataSourceID = engine.DataSourceID;
            conn.RepositoryID = engine.RepositoryID;

            ConnectionManager.SaveConnection(engine.DataSource, conn, null, true, true);

            // The main view is always refreshed. When the target engine is not the one the UI
            // currently shows, its connection list is also refreshed on the UI thread.
            RefreshView();

            if (engine != EngineCurrencyManager.CurrentUIEngine)
            {
                ThreadManager.Invoke(() => { ConnectionManager.RefreshConnections(engine); }, false);
            }

            return true;
        }

        /// <summary>
        /// Works in two modes. A request that has a uuid updates the credentials of an existing
        /// entry after the user confirms; a request without one creates a new website entry. Both
        /// modes go through the same permission gates first.
        /// </summary>
        private static bool AddWebsiteEntryHandler(JObject requestData)
        {
            string destinationGroup = requestData["destinationGroup"]?.Value<string>() ?? string.Empty;
            bool isPrivateVault = requestData["isPrivateVault"]?.Value<bool>() ?? false;
            string url = requestData["url"]?.Value<string>();
            string name = requestData["name"]?.Value<string>();
            string login = requestData["login"]?.Value<string>();
            string password = requestData["password"]?.Value<string>();
            string uuid = requestData["uuid"]?.Value<string>();
            string faviconData = requestData["faviconData"]?.Value<string>();

            ConnectionEngine engine = isPrivateVault
                ? EngineCurrencyManager.PrivateVaultEngine
                : EngineCurrencyManager.DataSourceEngine;

            Connection conn = TemplateManager.CreateDefaultTypeTemplate(ConnectionType.WebSite, null, false, string.Empty, engine);
            conn.IsPrivate = isPrivateVault;
            conn.RepositoryID = engine.RepositoryID;
            conn.Group = destinationGroup;

            var controlState = new ConnectionControlStates(new VirtualConnectionSource(new[] { conn }));

            if (!IsReady || !OfflineManager.IsOnlineOrWritableOffline || !controlState.CanAdd || !ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(engine))
            {
                if (OptionManager.Options.IsDebugLevel(DebugLevel.BrowserExtension))
                {
                    LogManager.LogDebug("AddWebsiteEntryHandler: Cancelled", DebugLevel.BrowserExtension);
                }

                return false;
            }

            if (isPrivateVault && OptionManager.Options.DisableHttpLinkerPrivateVault)
            {
                if (OptionManager.Options.IsDebugLevel(DebugLevel.BrowserExtension))
                {
                    LogManager.LogDebug("AddWebsiteEntryHandler: Cannot save in the private vault", DebugLevel.BrowserExtension);
                }

                return false;
            }

            if (uuid != null)
            {
                // The uuid is a hex string that is turned into bytes and then into a Guid, so it
                // must decode to exactly 16 bytes or the Guid constructor throws. The lookup
                // covers only the data source engine, and the template created above is discarded.
                conn = FindConnection(new Guid(StringUtils.HexStringToByteArray(uuid)));

                // Resolving the stored credentials can prompt the user. When the submitted login
                // and password equal the stored ones, nothing is saved, yet the handler still
                // returns true.
                WebCredential currentCredentials = GetCredentials(conn);
                string currentLogin = currentCredentials.Username;
                string currentPassword = currentCredentials.Password;
                if (currentLogin != login || currentPassword != password)
                {
                    // Only entries whose credentials are not taken from another entry are updated.
                    // A linked entry gets an explanatory message and is left unchanged.
                    if (string.IsNullOrEmpty(conn.DataEntry.CredentialConnectionID))
                    {
                        if (UIManager.ShowConfirmationMessage(string.Format(MsgResources.DoYouWantToUpdateTheInformationInXY, url, currentLogin)))
                        {
                            switch (conn.ConnectionType)
                            {
                                case ConnectionType.WebSite:
                                    conn.Web.UserName = login;
                                    conn.Web.Password = password;
                                    break;
                                case ConnectionType.DataEntry:
                                    // A data entry that has a web login type stores the pair in
                                    // its web fields; any other data entry uses its generic
                                    // fields. Connection types other than website and data entry
                                    // get no new values, but they are still touched and saved.
                                    if (conn.DataEntry.ConnectionTypeInfos.Any(c => c.DataEntryConnectionType == DataEntryConnectionType.WebLogin))
                                    {
                                        conn.DataEntry.WebUserName = login;
                                        conn.DataEntry.WebPassword = password;
                                    }
                                    else
                                    {
                                        conn.DataEntry.UserName = login;
                                        conn.DataEntry.Password = password;
                                    }

                                    break;
                            }

                            DataEntryConnectionTypeManager.TouchLoginCredentials(conn);
                            ConnectionManager.SaveConnection(engine.DataSource, conn, null, true, true);

                            RefreshView();

                            if (engine != EngineCurrencyManager.CurrentUIEngine)
                            {
                                ThreadManager.Invoke(() => { ConnectionManager.RefreshConnections(engine); }, false);
                            }
                        }
                    }
                    else
                    {
                        UIManager.ShowMessage(MsgResources.YouCantUpdateThisTypeOfCredentials);
                    }
                }
            }
            else
            {
                if (string.IsNullOrEmpty(name))
                {
                    conn.Name = url + " - " + login;
                }
                else
                {
                    conn.Name = name;
                }

                if (!string.IsNullOrEmpty(faviconData))
                {
                    IBitmapWrapper bitmap = BitmapWrapperFactory.Create(Convert.FromBase64String(faviconData), 32);
                    conn.Image = ImageService.GetImageBytes(bitmap.ToImage());
                    conn.CustomImageID = string.Empty;
                }

                // The submitted URL becomes the entry's main URL. Later get-entries calls match
                // against it, using the template's default compare type.
                conn.WebBrowserUrl = url;
                conn.CredentialConnectionID = string.Empty;
                conn.CredentialConnectionGroup = string.Empty;
                conn.PersonalConnectionID = string.Empty;
                conn.CredentialDynamicValue = string.Empty;
                conn.CredentialDynamicDescription = string.Empty;
                conn.CredentialPrivateVaultSearchString = string.Empty;

                conn.Web.UserName = login;
                conn.Web.Password = password;

                conn.Group = destinationGroup;
                conn.DisplayMode = ConnectionDisplayMode.Tile;
                conn.DataSourceID = engine.DataSourceID;
                conn.RepositoryID = engine.RepositoryID;

                ConnectionManager.SaveConnection(engine.DataSource, conn, null, true, true);

                RefreshView();

                if (engine != EngineCurrencyManager.CurrentUIEngine)
                {
                    ThreadManager.Invoke(() => { ConnectionManager.RefreshConnections(engine); }, false);
                }
            }

            return true;
        }

        private static void AddUserKey(string loginId, byte[] mixKey, string friendlyName)
        {
            // The sensitive options are saved at once, so the pairing survives a restart.
            OptionManager.OptionSensitive.AddDwlKey(loginId, mixKey, friendlyName);
            OptionManager.SaveOptionsSensitive();
        }

        /// <summary>
        /// Handles pairing. It returns null, which the dispatcher sends as 401, when the body is
        /// missing, when the login id sent by the caller already has a stored key, or when the user
        /// declines the prompt. On success the response is written unencrypted and holds the new
        /// login id and the local public key.
        /// </summary>
        private static ResponseData AssociateV2(RequestData requestData)
        {
            var responseData = new ResponseData();

            if (requestData == null)
            {
                return null;
            }

            // The friendly name is passed through StringUtils.Trunc with 50 and stripped of
            // carriage returns and line feeds before it appears in the prompt and in the stored
            // key record.
            string friendlyName = FilterFriendlyName(requestData.FriendlyName);

            byte[] mixKey = GetUserKey(requestData.LoginId);
            if (!ArrayUtils.IsNullOrEmpty(mixKey))
            {
                return null;
            }

            // A new login id is always generated; the id sent in the request is used only to
            // reject known callers.
            var loginId = Guid.NewGuid();

            if (ArrayUtils.IsNullOrEmpty(mixKey))
            {
                // The answer starts as No, so anything other than an explicit Yes counts as a
                // refusal.
                DialogResult dialogResult = DialogResult.No;

                // The question is shown on the UI thread. The main window is restored first so
                // that the prompt is visible.
                ThreadManager.Invoke(() =>
                {
                    // RDM-17218: make sure main window is displayed so the Yes/No prompt doesn't get hidden by the WPF main window
                    UIManager.RestoreApplication(UIManager.FrmMain);
                    dialogResult = UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.XIsRequestingAccessToYClickAllowIfYouInitiatedItZClientName,
                        StaticResources.DaldevelWebLoginBrowserExtensions, StaticResources.RemoteDesktopManager, friendlyName));
                });

                if (dialogResult != DialogResult.Yes)
                {
                    // RDM-11260 don't generate an error when canceled
                    return null;
                }

                // A fresh local key pair is made for each pairing. The mixed key comes from the
                // local private key and the caller's base64 public key, and it is stored under the
                // new login id. The local public key travels back in the response.
                KeyPair keyPair = Managed.GenerateKeyPair();
                mixKey = Managed.MixKeyExchange(keyPair.PrivateKey, CryptoUtils.DecodeFromBase64(requestData.DwlPublicKeyString));

                AddUserKey(loginId.ToString(), mixKey, friendlyName);

                responseData.LoginId = loginId.ToString();
                responseData.RdmPublicKey = keyPair.PublicKeyString;
            }

            return responseData;
        }

        private static string Decrypt(string input, byte[] mixKey)
        {
            // Reverses Encrypt: the base64 text is decoded, decrypted with the mixed key, and the
            // bytes are read as UTF-8.
            return CryptoUtils.ByteArrayToUtf8String(Managed.Decrypt(CryptoUtils.DecodeFromBase64(input), mixKey));
        }

        /// <summary>
        /// Returns null when there is no request, when the login id has no stored key, or when
        /// decryption or JSON parsing fails. Each encrypted route turns null into 401.
        /// </summary>
        private static JObject DecryptRequest(RequestData requestData)
        {
            if (requestData == null)
            {
                return null;
            }

            byte[] mixKey = GetUserKey(requestData.LoginId);

            if (ArrayUtils.IsNullOrEmpty(mixKey))
            {
                return null;
            }

            JObject json;

            try
            {
                json = JsonConvert.DeserializeObject<JObject>(Decrypt(requestData.Data, mixKey));
            }
            catch
            {
                return null;
            }

            return json;
        }

        private static string Encrypt(string input, byte[] mixKey)
        {
            // Encodes the text as UTF-8, encrypts it with the mixed key in cipher text version v0,
            // and returns the result as base64 for the JSON wrapper in WriteContent.
            return CryptoUtils.EncodeToBase64String(Managed.Encrypt(CryptoUtils.StringToUtf8ByteArray(input), mixKey, cipherVersion: CipherTextVersion.v0));
        }

        private static string FilterFriendlyName(string friendlyName)
        {
            return StringUtils.Trunc(friendlyName, 50).Replace("\r", string.Empty).Replace("\n", string.Empty);
        }

        private static HttpBrowserLinkerCapabilities GetBrowserLinkerCapabilities()
        {
            var capabilities = new HttpBrowserLinkerCapabilities();
            // Private vault support is reported only when the linker option does not disable it
            // and the private connection manager supports it. SearchEntries and PasswordV2 apply
            // the same condition.
            capabilities.PrivateVaultSupported = !OptionManager.Options.DisableHttpLinkerPrivateVault && PrivateConnectionManager.IsSupported();

            return capabilities;
        }

        /// <summary>
        /// Returns the equivalent URL list for the four web-capable connection types, and null for
        /// a null entry or any other type.
        /// </summary>
        private static EquivalentUrlItem[] GetConnectionEquivalentUrls(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            switch (connection.ConnectionType)
            {
                case ConnectionType.DataEntry:
                    return connection.DataEntry.EquivalentUrlItems;
                case ConnectionType.WebSite:
                    return connection.Web.EquivalentUrlItems;
                case ConnectionType.IDRACWeb:
                    return connection.IDrac.EquivalentUrlItems;
                case ConnectionType.ILO:
                    return connection.ILO.EquivalentUrlItems;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Does the full credential resolution used by get-password and by website updates. The
        /// user name, password and domain always come back as strings, empty when unresolved; the
        /// HTML element names are filled in for the four web-capable types only.
        /// </summary>
        private static WebCredential GetCredentials(Connection connection)
        {
            // When the open-session message step reports that it handled the entry, an empty
            // credential with every field null is returned, and no resolution or prompt takes
            // place.
            var comment = ConnectionManager.GetMessageOpenSessionFormBrowserExtension(connection, out var handled);
            if (handled)
            {
                return new WebCredential();
            }

            DataEntryConnectionTypeManager.SuppliedLoginCredentials(connection, comment);
            byte[] imageBytes = null;
            CredentialInfo credentialResolved = null;

            // Credential extraction and icon loading run on the UI thread. If the user cancels,
            // credentialResolved stays null and the user name, password and domain below become
            // empty strings.
            ThreadManager.Invoke(
                 () =>
                 {
                     try
                     {
                         var credentialResolveParameters = new CredentialResolveParameters {
                             ApplicationContext = PamAvailableApplicationContext.BrowserExtension };
                         // Resolution is tagged with the browser extension application context.
                         // Its execute flag comes from whether the entry's engine role allows
                         // executing this entry.
                         credentialResolved = ConnectionManager.ExtractCredentials(connection, true, CredentialResolveMode.Synchronous, EngineCurrencyManager.EngineOrDefault(connection).Role.CanExecute(connection), credentialResolveParameters);
                     }
                     catch (UserCancelConnectionException)
                     {
                     }

                     var image = ImageService.GetLargeImage(connection);
                     imageBytes = ImageService.GetImageBytes(image);
                 });

            var webCredential = new WebCredential();

            if (imageBytes != null)
            {
                webCredential.Icon = Convert.ToBase64String(imageBytes);
            }

            webCredential.Username = !string.IsNullOrEmpty(credentialResolved?.UserName) ? credentialResolved?.UserName : string.Empty;
            webCredential.Password = !string.IsNullOrEmpty(credentialResolved?.Password) ? credentialResolved?.Password : string.Empty;
            webCredential.Domain = !string.IsNullOrEmpty(credentialResolved?.Domain) ? credentialResolved?.Domain : string.Empty;

            switch (connection.ConnectionType)
            {
                case ConnectionType.DataEntry:
                    // A data entry that has a web login type uses its web element names and its
                    // web OTP element. Otherwise it uses the generic names, and the OTP element is
                    // left empty.
                    var webLogin = connection.DataEntry.ConnectionTypeInfos.Any(c =>
                        c.DataEntryConnectionType == DataEntryConnectionType.WebLogin);

                    webCredential.UsernameElementName = webLogin
                        ? connection.DataEntry.WebUsernameHtmlElementName
                        : connection.DataEntry.UsernameHtmlElementName;
                    webCredential.PasswordElementName = webLogin
                        ? connection.DataEntry.WebPasswordHtmlElementName
                        : connection.DataEntry.PasswordHtmlElementName;
                    webCredential.SubmitElementName = webLogin
                        ? connection.DataEntry.WebSubmitHtmlElementName
                        : connection.DataEntry.SubmitHtmlElementName;
                    webCredential.DomainElementName = webLogin
                        ? connection.DataEntry.WebDomainHtmlElementName
                        : connection.DataEntry.DomainHtmlElementName;
                    webCredential.CustomJavaScript = connection.DataEntry.CustomJavaScript;
                    webCredential.WebCustomAutoFillHtmlItem = GetWebCustomAutoFillHtmlItem(connection.DataEntry.CustomAutoFillHtmlItems);
                    webCredential.OtpHtmlElementName = webLogin
                        ? connection.DataEntry.WebOTPHtmlElementName
                        : string.Empty;
                    break;
                case ConnectionType.WebSite:
                    webCredential.UsernameElementName = connection.Web.UserNameControlId;
                    webCredential.PasswordElementName = connection.Web.PasswordControlId;
                    webCredential.SubmitElementName = connection.Web.SubmitControlId;
                    webCredential.DomainElementName = connection.Web.DomainControlId;
                    webCredential.CustomJavaScript = connection.Web.CustomJavaScript;
                    webCredential.OtpHtmlElementName = connection.Web.OTPControlId;
                    webCredential.WebCustomAutoFillHtmlItem = GetWebCustomAutoFillHtmlItem(connection.Web.CustomAutoFillHtmlItems);
                    break;
                case ConnectionType.IDRACWeb:
                    webCredential.UsernameElementName = connection.IDrac.UserNameControlId;
                    webCredential.PasswordElementName = connection.IDrac.PasswordControlId;
                    webCredential.SubmitElementName = connection.IDrac.SubmitControlId;
                    webCredential.DomainElementName = connection.IDrac.DomainControlId;
                    webCredential.CustomJavaScript = connection.IDrac.CustomJavaScript;
                    webCredential.OtpHtmlElementName = connection.IDrac.OTPControlId;
                    webCredential.WebCustomAutoFillHtmlItem = GetWebCustomAutoFillHtmlItem(connection.IDrac.CustomAutoFillHtmlItems);
                    break;
                case ConnectionType.ILO:
                    webCredential.UsernameElementName = connection.ILO.UserNameControlId;
                    webCredential.PasswordElementName = connection.ILO.PasswordControlId;
                    webCredential.SubmitElementName = connection.ILO.SubmitControlId;
                    webCredential.DomainElementName = connection.ILO.DomainControlId;
                    webCredential.CustomJavaScript = connection.ILO.CustomJavaScript;
                    webCredential.OtpHtmlElementName = connection.ILO.OTPControlId;
                    webCredential.WebCustomAutoFillHtmlItem = GetWebCustomAutoFillHtmlItem(connection.ILO.CustomAutoFillHtmlItems);
                    break;
            }

            // A failed or missing OTP generation gives an empty string, so a missing OTP never
            // stops credentials from being returned.
            webCredential.Otp = GetOtpCode(connection);

            return webCredential;
        }

        private static string GetHost(string url)
        {
            Uri.TryCreate(url, UriKind.Absolute, out var uri);

            if (uri == null)
            {
                return url;
            }

            if (uri.HostNameType == UriHostNameType.Unknown)
            {
                return url.Split(':')[0];
            }

            return uri.Host;
        }

        private static string GetMainUrl(Connection connection)
        {
            if (connection == null)
            {
                return string.Empty;
            }

            switch (connection.ConnectionType)
            {
                case ConnectionType.DataEntry:
                    return connection.DataEntry.Url;
                case ConnectionType.WebSite:
                    return connection.WebBrowserUrl;
                case ConnectionType.IDRACWeb:
                    return connection.IDrac.Url;
                case ConnectionType.ILO:
                    return connection.ILO.Url;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// For a data entry, the account compare type applies only when its first type is Account;
        /// otherwise the web compare type is used. A null entry or any other type falls back to
        /// Domain.
        /// </summary>
        private static BrowserExtensionLinkerCompareType GetMainUrlCompareType(Connection connection)
        {
            if (connection == null)
            {
                return BrowserExtensionLinkerCompareType.Domain;
            }

            switch (connection.ConnectionType)
            {
                case ConnectionType.DataEntry:
                    return connection.DataEntry.ConnectionTypeInfos.FirstOrDefault()?.DataEntryConnectionType ==
                    DataEntryConnectionType.Account
                        ? connection.DataEntry.BrowserExtensionLinkerCompareType
                        : connection.DataEntry.BrowserExtensionLinkerCompareTypeWeb;
                case ConnectionType.WebSite:
                    return connection.Web.BrowserExtensionLinkerCompareType;
                case ConnectionType.IDRACWeb:
                    return connection.IDrac.BrowserExtensionLinkerCompareType;
                case ConnectionType.ILO:
                    return connection.ILO.BrowserExtensionLinkerCompareType;
                default:
                    return BrowserExtensionLinkerCompareType.Domain;
            }
        }

        /// <summary>
        /// Mirrors GetMainUrlCompareType: a data entry picks its account or web regular expression
        /// by its first type, and other types give an empty pattern. IsUrlMatching uses this
        /// pattern only for the two regex compare types.
        /// </summary>
        private static string GetMainUrlRegex(Connection connection)
        {
            if (connection == null)
            {
                return string.Empty;
            }

            switch (connection.ConnectionType)
            {
                case ConnectionType.DataEntry:
                    return connection.DataEntry.ConnectionTypeInfos.FirstOrDefault()?.DataEntryConnectionType ==
                           DataEntryConnectionType.Account
                        ? connection.DataEntry.RegularExpression
                        : connection.DataEntry.WebRegularExpression;
                case ConnectionType.WebSite:
                    return connection.Web.RegularExpression;
                case ConnectionType.IDRACWeb:
                    return connection.IDrac.RegularExpression;
                case ConnectionType.ILO:
                    return connection.ILO.RegularExpression;
                default:
                    return string.Empty;
            }
        }

        private static string GetOtpCode(Connection connection)
        {
            var otpResult = OtpHelper.Generate(connection);

            if (otpResult == null || otpResult.Status != OTPResultStatus.Success)
            {
                return string.Empty;
            }

            return otpResult.Code;
        }

        private static int GetPort(string url)
        {
            Uri.TryCreate(url, UriKind.Absolute, out var uri);

            if (uri == null)
            {
                return ConnectionBusinessHelper.ExtractPort(url);
            }

            if (uri.HostNameType == UriHostNameType.Unknown)
            {
                return ConnectionBusinessHelper.ExtractPort(url);
            }

            if (uri.IsDefaultPort)
            {
                return -1;
            }

            return uri.Port;
        }

        /// <summary>
        /// Builds the light credential used when listing entries. Only the icon and the user name
        /// are filled in, and the password, domain, OTP, element names and script are blanked, so a
        /// password leaves only through get-password.
        /// </summary>
        private static WebCredential GetPreCredentials(Connection connection)
        {
            var webCredential = new WebCredential();
            byte[] imageBytes = null;

            ThreadManager.Invoke(() =>
            {
                var image = ImageService.GetLargeImage(connection);
                imageBytes = ImageService.GetImageBytes(image);
            });

            if (imageBytes != null)
            {
                webCredential.Icon = Convert.ToBase64String(imageBytes);
            }

            CredentialInfo credentialResolved;

            // A data entry is processed as a web login so that the listed user name is the one the
            // web fields would supply.
            if (connection.ConnectionType == ConnectionType.DataEntry)
            {
                credentialResolved = CredentialTypeManager.GetProcessedCredentials(connection, DataEntryConnectionType.WebLogin);
            }
            else
            {
                credentialResolved = CredentialTypeManager.GetProcessedCredentials(connection);
            }

            webCredential.Username = string.IsNullOrEmpty(credentialResolved.UserName)
                    ? string.Empty
                    : credentialResolved.UserName;

            webCredential.Password = string.Empty;
            webCredential.Domain = string.Empty;
            webCredential.Otp = string.Empty;
            webCredential.OtpHtmlElementName = string.Empty;
            webCredential.UsernameElementName = string.Empty;
            webCredential.PasswordElementName = string.Empty;
            webCredential.SubmitElementName = string.Empty;
            webCredential.DomainElementName = string.Empty;
            webCredential.CustomJavaScript = string.Empty;

            return webCredential;
        }

        private static byte[] GetUserKey(string loginId)
        {
            return OptionManager.OptionSensitive.GetDwlKey(loginId);
        }

        /// <summary>
        /// WebBrowserManager resolves auto-fill items on a connection, so they are placed on a
        /// throwaway website connection and resolved on the UI thread. The non-null items are then
        /// copied with their resolved values.
        /// </summary>
        private static WebCredentialCustomAutoFillHtmlItem[] GetWebCustomAutoFillHtmlItem(WebCustomAutoFillHtmlItem[] webCustomAutoFillHtmlItems)
        {
            var connection = ConnectionManager.CreateConnectionDynamicInstance(ConnectionType.WebSite);
            connection.Web.CustomAutoFillHtmlItems = webCustomAutoFillHtmlItems;

            ThreadManager.Invoke(() =>
            {
                WebBrowserManager.ResolveCustomAutoFillSettings(connection);
            });

            var result = new List<WebCredentialCustomAutoFillHtmlItem>();
            foreach (var item in connection.Web.CustomAutoFillHtmlItems)
            {
                if (item != null)
                {
                    var customAutoFillHtmlItem = new WebCredentialCustomAutoFillHtmlItem();
                    customAutoFillHtmlItem.FormID = item.FormID;
                    customAutoFillHtmlItem.HtmlControlID = item.HtmlControlID;
                    customAutoFillHtmlItem.InputType = item.InputType;
                    customAutoFillHtmlItem.Name = item.Name;
                    customAutoFillHtmlItem.Value = item.GetResolvedValue();
                    result.Add(customAutoFillHtmlItem);
                }
            }

            return result.ToArray();
        }

        private static JsonSerializer NewJsonSerializer()
        {
            // Null and default-valued members are left out of the JSON. An associate response, for
            // instance, carries no entries field, and an unset boolean does not appear.
            return JsonSerializer.Create(new JsonSerializerSettings
            {
                DefaultValueHandling = DefaultValueHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore
            });
        }

        /// <summary>
        /// Resolves one entry's full credentials for the extension. The hex entryId becomes a Guid
        /// string; the data source is searched first, then the private vault. An unknown entry
        /// gives an empty Entries array, and an exception leaves Entries null, so it is omitted
        /// from the JSON.
        /// </summary>
        private static ResponseData PasswordV2(JObject requestData)
        {
            var responseData = new ResponseData();

            if (requestData == null)
            {
                return responseData;
            }

            try
            {
                string entryId = requestData["entryId"]?.Value<string>();

                entryId = StringUtils.FromHexString(entryId).ToString();
                var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(entryId);

                // Private vault entries are looked up under the same condition that lets
                // SearchEntries list them.
                if (connection == null && !OptionManager.Options.DisableHttpLinkerPrivateVault && PrivateConnectionManager.IsSupported())
                {
                    connection = EngineCurrencyManager.PrivateVaultEngine.FindConnection(entryId);
                }

                if (connection == null)
                {
                    responseData.Entries = Array.Empty<HttpBrowserLinkerResponseEntry>();
                    return responseData;
                }

                // Variables are applied before the credentials are resolved, so the name and
                // credentials sent back are the resolved values, not raw placeholders.
                var resolvedEntry = VariableManager.ApplyVariables(connection);

                var name = resolvedEntry.Name;
                var currentCredentials = GetCredentials(resolvedEntry);
                var uuid = StringUtils.ToHexString(resolvedEntry.ID);

                var entry = new HttpBrowserLinkerResponseEntry
                {
                    Name = name,
                    Icon = currentCredentials.Icon,
                    Login = currentCredentials.Username,
                    Password = currentCredentials.Password,
                    Otp = currentCredentials.Otp,
                    Uuid = uuid,
                    UsernameHtmlElementName = currentCredentials.UsernameElementName,
                    SubmitHtmlElementName = currentCredentials.SubmitElementName,
                    PasswordHtmlElementName = currentCredentials.PasswordElementName,
                    DomainHtmlElementName = currentCredentials.DomainElementName,
                    OtpHtmlElementName = currentCredentials.OtpHtmlElementName,
                    Domain = currentCredentials.Domain,
                    CustomJavascript = currentCredentials.CustomJavaScript,
                    WebCustomAutoFillHtmlItem = currentCredentials.WebCustomAutoFillHtmlItem
                };

                responseData.Entries = entry.ToSingleArray();
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
            }

            return responseData;
        }

        /// <summary>
        /// Deserializes the request body with the same settings used for responses. Malformed JSON
        /// is logged at debug level and gives default, which is null for RequestData.
        /// </summary>
        private static T ReadContent<T>(Stream inputStream)
        {
            using JsonReader reader = new JsonTextReader(new StreamReader(inputStream));
            try
            {
                return NewJsonSerializer().Deserialize<T>(reader);
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
            }

            return default;
        }

        private static void RefreshView()
        {
            ThreadManager.Invoke(UIManager.RefreshView);
        }

        /// <summary>
        /// Keeps an entry when any one rule holds: a data entry with a web login type and the
        /// extension mode enabled; a data entry with an account type and its extension flag set; or
        /// a website, ILO or IDRACWeb entry whose extension mode is enabled.
        /// </summary>
        private static Connection[] SearchEntries(IEnumerable<Connection> list)
        {
            return list.Where(c =>
            {
                if (c.ConnectionType == ConnectionType.DataEntry &&
                    c.DataEntry.ConnectionTypes.Any(ct => ct.DataEntryConnectionType == DataEntryConnectionType.WebLogin) &&
                    ConnectionTypeManager.GetWebBrowserExtensionMode(c.DataEntry) == WebBrowserExtensionMode.Enabled)
                {
                    return true;
                }

                if (c.ConnectionType == ConnectionType.DataEntry &&
                    c.DataEntry.ConnectionTypes.Any(ct => ct.DataEntryConnectionType == DataEntryConnectionType.Account) && c.DataEntry.EnableWebBrowserExtension)
                {
                    return true;
                }

                if (c.ConnectionType == ConnectionType.WebSite && ConnectionTypeManager.GetWebBrowserExtensionMode(c.Web) == WebBrowserExtensionMode.Enabled)
                {
                    return true;
                }

                if (c.ConnectionType == ConnectionType.ILO && ConnectionTypeManager.GetWebBrowserExtensionMode(c.ILO) == WebBrowserExtensionMode.Enabled)
                {
                    return true;
                }

                if (c.ConnectionType == ConnectionType.IDRACWeb && ConnectionTypeManager.GetWebBrowserExtensionMode(c.IDrac) == WebBrowserExtensionMode.Enabled)
                {
                    return true;
                }

                return false;
            }).ToArray();
        }

        private static Connection[] SearchEntries()
        {
            // Sub connections are included so that nested entries can match. Private vault entries
            // are added under the same option-and-support condition that
            // GetBrowserLinkerCapabilities reports.
            var list = EngineCurrencyManager.DataSourceEngine.ConnectionWithSubConnections.ToList();

            if (!OptionManager.Options.DisableHttpLinkerPrivateVault && PrivateConnectionManager.IsSupported())
            {
                list = list.Concat(PrivateConnectionManager.ConnectionWithSubConnections).ToList();
            }

            var results = SearchEntries(list);
            return results;
        }

        /// <summary>
        /// Serializes the content, encrypts the JSON with the caller's mixed key, wraps the
        /// ciphertext in a ResponseDataObject, and serializes that again before writing it as UTF-8
        /// with an exact content length. Errors are only logged, so the status stays at its current
        /// value.
        /// </summary>
        private static void WriteContent(HttpListenerResponse resp, object content, byte[] key)
        {
            try
            {
                using (var stringWriter = new StringWriter())
                {
                    var serializer = NewJsonSerializer();

                    serializer.Serialize(stringWriter, content);

                    string json = Encrypt(stringWriter.ToString(), key);

                    using (var stringWriter2 = new StringWriter())
                    {
                        serializer.Serialize(stringWriter2, new ResponseDataObject<string>(json));

                        byte[] buffer = Encoding.UTF8.GetBytes(stringWriter2.ToString());
                        resp.ContentLength64 = buffer.Length;
                        resp.OutputStream.Write(buffer, 0, buffer.Length);
                    }
                }
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
            }
        }

        /// <summary>
        /// Writes unencrypted JSON. Only the associate route uses it, because at that point the
        /// caller has no key to decrypt with.
        /// </summary>
        private static void WriteContentClear(HttpListenerResponse resp, object content)
        {
            try
            {
                using (var stringWriter = new StringWriter())
                {
                    var serializer = NewJsonSerializer();

                    serializer.Serialize(stringWriter, content);

                    byte[] buffer = Encoding.UTF8.GetBytes(stringWriter.ToString());
                    resp.ContentLength64 = buffer.Length;
                    resp.OutputStream.Write(buffer, 0, buffer.Length);
                }
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
            }
        }

        /// <summary>
        /// The checks run in a fixed order, and each failure closes the response at once: origin,
        /// lock, preflight, body read, terminal service key requirement, data source access, user
        /// access, application key, and root path. Only then does the code route on the raw URL.
        /// Any exception becomes a 500 and is logged silently.
        /// </summary>
        private void DoRequestHandlerV2(IAsyncResult r)
        {
            // After a stop, the callback returns before EndGetContext.
            if (stopped)
            {
                return;
            }

            HttpListenerContext context = ((HttpListener)r.AsyncState).EndGetContext(r);
            HttpListenerRequest req = context.Request;
            HttpListenerResponse resp = context.Response;

            try
            {
                string origin = req.Headers.GetValues("Origin")?.FirstOrDefault();

                // The Origin header must begin with one of the three browser extension schemes.
                // Requests without it, such as a plain page or a command-line client, get 401.
                if (origin == null || (!origin.StartsWith("chrome-extension://", StringComparison.Ordinal) && !origin.StartsWith("moz-extension://", StringComparison.Ordinal) && !origin.StartsWith("safari-web-extension://", StringComparison.Ordinal)))
                {
                    resp.StatusCode = 401;
                    resp.Close();
                    return;
                }

                // While the application is locked, every extension request, preflight included,
                // gets 423.
                if (LockManager.IsLocked)
                {
                    resp.StatusCode = 423;
                    resp.Close();
                    return;
                }

                // StartsWith "OPTION" matches the OPTIONS preflight. It is answered with 204, the
                // caller's own origin is echoed, and any header is allowed.
                if (req.HttpMethod.StartsWith("OPTION", StringComparison.Ordinal))
                {
                    resp.StatusCode = 204;
                    resp.AddHeader("Access-Control-Allow-Origin", origin);
                    resp.AddHeader("Access-Control-Allow-Headers", "*");

                    resp.Close();
                    return;
                }

                // The body is read before the key and access checks because the application key
                // travels inside it. A body that cannot be read yields null.
                RequestData requestData = ReadContent<RequestData>(req.InputStream);

                // Check application value
                string applicationKey = OptionManager.OptionExtension.HttpBrowserLinkerApplicationKey;
                // The response is 542 when terminal service detection reports true and no
                // application key is configured.
                if (TerminalServiceDetection() && string.IsNullOrEmpty(applicationKey))
                {
                    resp.StatusCode = 542;
                    resp.Close();
                    return;
                }

                // make sure the service is enabled
                ConnectionEngine engine = EngineCurrencyManager.DataSourceEngine;
                // Both the data source setting and the user's right to run the executable locally
                // must allow the linker, otherwise the response is 543.
                if (!engine.DataSourceSettings.AllowAccessDWL)
                {
                    resp.StatusCode = 543;
                    resp.Close();
                    return;
                }

                if (!engine.Context.User.UserHasAccess(UserHasAccessMode.RunningExecutableLocally))
                {
                    resp.StatusCode = 543;
                    resp.Close();
                    return;
                }

                // check application key if provided by configuration
                if (!string.IsNullOrEmpty(applicationKey))
                {
                    // A configured application key must equal the request's key exactly, with
                    // case-sensitive comparison. A missing or different key gets 403.
                    if (requestData.ApplicationKey?.Equals(applicationKey) != true)
                    {
                        resp.StatusCode = 403;
                        resp.Close();
                        return;
                    }
                }

                // avoid error when a browser opens a tab to check if a webserver is present
                if (req.RawUrl.Equals("/"))
                {
                    // The bare root answers 301 and carries no body.
                    resp.StatusCode = 301;
                    resp.Close();
                    return;
                }

                switch (req.RawUrl)
                {
                    // Association is the only route taken without decrypting the body.
                    case "/api/v2/associate":
                        var responseData = AssociateV2(requestData);
                        if (responseData == null)
                        {
                            resp.StatusCode = 401; //Unauthorized
                        }
                        else
                        {
                            WriteContentClear(resp, responseData);
                        }

                        break;

                    case "/api/v2/get-entries":
                        JObject jsonGetEntries = DecryptRequest(requestData);
                        if (jsonGetEntries == null)
                        {
                            resp.StatusCode = 401; //Unauthorized
                        }
                        else
                        {
                            responseData = EntriesV2(jsonGetEntries);
                            // The entry list is encrypted with the key stored for the same login
                            // id that decrypted the request.
                            WriteContent(resp, responseData, GetUserKey(requestData.LoginId));
                        }

                        break;

                    case "/api/v2/get-password":
                        JObject jsonGetPassword = DecryptRequest(requestData);
                        if (jsonGetPassword == null)
                        {
                            resp.StatusCode = 401; //Unauthorized
                        }
                        else
                        {
                            responseData = PasswordV2(jsonGetPassword);
                            WriteContent(resp, responseData, GetUserKey(requestData.LoginId));
                        }

                        break;

                    case "/api/v2/add-entry":
                        JObject jsonAddEntry = DecryptRequest(requestData);
                        if (jsonAddEntry == null)
                        {
                            resp.StatusCode = 401; //Unauthorized
                        }
                        else
                        {
                            // A successful add answers 200 with no body, while a refusal from the
                            // add handlers answers 500.
                            if (!AddEntryHandler(jsonAddEntry))
                            {
                                resp.StatusCode = 500;
                            }
                        }

                        break;

                    case "/api/v2/get-capabilities":
                        JObject jsonVoid = DecryptRequest(requestData);
                        // The capabilities route accepts only a request that decrypts to an empty
                        // JSON object. Any other payload, or a failed decryption, gets 401.
                        if (jsonVoid is not { Count: 0 })
                        {
                            resp.StatusCode = 401; // Unauthorized
                        }
                        else
                        {
                            HttpBrowserLinkerCapabilities capa = GetBrowserLinkerCapabilities();
                            WriteContent(resp, capa, GetUserKey(requestData.LoginId));
                        }

                        break;

                    default:
                        resp.StatusCode = 404;
                        break;
                }

                // One Close after the switch sends whatever status each route set.
                resp.Close();
            }
            catch (Exception e)
            {
                resp.StatusCode = 500;
                resp.Close();

                LogManager.LogSilentError(e);
            }
        }

        /// <summary>
        /// Lists the matching entries in light form. For each one, variables are applied on the UI
        /// thread, and MustRetrievePassword is set because the password is left blank here. An
        /// exception leaves Entries null.
        /// </summary>
        private ResponseData EntriesV2(JObject requestData)
        {
            var responseData = new ResponseData();

            try
            {
                string url = requestData["url"]?.Value<string>();
                var matchEntries = FindMatchingEntries(url);

                var entries = new List<HttpBrowserLinkerResponseEntry>();

                foreach (var entry in matchEntries)
                {
                    Connection resolvedEntry = null;
                    ThreadManager.Invoke(() =>
                    {
                        resolvedEntry = VariableManager.ApplyVariables(entry);
                    });

                    if (resolvedEntry != null)
                    {
                        var currentCredentials = GetPreCredentials(resolvedEntry);
                        var uuid = StringUtils.ToHexString(resolvedEntry.ID);
                        var newEntry = new HttpBrowserLinkerResponseEntry
                        {
                            Name = resolvedEntry.Name,
                            Icon = currentCredentials.Icon,
                            Login = currentCredentials.Username,
                            Password = currentCredentials.Password,
                            Otp = currentCredentials.Otp,
                            Uuid = uuid,
                            UsernameHtmlElementName = currentCredentials.UsernameElementName,
                            SubmitHtmlElementName = currentCredentials.SubmitElementName,
                            PasswordHtmlElementName = currentCredentials.PasswordElementName,
                            DomainHtmlElementName = currentCredentials.DomainElementName,
                            OtpHtmlElementName = currentCredentials.OtpHtmlElementName,
                            Domain = currentCredentials.Domain,
                            CustomJavascript = currentCredentials.CustomJavaScript,
                            WebCustomAutoFillHtmlItem = currentCredentials.WebCustomAutoFillHtmlItem,
                            MustRetrievePassword = true,
                        };

                        entries.Add(newEntry);
                    }
                }

                responseData.Entries = entries.ToArray();
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
            }

            return responseData;
        }

        /// <summary>
        /// Reduces the URL matches to entries the user may use. Shortcut copies are dropped, and so
        /// are entries the role cannot execute that have no valid temporary access. The temporary
        /// access cache is refreshed at most once per call, at the first entry that needs it.
        /// </summary>
        private Connection[] FindMatchingEntries(string url)
        {
            if (OptionManager.Options.IsDebugLevel(DebugLevel.BrowserExtension))
            {
                LogManager.LogDebug("FindMatchingEntries", DebugLevel.BrowserExtension);
            }

            List<Connection> connections = SearchEntries(url).ToList();
            bool accessChecked = false;

            List<Connection> matchingConnections = new List<Connection>();
            foreach (var connection in connections)
            {
                // Skip shortcut connections if they aren't the root connection, or otherwise will appear twice
                if (connection.IsShortcut && !connection.IsShortcutRoot)
                {
                    continue;
                }

                // Also skip connections in a shortcut repository since they will appear in the original repo as well
                if (connection.ParentLegacy?.IsShortcut == true && connection.ParentLegacy?.IsShortcutRoot == false)
                {
                    continue;
                }

                if (!EngineCurrencyManager.EngineOrDefault(connection).Role.CanExecute(connection))
                {
                    if (!accessChecked)
                    {
                        accessChecked = true;
                        TemporaryAccessManager.RefreshCache();
                    }

                    if (TemporaryAccessManager.ValidateTemporaryAccess(connection, SecurityRoleRight.ConnectDataSource) != TemporaryAccessResult.Success)
                    {
                        continue;
                    }
                }

                matchingConnections.Add(connection);
            }

            if (OptionManager.Options.IsDebugLevel(DebugLevel.BrowserExtension))
            {
                LogManager.LogDebug($"FindMatchingEntries : Found {matchingConnections.Count} entries", DebugLevel.BrowserExtension);
            }

            return matchingConnections.ToArray();
        }

        /// <summary>
        /// Searches entries by their main url and their equivalent url items
        /// </summary>
        /// <param name="entries"> List of entries to inspect</param>
        /// <param name="url"> Url of the webpage from the browser</param>
        /// <returns> List of connections that match the webpage url</returns>
        private Connection[] GetMatches(Connection[] entries, string url)
        {
            if (OptionManager.Options.IsDebugLevel(DebugLevel.BrowserExtension))
            {
                LogManager.LogDebug($"GetMatches: {entries.Length} entries", DebugLevel.BrowserExtension);
            }

            if (string.IsNullOrEmpty(url))
            {
                return Array.Empty<Connection>();
            }

            url = url.ToLower();

            string host = GetHost(url);
            if (string.IsNullOrEmpty(host))
            {
                return Array.Empty<Connection>();
            }

            List<Connection> matchingConnections = new List<Connection>();
            ThreadManager.Invoke(() =>
            {
                // Each entry is copied before host preparation and variable application, so the
                // stored entry is not changed. The main URL is tried first, then the equivalent
                // URLs; the continue keeps an entry from being added twice, and the original
                // entry, not the copy, is what gets returned.
                foreach (var c in entries)
                {
                    var cp = c.Copy();
                    HostTypeManager.PrepareHost(cp);
                    var connection = VariableManager.ApplyVariables(cp, 0, false);
                    if (IsUrlMatching(url, GetMainUrl(connection), GetMainUrlCompareType(connection), GetMainUrlRegex(connection)))
                    {
                        matchingConnections.Add(c);
                        continue;
                    }

                    if (IsEquivalentUrlMatching(url, GetConnectionEquivalentUrls(connection)))
                    {
                        matchingConnections.Add(c);
                    }
                }
            });

            return matchingConnections.ToArray();
        }

        /// <summary>
        /// Returns null when the application is locked or when there are no candidates. A single
        /// candidate is returned without asking. Several candidates open a selection dialog on the
        /// UI thread, and a cancel there gives null. Every returned entry is logged as credentials
        /// sent to the plugin.
        /// </summary>
        private Connection GetSingleConnection(IEnumerable<Connection> connections)
        {
            if (LockManager.IsLocked)
            {
                return null;
            }

            connections = connections.ToList();
            var sortedResults = connections.ToArray().Count();

            if (sortedResults == 0)
            {
                return null;
            }

            Connection conn = null;

            if (sortedResults == 1) // only send when there is no choice
            {
                conn = connections.First();
                LogManager.LogCredentialsSentToPlugin(conn);
                return conn;
            }

            UIService.Invoke(() =>
            {
                conn = UIService.ShowSelectEntry(connections.ToArray(), false);
            });

            if (conn != null)
            {
                LogManager.LogCredentialsSentToPlugin(conn);
            }

            return conn;
        }

        /// <summary>
        /// Matches when any equivalent URL item matches under its own compare type. Item lists have
        /// no regex override, so the regex types use the item's URL as the pattern.
        /// </summary>
        private bool IsEquivalentUrlMatching(string url, EquivalentUrlItem[] equivalentUrlItems)
        {
            foreach (var equivalentUrlItem in equivalentUrlItems)
            {
                if (IsUrlMatching(url, equivalentUrlItem.Url, equivalentUrlItem.CompareType))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Interprets the stored URL according to the compare type. Domain compares registrable
        /// domains, the regex types use mainRegex when it is set, HostAndPort uses GetHost and
        /// GetPort, StartsWith and Equal compare text, and None never matches.
        /// </summary>
        private bool IsUrlMatching(string urlRequest, string sessionUrl, BrowserExtensionLinkerCompareType browserExtensionLinkerCompareType, string mainRegex = "")
        {
            string host;

            switch (browserExtensionLinkerCompareType)
            {
                case BrowserExtensionLinkerCompareType.Exact:
                    {
                        string[] sessionUrlItems = sessionUrl.Split(';').Where(url => !url.StartsWith("+", StringComparison.Ordinal) && !url.StartsWith("-", StringComparison.Ordinal)).ToArray();
                        string[] exactUrlItems = sessionUrl.Split(';').Where(url => url.StartsWith("+", StringComparison.Ordinal)).Select(c => c.Substring(1)).ToArray();
                        string[] excludedUrlItems = sessionUrl.Split(';').Where(url => url.StartsWith("-", StringComparison.Ordinal)).Select(c => c.Substring(1)).ToArray();

                        host = GetHost(urlRequest);
                        int port = GetPort(urlRequest);

                        bool hasValidMatch = false;
                        // Only candidates with the same host and port take part. The first
                        // candidate that passes the host check but fails a "+" or "-" test returns
                        // false straight away; otherwise any passing candidate makes the result
                        // true.
                        foreach (var url in sessionUrlItems)
                        {
                            if (host != GetHost(url) || port != GetPort(url))
                            {
                                continue;
                            }

                            if (exactUrlItems.Length > 0)
                            {
                                if (exactUrlItems.Any(exactPart => !urlRequest.Contains(exactPart)))
                                {
                                    return false;
                                }
                            }

                            if (excludedUrlItems.Length > 0 && excludedUrlItems.Any(urlRequest.Contains))
                            {
                                return false;
                            }

                            hasValidMatch = true;
                        }

                        return hasValidMatch;
                    }

                case BrowserExtensionLinkerCompareType.Domain:
                    {
                        try
                        {
                            if (domainParser == null)
                            {
                                domainParser = new DomainParser(new FileTldRuleProvider(FileUtils.Combine(Managers.FileManager.ApplicationDirectory, "public_suffix_list.dat")));
                            }

                            var host1 = domainParser.Parse(urlRequest?.Replace("http://", string.Empty).Replace("https://", string.Empty));
                            var host2 = domainParser.Parse(sessionUrl?.Replace("http://", string.Empty).Replace("https://", string.Empty));

                            return host1.RegistrableDomain == host2.RegistrableDomain;
                        }
                        catch (Exception)
                        {
                            // If the domain parser fails, presume domains don't match
                        }

                        break;
                    }

                case BrowserExtensionLinkerCompareType.RegexHost:
                    {
                        // The entry's regular expression takes precedence over the stored URL. The
                        // pattern is tested against the request host only, and since IsMatch is
                        // unanchored, a partial match is enough.
                        string regexUrl = sessionUrl;
                        host = GetHost(urlRequest);

                        if (!string.IsNullOrEmpty(mainRegex))
                        {
                            regexUrl = mainRegex;
                        }

                        return Regex.IsMatch(host, regexUrl);
                    }

                case BrowserExtensionLinkerCompareType.RegexUrl:
                    // As with RegexHost, but the pattern is tested against the whole lowercased
                    // request URL.
                    string regexUrl1 = sessionUrl;

                    if (!string.IsNullOrEmpty(mainRegex))
                    {
                        regexUrl1 = mainRegex;
                    }

                    return Regex.IsMatch(urlRequest, regexUrl1);
                case BrowserExtensionLinkerCompareType.HostAndPort:
                    // Default ports map to -1 on both sides, so an explicit default port and an
                    // omitted one compare equal.
                    return GetHost(urlRequest) == GetHost(sessionUrl) && GetPort(urlRequest) == GetPort(sessionUrl);

                case BrowserExtensionLinkerCompareType.StartsWith:
                    // The comparison is ordinal, so the stored URL must match the lowercased
                    // request prefix character for character.
                    return urlRequest.StartsWith(sessionUrl, StringComparison.Ordinal);

                case BrowserExtensionLinkerCompareType.Equal:
                    return sessionUrl == urlRequest;

                case BrowserExtensionLinkerCompareType.None:
                    return false;
            }

            return false;
        }

        private void RequestHandler(IAsyncResult r)
        {
            // The accept callback wrapper. Listener exceptions raised while exiting and thread
            // aborts are swallowed silently; any other exception is shown to the user as a request
            // failure.
            try
            {
                DoRequestHandlerV2(r);
            }
            catch (HttpListenerException)
            {
                // on exit check
            }
            catch (ThreadAbortException)
            {
                //RDM-33821 Closing RDM  before first password retrieve 
            }
            catch (Exception e)
            {
                UIManager.ShowErrorMessage(MsgResources.RequestHandlerFailed + e);
            }
        }

        /// <summary>
        /// Keeps exactly one accept pending. Each wait lasts at most 100 ms, so the stopped flag is
        /// checked that often. Once the pending accept completes, its wait handle is closed and a
        /// new accept is started on the next pass. The callback does the request work.
        /// </summary>
        private void Run()
        {
            try
            {
                IAsyncResult r = null;

                while (!stopped)
                {
                    try
                    {
                        if (r == null)
                        {
                            r = listener.BeginGetContext(RequestHandler, listener);
                        }

                        // Wait for the async operation to be completed
                        r.AsyncWaitHandle.WaitOne(100);

                        if (!r.IsCompleted)
                        {
                            continue;
                        }

                        // Cleanup the async wait handle properly
                        r.AsyncWaitHandle.Close();
                        r = null;
                    }
                    catch (Exception e)
                    {
                        // Listener exceptions are also shown to the user. Every exception is
                        // logged, with file logging skipped while the application exits, and the
                        // loop keeps running until stopped.
                        if (e is HttpListenerException)
                        {
                            UIManager.ShowErrorMessage(MsgResources.UnableToPprocessRequest + e);
                        }

                        LogManager.LogDebug(e, logOnFile: !ApplicationManager.IsExiting);
                    }
                }
            }
            catch (Exception e)
            {
                if (ApplicationManager.IsExiting)
                {
                    return;
                }

                LogManager.LogDebug(e);
            }
        }

        /// <summary>
        /// Returns false if a thread already exists, if the process is not the main application, or
        /// if the linker is disabled in the options. Otherwise the result only reports whether
        /// HttpListener is supported: a failure to add the prefix or start is caught and logged,
        /// except on development computers.
        /// </summary>
        private bool StartHttp()
        {
            if (httpThread != null)
            {
                return false;
            }

            if (!ApplicationManager.IsRemoteDesktopManager)
            {
                return false;
            }

            if (OptionManager.Options.DisableHttpLinker)
            {
                LogManager.LogDebug(MsgResources.TheNETHttpListenerIsDisabledInYourRDMOptions, DebugLevel.Error);
                return false;
            }

            bool isSupported = HttpListener.IsSupported;

            if (isSupported)
            {
                // Starts the .NET Http Listener
                try
                {
                    listener = new HttpListener();
                    listener.Prefixes.Add(HttpPrefix + ApplicationManager.Descriptor.HttpBrowserLinkerPort.ToString() + "/");
                    listener.Start();

                    LogManager.LogDebug($"HttpListener listing at {listener.Prefixes.FirstOrDefault()}", DebugLevel.BrowserExtension);

                    // The flag is reset before the thread starts, so a restart after StopHttp does
                    // not leave Run exiting at once.
                    stopped = false;

                    httpThread = new Thread(Run)
                    {
                        Name = "HttpListener"
                    };
                    httpThread.Start();

                    LogManager.LogDebug("HttpListener thread started.", DebugLevel.BrowserExtension);
                }
                catch (Exception e)
                {
                    if (!SystemManager.IsDevelopmentComputer)
                    {
                        LogManager.LogDebug(e);
                    }
                }
            }
            else
            {
                LogManager.LogDebug(MsgResources.TheNETHttpListenerIsNotSupportedOnYourOS, DebugLevel.Error);
            }

            return isSupported;
        }

        private void StopHttp()
        {
            try
            {
                // The flag is set before the listener is aborted, so the loop and any callback
                // that fires because of the abort see the stop and return. Joining can take up to
                // one 100 ms wait slice. Clearing the thread lets StartHttp run again.
                stopped = true;

                listener?.Abort();

                if (httpThread != null)
                {
                    httpThread.Join();
                    httpThread = null;
                }
            }
            catch (Exception e)
            {
                if (e is ThreadAbortException)
                {
                    // That's enough closing thread
                }
                else
                {
                    LogManager.LogDebug(e);
                }
            }
        }

        private bool TerminalServiceDetection()
        {
            return false;
        }

        #endregion

        #region HttpObject
        /// <summary>
        /// The JSON body of every request. Data holds the base64 ciphertext of a JSON object,
        /// dwlPublicKey is read only during association, loginId selects the stored key, and
        /// applicationKey is checked against the configured key.
        /// </summary>
        private sealed class RequestData
        {
            [JsonProperty("applicationKey")]
            public string ApplicationKey { get; set; }

            [JsonProperty("data")]
            public string Data { get; set; }

            [JsonProperty("dwlPublicKey")]
            public string DwlPublicKeyString { get; set; }

            [JsonProperty("friendlyName")]
            public string FriendlyName { get; set; }

            [JsonProperty("loginId")]
            public string LoginId { get; set; }
        }

        /// <summary>
        /// The reply shape shared by every route except capabilities. Entries is filled by the
        /// entry routes, and LoginId and RdmPublicKey only by association; unset members are
        /// omitted from the JSON.
        /// </summary>
        private sealed class ResponseData
        {
            [JsonProperty("entries")]
            public HttpBrowserLinkerResponseEntry[] Entries { get; set; }

            [JsonProperty("loginId")]
            public string LoginId { get; set; }

            [JsonProperty("rdmPublicKey")]
            public string RdmPublicKey { get; set; }
        }

        /// <summary>
        /// An intermediate credential record that GetCredentials and GetPreCredentials build and
        /// EntriesV2 and PasswordV2 copy into response entries. Icon holds base64 image bytes.
        /// </summary>
        private sealed class WebCredential
        {
            public string CustomJavaScript { get; set; }

            public string Domain { get; set; }

            public string DomainElementName { get; set; }

            public string Icon { get; set; }

            public string Otp { get; set; }

            public string OtpHtmlElementName { get; set; }

            public string Password { get; set; }

            public string PasswordElementName { get; set; }

            public string SubmitElementName { get; set; }

            public string Username { get; set; }

            public string UsernameElementName { get; set; }

            public WebCredentialCustomAutoFillHtmlItem[] WebCustomAutoFillHtmlItem { get; set; }
        }
        #endregion
    }
}
