/*
 * Manages Password Manager Pro authentication tokens and builds requests for its JSON REST API.
 * Tokens come from two places that GetAllLocalTokens merges: the token list in the user's account
 * settings and an optional comma-separated file. Every lookup below calls it again instead of
 * caching the result. A token belongs to one workstation name, so ResolveLocalToken turns a stored
 * token into one usable on this machine by matching user names, and otherwise opens an editor
 * whose result is added to the settings. GetAccounts sends one of the built requests and flattens
 * the JSON reply into ID/name pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class PMProManager
    {
        private static PMProToken AskForNewAuthToken(PMProToken pmproToken)
        {
            // Returns whatever the editor returns; the string overload treats null as the user
            // cancelling.
            return UIService.ShowPMProAccountEditor(null, pmproToken, false, true);
        }

        public static PMProToken[] PMProTokensForCurrentWorkstation
        {
            get
            {
                List<PMProToken> tokens = new List<PMProToken>();
                foreach (PMProToken pmproToken in GetAllLocalTokens())
                {
                    // Keeps only tokens whose workstation equals this machine's name, ignoring
                    // case; the list is rebuilt from GetAllLocalTokens on every read.
                    if (string.Equals(pmproToken.Workstation, Environment.MachineName, StringComparison.CurrentCultureIgnoreCase))
                        tokens.Add(pmproToken);
                }
                return tokens.ToArray();
            }
        }

        public static string AskForNewAuthToken(string authToken)
        {
            // Prefills the editor with the user name that owned the old token and this machine's
            // name, with the token left empty for the user to fill in.
            PMProToken pmproToken = new PMProToken();
            pmproToken.UserName = GetSavedUsernameForToken(authToken);
            pmproToken.Workstation = Environment.MachineName;
            pmproToken.Token = string.Empty;
            pmproToken = AskForNewAuthToken(pmproToken);
            if (pmproToken == null)
                return null;
            ConnectionEngine connectionEngine = EngineCurrencyManager.DataSourceEngine;
            // The new token is appended to the settings at the configured save location, so later
            // GetAllLocalTokens calls see it.
            MyAccountSettingsManager.GetUserSettings(connectionEngine.Context.UserSettings.PMProSaveLocation, connectionEngine).PMProTokenList.Add(pmproToken);
            // Settings are written back to the data source only for the Database location; for
            // other locations nothing is saved here.
            if (MyAccountSettingsManager.GetSaveLocation(connectionEngine.Context.UserSettings.PMProSaveLocation, connectionEngine) == MyAccountSettingsSaveLocation.Database)
                DataSourceManager.SaveUserSettings(connectionEngine);
            return pmproToken.Token;
        }

        public static KeyValuePair<string, string>[] GetAccounts(CredentialsConnection connection)
        {
            // A null connection gives null here, while the URL overload gives an empty array when
            // a call fails.
            if (connection == null)
                return null;
            return GetAccounts(StringUtils.AddPortToURL(connection.PMProWebUrl, connection.PMProPort), connection.PMProResourceID, connection.PMProAuthToken);
        }

        /// <summary>
        /// The accounts of a resource on the Password Manager Pro server at url, as account ID and
        /// account name; empty when the server answers with anything but a success.
        /// </summary>
        public static KeyValuePair<string, string>[] GetAccounts(string url, string resourceID, string authToken)
        {
            var client = new RestClient(url);
            var response = client.Execute(GetResourceAccountListRequest(resourceID, authToken));
            if (!response.IsSuccessful || string.IsNullOrEmpty(response.Content))
                return Array.Empty<KeyValuePair<string, string>>();

            // The reply must be JSON; JObject.Parse throws on anything else and nothing here
            // catches it.
            var operation = JObject.Parse(response.Content)["operation"];
            // The status sits at operation.result.status and is compared to "Success" ignoring
            // case; a missing node reads as null and so counts as failure.
            if (!string.Equals((string)operation?["result"]?["status"], "Success", StringComparison.OrdinalIgnoreCase))
                return Array.Empty<KeyValuePair<string, string>>();

            var accounts = operation["Details"]?["ACCOUNT LIST"] as JArray;
            // Each element of Details."ACCOUNT LIST" becomes (ACCOUNT ID, ACCOUNT NAME); a missing
            // field becomes a null key or value.
            return accounts == null
                ? Array.Empty<KeyValuePair<string, string>>()
                : accounts.Select(a => new KeyValuePair<string, string>((string)a["ACCOUNT ID"], (string)a["ACCOUNT NAME"])).ToArray();
        }

        public static PMProToken[] GetAllLocalTokens()
        {
            List<PMProToken> pmproTokenList = new List<PMProToken>();
            ConnectionEngine dataSourceEngine = EngineCurrencyManager.DataSourceEngine;
            DataSourceUserSettings userSettings = MyAccountSettingsManager.GetUserSettings(dataSourceEngine.Context.UserSettings.PMProSaveLocation, dataSourceEngine);
            // Settings tokens come first, so searches that stop at the first match prefer them
            // over tokens from the file.
            pmproTokenList.AddRange(userSettings.PMProTokenArray);
            try
            {
                // The relative path is resolved against the process's current directory.
                if (File.Exists("PMPApiKeys.ext"))
                {
                    foreach (string line in File.ReadAllLines("PMPApiKeys.ext"))
                    {
                        if (!string.IsNullOrEmpty(line))
                        {
                            string[] parts = line.Split(',');
                            // Each line must hold exactly user name, workstation and token
                            // separated by commas; a line with more or fewer fields is skipped, so
                            // a comma inside a token drops that line.
                            if (parts.Length == 3)
                            {
                                PMProToken pmproToken = new PMProToken();
                                pmproToken.UserName = parts[0];
                                pmproToken.Workstation = parts[1];
                                pmproToken.Token = parts[2];
                                pmproTokenList.Add(pmproToken);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A read error is only logged, and the tokens gathered so far, including file
                // lines read before the error, are still returned.
                LogManager.LogDebug(ex);
            }
            return pmproTokenList.ToArray();
        }

          public static RestRequest GetPasswordRequest(string resourceID, string accountID, string authToken)
        {
            // The {name} placeholders in Resource are filled from the UrlSegment parameters below,
            // so the token travels in the AUTHTOKEN query string.
            RestRequest request = new RestRequest()
            {
                Resource = "/restapi/json/v1/resources/{resourceID}/accounts/{accountID}/password?AUTHTOKEN={authToken}",
            };
            request.AddParameter("resourceID", resourceID, ParameterType.UrlSegment);
            request.AddParameter("accountID", accountID, ParameterType.UrlSegment);
            request.AddParameter("authToken", authToken, ParameterType.UrlSegment);
            request.AddParameter("reason", ApplicationManager.ApplicationName, ParameterType.UrlSegment);
            return request;
        }

        public static PMProToken[] GetPMProTokenComboArray(string savedToken)
        {
            List<PMProToken> pmproTokenList = new List<PMProToken>();

            foreach (PMProToken pmproToken in GetAllLocalTokens())
            {
                // Exact, case-sensitive comparison; the first token matching savedToken goes to
                // the front so it is the default entry.
                if (pmproToken.Token == savedToken)
                {
                    pmproTokenList.Add(pmproToken);
                    break;
                }
            }
            // One entry per user name: this machine's tokens are added before those of other
            // workstations. Example: saved token A (user u1, other machine), B (u2, this machine),
            // C (u1, this machine) gives [A, B], since C's user is already listed.
            AddRangePMProUsers(pmproTokenList, PMProTokensForCurrentWorkstation);
            AddRangePMProUsers(pmproTokenList, GetAllLocalTokens());
            return pmproTokenList.ToArray();
        }

        public static RestRequest GetResourceAccountDetailsRequest(string resourceID, string accountID, string authToken)
        {
            RestRequest request = new RestRequest()
            {
                Resource = "/restapi/json/v1/resources/{resourceID}/accounts/{accountID}?AUTHTOKEN={authToken}",
            };
            request.AddParameter("resourceID", resourceID, ParameterType.UrlSegment);
            request.AddParameter("accountID", accountID, ParameterType.UrlSegment);
            request.AddParameter("authToken", authToken, ParameterType.UrlSegment);
            return request;
        }

        public static RestRequest GetResourceAccountListRequest(string resourceID, string authToken)
        {
            RestRequest request = new RestRequest()
            {
                Resource = "/restapi/json/v1/resources/{resourceID}/accounts?AUTHTOKEN={authToken}",
            };
            request.AddParameter("resourceID", resourceID, ParameterType.UrlSegment);
            request.AddParameter("authToken", authToken, ParameterType.UrlSegment);
            return request;
        }

        public static RestRequest GetResourcesRequest(string authToken)
        {
            RestRequest request = new RestRequest()
            {
                Resource = "/restapi/json/v1/resources?AUTHTOKEN={authToken}",
            };
            request.AddParameter("authToken", authToken, ParameterType.UrlSegment);
            return request;
        }

        public static string GetSavedUsernameForToken(string token)
        {
            foreach (PMProToken pmproToken in GetAllLocalTokens())
            {
                // Returns the user name of the first token that matches ignoring case, or an empty
                // string when none matches.
                if (string.Equals(pmproToken.Token, token, StringComparison.CurrentCultureIgnoreCase))
                    return pmproToken.UserName;
            }
            return string.Empty;
        }

        public static bool IsAuthTokenAlreadyInSettings(string token)
        {
            // Tokens from the file count too, not only those in the settings.
            foreach (PMProToken pmproToken in GetAllLocalTokens())
            {
                if (string.Equals(pmproToken.Token, token, StringComparison.CurrentCultureIgnoreCase))
                    return true;
            }
            return false;
        }
        
        public static string ResolveLocalToken(string storedToken)
        {
            if (string.IsNullOrEmpty(storedToken))
                return null;
            // A stored token that already belongs to this workstation is returned as it is.
            foreach (PMProToken pmproToken in PMProTokensForCurrentWorkstation)
            {
                if (string.Equals(pmproToken.Token, storedToken, StringComparison.CurrentCultureIgnoreCase))
                    return storedToken;
            }
            string userName = string.Empty;
            // Otherwise find which user owned the token on any workstation, so another token of
            // that user can be chosen.
            foreach (PMProToken pmproToken in GetAllLocalTokens())
            {
                if (string.Equals(pmproToken.Token, storedToken, StringComparison.CurrentCultureIgnoreCase))
                {
                    userName = pmproToken.UserName;
                    break;
                }
            }
            if (string.IsNullOrEmpty(userName))
            {
                UIManager.ShowErrorMessage(MsgResources.ThisUserNoLongerExists);
                return null;
            }
            // The first token of the same user on this machine takes its place; when there is
            // none, the user is asked for a new one, which is also saved.
            foreach (PMProToken pmproToken in PMProTokensForCurrentWorkstation)
            {
                if (string.Equals(pmproToken.UserName, userName, StringComparison.CurrentCultureIgnoreCase))
                    return pmproToken.Token;
            }
            return AskForNewAuthToken(storedToken);
        }

        /// <summary>
        /// Adds each token whose user name, compared case-sensitively, is not yet in the list;
        /// tokens added earlier in the same call count, so duplicates inside tokens are dropped
        /// too.
        /// </summary>
        private static void AddRangePMProUsers(List<PMProToken> availableUsers, IEnumerable<PMProToken> tokens)
        {
            foreach (PMProToken token in tokens)
            {
                bool alreadyPresent = false;
                foreach (PMProToken availableUser in availableUsers)
                {
                    if (token.UserName == availableUser.UserName)
                    {
                        alreadyPresent = true;
                        break;
                    }
                }
                if (!alreadyPresent)
                    availableUsers.Add(token);
            }
        }
    }
}
