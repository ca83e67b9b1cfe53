/*
 * Talks to a remote password service through HTTP GET requests and turns its JSON replies into
 * result objects. Each public fetch method joins the base url with an endpoint path through
 * CombineWebPath, reads the whole response body, parses it with JObject, and sets Response from
 * the reply's status flag, or copies the first error_text into Message when that flag is not true.
 * RequestUser returns the key, secret and passphrase, running a second two-factor call when the
 * server asks for it. GetAuthenticationToken trades key and secret for the token and user id that
 * the list and view methods take. GetAllPasswords calls GetCredentialTypes itself and stores the
 * types in a shared static list so it can name each password's credential type.
 */
using System;
using System.Collections.Generic;
using System.Net;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Newtonsoft.Json.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static class PassPortalHelper
    {
        /// <summary>
        /// Holds the credential types from the last GetAllPasswords call that got past both status
        /// checks; it is shared by every caller and is cleared and refilled on each such call.
        /// </summary>
        private static readonly List<PassPortalCredential> passPortalCredentials = new List<PassPortalCredential>();
        /// <summary>
        /// Format prefix for every debug log line written here; {0} takes the message.
        /// </summary>
        private const string DEBUG_LINE = "PassPortalHelper: {0}";
        /// <summary>
        /// Joins a base url and a relative path with exactly one slash between them, so "a/b/" with
        /// "//c" and "a/b" with "c" both give "a/b/c". A null path1 counts as empty, but path2 must
        /// not be null because StripStartSlash calls StartsWith on it.
        /// </summary>
        public static string CombineWebPath(string path1, string path2)
        {
            if (path1 == null) path1 = string.Empty;
            path2 = StripStartSlash(path2);

            // Leading slashes on path2 are already gone, so only path1's trailing slash decides
            // whether a separator is added.
            return path1.EndsWith("/", StringComparison.Ordinal) ? path1 + path2 : path1 + "/" + path2;
        }

        /// <summary>
        /// Returns null only when the response has no stream; a failed HTTP call throws from
        /// GetResponse to the caller, and a body that is not a JSON object throws from
        /// JObject.Parse.
        /// </summary>
        public static PassPortalAuthenticationResult GetAuthenticationToken(string url, string key, string secret)
        {
            LogManager.LogDebug(string.Format(DEBUG_LINE, "GetAuthenticationToken called"));
            // Key and secret are URL-encoded so characters like & or = cannot split the query
            // string.
            var authUrl = string.Format("/api/auth?key={0}&secret={1}&app={2}",
                WebUtility.UrlEncode(key), WebUtility.UrlEncode(secret), "YOUR_APP_ID");
            var webRequest = (HttpWebRequest)WebRequest.Create(CombineWebPath(url, authUrl));
            webRequest.Method = "GET";
            string result;

            // GetResponse throws a WebException on error status codes, so only successful replies
            // reach the parsing below.
            using (var httpWebResponse = (HttpWebResponse)webRequest.GetResponse())
            {
                var responseStream = httpWebResponse.GetResponseStream();
                if (responseStream == null)
                {
                    return null;
                }
                using (var streamReader = new System.IO.StreamReader(responseStream))
                {
                    result = streamReader.ReadToEnd();
                }
            }

            // A non-object or empty body makes Parse throw here; the error is not caught in this
            // method.
            var parsedResult = JObject.Parse(result);
            var authenticationResult = new PassPortalAuthenticationResult
            {
                Response = parsedResult["status"] != null && (bool)parsedResult["status"],

            };

            if (!authenticationResult.Response)
            {
                // Only the first entry of the errors array is read; if errors, its first item or
                // error_text is absent, the generic resource message is used instead.
                authenticationResult.Message = parsedResult["errors"]?[0]?["error_text"]?.Value<string>() ?? MsgResources.AnErrorOccured;
                return authenticationResult;
            }

            // User id and token fall back to empty strings, so a successful result can still hold
            // an empty token when the results block lacks it.
            authenticationResult.UserId = parsedResult["results"]?["user_id"]?.Value<string>() ?? string.Empty;
            authenticationResult.Token = parsedResult["results"]?["token"]?.Value<string>() ?? string.Empty;

            return authenticationResult;
        }

        /// <summary>
        /// Fetches one stored password. Both passphrases are URL-encoded before being placed in the
        /// query, while token and passwordId go in as given. Null is returned only when the
        /// response has no stream.
        /// </summary>
        public static PassPortalPasswordResult GetClientPassword(string url, string token, string passwordId, string encryptedPassphrase, string decryptedPassphrase)
        {
            LogManager.LogDebug(string.Format(DEBUG_LINE, "GetClientPassword called"));
            encryptedPassphrase = WebUtility.UrlEncode(encryptedPassphrase);
            decryptedPassphrase = WebUtility.UrlEncode(decryptedPassphrase);
            var passwordUrl = string.Format("/api/password/view?token={0}&password_id={1}&phrase={2}&passphrase={3}",
                token, passwordId, encryptedPassphrase, decryptedPassphrase);
            var webRequest = (HttpWebRequest)WebRequest.Create(CombineWebPath(url, passwordUrl));
            webRequest.Method = "GET";
            string result;

            using (var httpWebResponse = (HttpWebResponse)webRequest.GetResponse())
            {
                var responseStream = httpWebResponse.GetResponseStream();
                if (responseStream == null)
                {
                    return null;
                }
                using (var streamReader = new System.IO.StreamReader(responseStream))
                {
                    result = streamReader.ReadToEnd();
                }
            }

            var parsedResult = JObject.Parse(result);
            var passwordResult = new PassPortalPasswordResult
            {
                Response = parsedResult["status"] != null && (bool)parsedResult["status"]
            };

            if (!passwordResult.Response)
            {
                passwordResult.Message = parsedResult["errors"]?[0]?["error_text"]?.Value<string>() ?? MsgResources.AnErrorOccured;
                return passwordResult;
            }

            // Password defaults to an empty string when results or its password field is missing.
            passwordResult.Password = parsedResult["results"]?["password"]?.Value<string>() ?? string.Empty;

            return passwordResult;
        }

        /// <summary>
        /// Lists clients for the given token and maps each entry of results to a PassPortalClient
        /// with id and name.
        /// </summary>
        public static PassPortalClientsResult GetClients(string url, string token, string userId)
        {
            LogManager.LogDebug(string.Format(DEBUG_LINE, "GetClients called"));
            var clients = string.Format("/api/client?token={0}", token);
            var webRequest = (HttpWebRequest)WebRequest.Create(CombineWebPath(url, clients));
            webRequest.Method = "GET";
            string result;

            using (var httpWebResponse = (HttpWebResponse)webRequest.GetResponse())
            {
                var responseStream = httpWebResponse.GetResponseStream();
                if (responseStream == null)
                {
                    return null;
                }
                using (var streamReader = new System.IO.StreamReader(responseStream))
                {
                    result = streamReader.ReadToEnd();
                }
            }

            var parsedResult = JObject.Parse(result);
            var clientsResult = new PassPortalClientsResult();
            var clientsArray = new List<PassPortalClient>();

            clientsResult.Response = parsedResult["status"] != null && (bool)parsedResult["status"];

            if (!clientsResult.Response)
            {
                clientsResult.Message = parsedResult["errors"]?[0]?["error_text"]?.Value<string>() ?? MsgResources.AnErrorOccured;
                return clientsResult;
            }

            if (parsedResult["results"] != null)
            {
                // Each entry's first child is read as the record, which fits results being an
                // object keyed by id: for {"7": {"id": "7", "name": "A"}} the entry is the
                // property "7", its First is the inner object, and the client becomes ("7", "A").
                foreach (var jToken in (IEnumerable<JToken>)parsedResult["results"])
                {
                    // Missing id or name fields become empty strings, so every entry yields one
                    // client.
                    var id = (string) jToken.First?["id"] ?? string.Empty;
                    var name = (string) jToken.First?["name"] ?? string.Empty;

                    clientsArray.Add(new PassPortalClient(id, name));
                }
            }
            // Clients is an empty array, not null, when the reply succeeded but had no results.
            clientsResult.Clients = clientsArray.ToArray();

            return clientsResult;
        }

        /// <summary>
        /// Lists all passwords, then runs a second request for credential types so each password
        /// can carry the name of its credential type. Either request's failure leaves Passwords
        /// unset and reports only a Message.
        /// </summary>
        public static PassPortalPasswordsResult GetAllPasswords(string url, string token)
        {
            LogManager.LogDebug(string.Format(DEBUG_LINE, "GetClientsPasswords called"));
            var passwords = string.Format("/api/password?token={0}", token);
            var webRequest = (HttpWebRequest)WebRequest.Create(CombineWebPath(url, passwords));
            webRequest.Method = "GET";
            string result;

            using (var httpWebResponse = (HttpWebResponse)webRequest.GetResponse())
            {
                var responseStream = httpWebResponse.GetResponseStream();
                if (responseStream == null)
                {
                    return null;
                }
                using (var streamReader = new System.IO.StreamReader(responseStream))
                {
                    result = streamReader.ReadToEnd();
                }
            }

            var parsedResult = JObject.Parse(result);
            var passwordsResult = new PassPortalPasswordsResult();
            var passwordsArray = new List<PassPortalPassword>();
            passwordsResult.Response = parsedResult["status"] != null && (bool)parsedResult["status"];

            if (!passwordsResult.Response)
            {
                passwordsResult.Message = parsedResult["errors"]?[0]?["error_text"]?.Value<string>() ?? MsgResources.AnErrorOccured;
                return passwordsResult;
            }

            // The credential lookup runs only after the password list succeeded; the shared cache
            // is untouched if it fails.
            var credentialTypesResult = GetCredentialTypes(url, token);

            if (credentialTypesResult == null || !credentialTypesResult.Response)
            {
                passwordsResult.Message = credentialTypesResult?.Message ?? MsgResources.AnErrorOccured;
                return passwordsResult;
            }
            // Clearing before AddRange replaces the previous types rather than piling duplicates
            // into the shared list.
            passPortalCredentials.Clear();
            passPortalCredentials.AddRange(credentialTypesResult.Credentials);

            if (parsedResult["results"] != null)
            {
                foreach (var jToken in (IEnumerable<JToken>)parsedResult["results"])
                {
                    var id = (string) jToken.First?["id"] ?? string.Empty;
                    var clientId = (string) jToken.First?["client_id"] ?? string.Empty;
                    var username = (string) jToken.First?["username"] ?? string.Empty;
                    var description = (string) jToken.First?["description"] ?? string.Empty;
                    var clientName = (string) jToken.First?["client_name"] ?? string.Empty;
                    var credentialId = (string) jToken.First?["credential_id"] ?? string.Empty;
                    // Stays null when no cached credential has this id; with several matching ids,
                    // the last match in the list wins because the loop does not stop early.
                    string credentialType = null;
                    foreach (var credential in passPortalCredentials)
                    {
                        if (credential.Id != credentialId)
                            continue;

                        credentialType = credential.Name;
                    }
                    // Same first-child reading as in GetClients, with every missing field becoming
                    // an empty string.
                    var folderId = (string) jToken.First?["folder_id"] ?? string.Empty;
                    passwordsArray.Add(new PassPortalPassword(id, username, description, clientId, clientName, credentialType, folderId));
                }
            }

            passwordsResult.Passwords = passwordsArray.ToArray();

            return passwordsResult;
        }

        /// <summary>
        /// Fetches the credential types and maps each results entry to a PassPortalCredential of id
        /// and name, in the same way as GetClients. GetAllPasswords depends on it returning null or
        /// Response false on failure.
        /// </summary>
        public static PassPortalCredentialTypeResult GetCredentialTypes(string url, string token)
        {
            LogManager.LogDebug(string.Format(DEBUG_LINE, "GetCredentials called"));
            var credentials = string.Format("/api/credential?token={0}", token);
            var webRequest = (HttpWebRequest)WebRequest.Create(CombineWebPath(url, credentials));
            webRequest.Method = "GET";
            string result;

            using (var httpWebResponse = (HttpWebResponse)webRequest.GetResponse())
            {
                var responseStream = httpWebResponse.GetResponseStream();
                if (responseStream == null)
                {
                    return null;
                }

                using (var streamReader = new System.IO.StreamReader(responseStream))
                {
                    result = streamReader.ReadToEnd();
                }
            }

            var parsedResult = JObject.Parse(result);
            var credentialsResult = new PassPortalCredentialTypeResult();
            var credentialsArray = new List<PassPortalCredential>();

            credentialsResult.Response = parsedResult["status"] != null && (bool)parsedResult["status"];

            if (!credentialsResult.Response)
            {
                credentialsResult.Message = parsedResult["errors"]?[0]?["error_text"]?.Value<string>() ?? MsgResources.AnErrorOccured;
                return credentialsResult;
            }

            if (parsedResult["results"] != null)
            {
                foreach (var jToken in (IEnumerable<JToken>)parsedResult["results"])
                {
                    var id = (string) jToken.First?["id"] ?? string.Empty;
                    var name = (string) jToken.First?["name"] ?? string.Empty;

                    credentialsArray.Add(new PassPortalCredential(id, name));
                }
            }
            // An empty array when results is missing, which leaves every password's credential
            // type null in GetAllPasswords.
            credentialsResult.Credentials = credentialsArray.ToArray();

            return credentialsResult;
        }

        /// <summary>
        /// Fetches the folders with id, parent id, name and owning client id. Null is returned only
        /// when the response has no stream; an empty results block gives an empty Folders array.
        /// </summary>
        public static PassPortalFoldersResult GetFolders(string url, string token)
        {
            LogManager.LogDebug(string.Format(DEBUG_LINE, "GetFolders called"));
            var foldersUrl = string.Format("/api/folder?token={0}", token);
            var webRequest = (HttpWebRequest)WebRequest.Create(CombineWebPath(url, foldersUrl));
            webRequest.Method = "GET";
            string result;

            using (var httpWebResponse = (HttpWebResponse)webRequest.GetResponse())
            {
                var responseStream = httpWebResponse.GetResponseStream();
                if (responseStream == null)
                {
                    return null;
                }
                using (var streamReader = new System.IO.StreamReader(responseStream))
                {
                    result = streamReader.ReadToEnd();
                }
            }

            var parsedResult = JObject.Parse(result);
            var foldersResult = new PassPortalFoldersResult();
            var foldersArray = new List<PassPortalFolder>();

            foldersResult.Response = parsedResult["status"] != null && (bool)parsedResult["status"];

            if (!foldersResult.Response)
            {
                foldersResult.Message = parsedResult["errors"]?[0]?["error_text"]?.Value<string>() ?? MsgResources.AnErrorOccured;
                return foldersResult;
            }

            if (parsedResult["results"] != null)
            {
                foreach (var jToken in (IEnumerable<JToken>) parsedResult["results"])
                {
                    var id = (string) jToken.First?["id"] ?? string.Empty;
                    var parentId = (string) jToken.First?["parent_id"] ?? string.Empty;
                    var name = (string) jToken.First?["name"] ?? string.Empty;
                    var clientId = (string) jToken.First?["client_id"] ?? string.Empty;

                    foldersArray.Add(new PassPortalFolder(id, parentId, name, clientId));
                }
            }

            foldersResult.Folders = foldersArray.ToArray();

            return foldersResult;
        }

        /// <summary>
        /// True when no folder in the array belongs to the client with this id, matched by ordinal
        /// string equality. An empty array gives true, and a null array throws when the loop
        /// starts.
        /// </summary>
        public static bool IsClientEmpty(string id, PassPortalFolder[] folders)
        {
            foreach (var passPortalFolder in folders)
            {
                if (passPortalFolder.ClientId == id)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Logs in with email, password and passphrase and returns the key, secret and passphrase.
        /// When the reply sets twofactor, a code is taken from mfaBypassCode or asked from the
        /// user, and the two-factor reply then takes the place of the first one. Null means no
        /// stream, unparseable JSON, a cancelled prompt or a failed two-factor request.
        /// </summary>
        public static PassPortalRequestUserResult RequestUser(string url, string username, string password, string passphrase, string mfaBypassCode)
        {
            LogManager.LogDebug(string.Format(DEBUG_LINE, "RequestUser called"));
            //encode the password, in case there are any special characters
            username = WebUtility.UrlEncode(username);
            password = WebUtility.UrlEncode(password);
            passphrase = WebUtility.UrlEncode(passphrase);
            // The encoded values from above are inserted here; the email goes in as the email
            // query parameter.
            var requestUserUrl = string.Format("/api/request_user?email={0}&password={1}&passphrase={2}", username, password, passphrase);

            var webRequest = (HttpWebRequest)WebRequest.Create(CombineWebPath(url, requestUserUrl));
            webRequest.Method = "GET";
            string result;

            using (var httpWebResponse = (HttpWebResponse)webRequest.GetResponse())
            {
                var responseStream = httpWebResponse.GetResponseStream();
                if (responseStream == null)
                {
                    LogManager.LogDebug(string.Format(DEBUG_LINE, "Stream is Null"));
                    return null;
                }
                using (var streamReader = new System.IO.StreamReader(responseStream))
                {
                    result = streamReader.ReadToEnd();
                }
            }
            // Unlike the other methods, a body that is not JSON is logged and returns null instead
            // of throwing; a failure of this first request itself still throws.
            JObject parsedResult;
            try
            {
                parsedResult = JObject.Parse(result);
            }
            catch (Exception e)
            {
                LogManager.LogDebug(string.Format(DEBUG_LINE, "First call's response is null"));
                LogManager.LogDebug(e.Message);
                return null;
            }

            // results may be absent when no two-factor step is needed; the null-conditional then
            // skips the two-factor branch.
            var response = parsedResult["results"]?.Value<JObject>();
            // Only a true twofactor flag starts the second request; false or missing uses the
            // first reply's status and results directly.
            if (response?["twofactor"] != null && (bool)response["twofactor"])
            {
                LogManager.LogDebug(string.Format(DEBUG_LINE, "TwoFactor value is true"));
                var key = (string) response["key"] ?? string.Empty;
                var method = (string) response["method"] ?? string.Empty;
                string twoFactorCode;

                if (string.IsNullOrEmpty(mfaBypassCode))
                {
                    // The method name from the server is shown to the user in PascalCase.
                    twoFactorCode = UIService.ShowPassPortalTwoFactorLogin(Daldevel.Utils.StringUtils.ToPascalCase(method));

                    // An empty code, such as from a cancelled prompt, ends the login with null and
                    // sends no second request.
                    if (string.IsNullOrEmpty(twoFactorCode)) return null;
                }
                else
                {
                    twoFactorCode = mfaBypassCode;
                }
                // The key from the first reply ties the second request to this login attempt; both
                // key and code are URL-encoded.
                requestUserUrl = string.Format("/api/auth/twofactor?key={0}&code={1}", WebUtility.UrlEncode(key), WebUtility.UrlEncode(twoFactorCode));

                webRequest = (HttpWebRequest)WebRequest.Create(CombineWebPath(url, requestUserUrl));
                webRequest.Method = "GET";

                // Errors from the two-factor request are logged and return null instead of
                // reaching the caller, unlike the first request.
                try
                {
                    using (var httpWebResponse = (HttpWebResponse) webRequest.GetResponse())
                    {
                        var responseStream = httpWebResponse.GetResponseStream();
                        if (responseStream == null)
                        {
                            LogManager.LogDebug(string.Format(DEBUG_LINE, "2FA stream is Null"));
                            return null;
                        }
                        using (var streamReader = new System.IO.StreamReader(responseStream))
                        {
                            result = streamReader.ReadToEnd();
                        }
                    }
                }
                catch (Exception e)
                {
                    LogManager.LogSilentErrorWithoutErrorHandling(e);
                    return null;
                }
                try
                {
                    // The two-factor reply replaces parsedResult, so the status, errors and
                    // results read below come from it.
                    parsedResult = JObject.Parse(result);
                }
                catch (Exception e)
                {
                    LogManager.LogDebug(string.Format(DEBUG_LINE, "2FA call is null"));
                    LogManager.LogDebug(e.Message);
                    return null;
                }
            }

            var requestUserResult = new PassPortalRequestUserResult
            {
                Response = (bool?)parsedResult["status"] ?? false,
            };

            if (!requestUserResult.Response)
            {
                LogManager.LogDebug(string.Format(DEBUG_LINE, "Response is false"));
                // A failure reply with no errors array gets a connection-specific message instead
                // of the generic one.
                if (parsedResult["errors"] != null)
                {
                    requestUserResult.Message = parsedResult["errors"]?[0]?["error_text"]?.Value<string>() ?? MsgResources.AnErrorOccured;
                    LogManager.LogDebug(string.Format(DEBUG_LINE, "Error message: " + requestUserResult.Message));
                }
                else
                    requestUserResult.Message = MsgResources.AnUnexpectedErrorOccuredTryingToConnectToPassPortal;

                return requestUserResult;
            }

            // On success all three values default to empty strings when missing from results.
            requestUserResult.Passphrase = parsedResult["results"]?["passphrase"]?.Value<string>() ?? string.Empty;
            requestUserResult.Key = parsedResult["results"]?["key"]?.Value<string>() ?? string.Empty;
            requestUserResult.Secret = parsedResult["results"]?["secret"]?.Value<string>() ?? string.Empty;

            return requestUserResult;
        }

        /// <summary>
        /// Removes every leading forward or back slash, one per recursive call, so "\\/x" becomes
        /// "x"; a string of only slashes becomes empty.
        /// </summary>
        private static string StripStartSlash(string path)
        {
            if (path.StartsWith("/", StringComparison.Ordinal) || path.StartsWith("\\", StringComparison.Ordinal))
                return StripStartSlash(path.Substring(1));
            return path;
        }
    }
}
