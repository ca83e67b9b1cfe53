/*
 * Reads secrets from a Secret Server web service and authenticates as the current Windows user.
 * The constructor decides once whether the adapter is usable: it creates the service proxy only
 * when the URL contains "webservices" in any case. Otherwise every lookup returns an empty answer,
 * which is null, an empty string, false or an empty array. Each lookup makes its own web call.
 * GetSecret supplies field values, SearchSecrets with an empty filter supplies names, templates
 * and ids, and GetEntries also calls SearchFolders to build folder paths. Close and Dispose both
 * dispose the proxy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web.Services.Protocols;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SecretServerWinAuthReader82 : ISecretServerAdapter, IDisposable
    {
        /// <summary>
        /// Supplies the URL and the preferred field names for username, domain and password.
        /// </summary>
        private readonly CredentialsConnection m_credentialsConnection;
        private readonly SSWinAuthWebService m_ssWinAuthWebService82;
        /// <summary>
        /// Starts true, and only the constructor can set it false.
        /// </summary>
        private readonly bool m_isConnected = true;

        public bool IsConnected => m_isConnected;

        public SecretServerWinAuthReader82(CredentialsConnection credentialConnection)
        {
            m_credentialsConnection = credentialConnection;
            // Lowercasing makes the check case-insensitive, so a URL containing "WebServices" also
            // passes.
            if (!credentialConnection.SecretServerWebUrl.ToLower().Contains("webservices"))
            {
                m_isConnected = false;
            }
            else
            {
                // The proxy uses the configured URL unchanged and the process user's default
                // network credentials.
                m_ssWinAuthWebService82 = new SSWinAuthWebService
                {
                    Url = credentialConnection.SecretServerWebUrl,
                    Credentials = CredentialCache.DefaultNetworkCredentials
                };
            }
        }

        #region IDisposable Implementation

        public void Close()
        {
            Dispose(true);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        /// <summary>
        /// Returns null when the adapter is unusable or the id is not numeric. Returns an empty
        /// result when the server has no such secret. Otherwise it fills username, domain and
        /// password from the secret's fields in a single pass.
        /// </summary>
        public SecretServerGetCredentialsResult GetCredentials(string secretId)
        {
            if (m_ssWinAuthWebService82 == null || !m_isConnected)
                return null;

            int id;
            // Ids arrive as strings: "42" is looked up, while "abc" returns null before any web
            // call.
            if (!int.TryParse(secretId, out id))
                return null;

            var result = m_ssWinAuthWebService82.GetSecret(id);

            var securityResult = new SecretServerGetCredentialsResult();

            // Returning an empty object rather than null lets callers tell "secret not found"
            // apart from "cannot query".
            if (result.Secret == null)
                return securityResult;

            var foundUserName = false;
            var foundDomain = false;
            var foundPassword = false;

            // For username and domain, a field whose name equals the configured field name wins
            // and locks the value. Until that happens, fallback names keep overwriting the value,
            // so the last fallback match before the configured field is what remains.
            foreach (var secretItem in result.Secret.Items)
            {
                if (!foundUserName)
                {
                    if (string.Equals(secretItem.FieldName, m_credentialsConnection.SecretServerUsernameField,
                        StringComparison.CurrentCultureIgnoreCase))
                    {
                        securityResult.Username = secretItem.Value;
                        foundUserName = true;
                        // Skipping the rest of the loop body means a field taken as the username
                        // is never also taken as the domain or the password.
                        continue;
                    }
                }

                // The fallback takes any field whose name starts with USER without setting the
                // found flag. With fields "User" then "Login" and "Login" configured, the value of
                // "User" is stored first and then replaced by the value of "Login".
                if (!foundUserName)
                {
                    if (secretItem.FieldName.ToUpper() == "USERNAME" || secretItem.FieldName.ToUpper().StartsWith("USER"))
                    {
                        securityResult.Username = secretItem.Value;
                    }
                }

                if (!foundDomain)
                {
                    if (string.Equals(secretItem.FieldName, m_credentialsConnection.SecretServerDomainField,
                        StringComparison.CurrentCultureIgnoreCase))
                    {
                        securityResult.Domain = secretItem.Value;
                        foundDomain = true;

                        continue;
                    }
                }

                if (!foundDomain)
                {
                    // The domain fallback matches only the exact names DOMAIN or DOM, in any case.
                    if (secretItem.FieldName.ToUpper() == "DOMAIN" || secretItem.FieldName.ToUpper() == "DOM")
                    {
                        securityResult.Domain = secretItem.Value;
                    }
                }

                // The first item flagged IsPassword is taken. If a password field name is
                // configured, a flagged item is taken only when its name matches that name in any
                // case.
                if (secretItem.IsPassword && !foundPassword)
                {
                    if (!string.IsNullOrEmpty(m_credentialsConnection.SecretServerPasswordField))
                    {
                        if (secretItem.FieldName.ToUpper() != m_credentialsConnection.SecretServerPasswordField.ToUpper())
                        {
                            continue;
                        }
                    }

                    securityResult.Password = secretItem.Value;
                    foundPassword = true;
                }
            }

            return securityResult;
        }

        /// <summary>
        /// Ignores the configured domain field and returns the first field named DOMAIN or DOM.
        /// </summary>
        public string GetDomain(string secretId)
        {
            if (m_ssWinAuthWebService82 == null || !m_isConnected)
                return string.Empty;

            int id;
            if (!int.TryParse(secretId, out id))
                return string.Empty;

            var result = m_ssWinAuthWebService82.GetSecret(id);

            if (result.Secret == null)
                return string.Empty;

            foreach (var secretItem in result.Secret.Items)
            {
                if (secretItem.FieldName.ToUpper() == "DOMAIN" || secretItem.FieldName.ToUpper() == "DOM")
                {
                    return secretItem.Value;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds a flat list of every secret the search returns, each tagged with its full folder
        /// path. Folder failures return an empty array: an exception is logged silently, and a
        /// server error is logged and also shown to the user.
        /// </summary>
        public SecretServerEntry[] GetEntries()
        {
            var returnEntries = new List<SecretServerEntry>();

            if (m_ssWinAuthWebService82 == null || !m_isConnected)
                return returnEntries.ToArray();

            SearchFolderResult foldersSearch;
            try
            {
                foldersSearch = m_ssWinAuthWebService82.SearchFolders(string.Empty);
            }
            catch (Exception ex)
            {
                Kernel.LogService.LogSilentError(ex);
                return returnEntries.ToArray();
            }

            if (foldersSearch == null)
            {
                Kernel.LogService.LogSilentError("SecretServer : SearchFolders returned a null object.");

                return returnEntries.ToArray();
            }

            // Only the first error is logged and shown. Carriage returns become
            // Environment.NewLine so the message displays as separate lines.
            if (foldersSearch.Errors != null && foldersSearch.Errors.Length > 0)
            {
                Kernel.LogService.LogSilentError(foldersSearch.Errors[0]);
                UIService.ShowErrorMessage(foldersSearch.Errors[0].Replace("\r", Environment.NewLine), false);
                return returnEntries.ToArray();
            }

            if (foldersSearch.Folders == null)
            {
                Kernel.LogService.LogSilentError("SecretServer : SearchFolders returned a null results.");

                return returnEntries.ToArray();
            }
            var foldersHash = new Dictionary<int, Folder>();
            var folderNames = new Dictionary<int, string>();

            foreach (var folder in foldersSearch.Folders)
            {
                // Dictionary.Add throws if the service returns the same folder id twice.
                foldersHash.Add(folder.Id, folder);
                // Original names are kept apart because the next loop rewrites Folder.Name on the
                // same objects that foldersHash holds.
                folderNames.Add(folder.Id, folder.Name);
            }

            // Builds full paths such as "Root\Servers\Web" by walking up the parents. Names are
            // rewritten in place, using each parent's original name for every level above.
            foreach (var folder in foldersSearch.Folders)
            {
                // Example: Web has parent id 2, Servers (id 2) has parent id 1, and Root (id 1)
                // has parent id -1. Web becomes "Servers\Web" and then "Root\Servers\Web". The
                // walk stops at a negative parent id or at a parent absent from the list, which
                // leaves a partial path.
                var parentId = folder.ParentFolderId;

                while (parentId > -1)
                {
                    if (foldersHash.ContainsKey(parentId))
                    {
                        var parentFolder = foldersHash[parentId];
                        folder.Name = folderNames[parentId] + Path.DirectorySeparatorChar + folder.Name;
                        parentId = parentFolder.ParentFolderId;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // Unlike SearchFolders, this call is not wrapped in try/catch, so an exception here
            // reaches the caller.
            var searchSecretResult = m_ssWinAuthWebService82.SearchSecrets(string.Empty);

            if (searchSecretResult == null)
            {
                Kernel.LogService.LogSilentError("SecretServer : SearchSecret returned a null object.");

                return returnEntries.ToArray();
            }

            // Unlike folder errors, a secret search error is shown but does not stop the method,
            // so any returned summaries are still listed.
            if (searchSecretResult.Errors != null && searchSecretResult.Errors.Length > 0)
            {
                Kernel.LogService.LogSilentError(searchSecretResult.Errors[0]);
                UIService.ShowErrorMessage(searchSecretResult.Errors[0].Replace("\r", Environment.NewLine), false);
            }

            if (searchSecretResult.SecretSummaries == null)
            {
                Kernel.LogService.LogSilentError("SecretServer : SearchSecret returned null SecretSummaries object.");

                return returnEntries.ToArray();
                
            }

            foreach (var secretSummary in searchSecretResult.SecretSummaries)
            {
                var folderName = string.Empty;

                // The name taken here is the full path built above. Secrets whose folder was not
                // returned get an empty folder name.
                if (foldersHash.ContainsKey(secretSummary.FolderId))
                {
                    folderName = foldersHash[secretSummary.FolderId].Name;
                }

                returnEntries.Add(new SecretServerEntry(
                    secretSummary.SecretId,
                    secretSummary.FolderId,
                    secretSummary.SecretName,
                    secretSummary.SecretTypeId,
                    secretSummary.SecretTypeName,
                    folderName));
            }

            return returnEntries.ToArray();
        }

        /// <summary>
        /// Tries an exact case-insensitive name match over all summaries first, then a substring
        /// match. Searching "web" among "Webserver" and "web" returns the id of "web" even when it
        /// is listed second. Returns null when nothing matches.
        /// </summary>
        public string GetIDByName(string secretName)
        {
            if (m_ssWinAuthWebService82 == null || !m_isConnected)
                return null;

            var searchSecretResult = m_ssWinAuthWebService82.SearchSecrets(string.Empty);

            if (searchSecretResult?.SecretSummaries == null)
                return null;

            foreach (var secretSummary in searchSecretResult.SecretSummaries)
            {
                if (secretSummary.SecretName.ToUpper() == secretName.ToUpper())
                {
                    return secretSummary.SecretId.ToString();
                }
            }

            foreach (var secretSummary in searchSecretResult.SecretSummaries)
            {
                if (secretSummary.SecretName.ToUpper().Contains(secretName.ToUpper()))
                {
                    return secretSummary.SecretId.ToString();
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the name by scanning the full search list, so each call fetches every summary.
        /// </summary>
        public string GetName(string secretId)
        {
            if (m_ssWinAuthWebService82 == null || !m_isConnected)
                return string.Empty;

            int id;
            if (!int.TryParse(secretId, out id))
                return string.Empty;

            var result = m_ssWinAuthWebService82.SearchSecrets(string.Empty);

            if (result?.SecretSummaries == null)
                return string.Empty;

            foreach (var secretSummary in result.SecretSummaries)
            {
                if (secretSummary.SecretId == id)
                {
                    return secretSummary.SecretName;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the first field flagged IsPassword and ignores the configured password field,
        /// unlike GetCredentials.
        /// </summary>
        public string GetPassword(string secretId)
        {
            if (m_ssWinAuthWebService82 == null || !m_isConnected)
                return string.Empty;

            int id;
            if (!int.TryParse(secretId, out id))
                return string.Empty;

            var result = m_ssWinAuthWebService82.GetSecret(id);

            if (result.Secret == null)
                return string.Empty;

            foreach (var secretItem in result.Secret.Items)
            {
                if (secretItem.IsPassword)
                    return secretItem.Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the secret's type name from its summary.
        /// </summary>
        public string GetTemplate(string secretId)
        {
            if (m_ssWinAuthWebService82 == null || !m_isConnected)
                return string.Empty;

            int id;
            if (!int.TryParse(secretId, out id))
                return string.Empty;

            var result = m_ssWinAuthWebService82.SearchSecrets(string.Empty);

            if (result?.SecretSummaries == null)
                return string.Empty;

            foreach (var secretSummary in result.SecretSummaries)
            {
                if (secretSummary.SecretId == id)
                {
                    return secretSummary.SecretTypeName;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Uses the same USER-prefix rule as the GetCredentials fallback, returning the first match
        /// and ignoring the configured username field.
        /// </summary>
        public string GetUserName(string secretId)
        {
            if (m_ssWinAuthWebService82 == null || !m_isConnected)
                return string.Empty;

            int id;
            if (!int.TryParse(secretId, out id))
                return string.Empty;

            var result = m_ssWinAuthWebService82.GetSecret(id);

            if (result.Secret == null)
                return string.Empty;

            foreach (var secretItem in result.Secret.Items)
            {
                if (secretItem.FieldName.ToUpper() == "USERNAME" || secretItem.FieldName.ToUpper().StartsWith("USER"))
                {
                    return secretItem.Value;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Checks existence by scanning the full search list. Returns false when the adapter is
        /// unusable, the id is not numeric or no summaries come back.
        /// </summary>
        public bool IsSecretIdExists(string secretId)
        {
            if (m_ssWinAuthWebService82 == null || !m_isConnected)
                return false;

            int id;
            if (!int.TryParse(secretId, out id))
                return false;
 
            var result = m_ssWinAuthWebService82.SearchSecrets(string.Empty);
            if (result?.SecretSummaries == null)
                return false;
            foreach (var secretSummary in result.SecretSummaries)
            {
                if (secretSummary.SecretId == id)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The disposing flag is not consulted, so the proxy is disposed on every call.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            m_ssWinAuthWebService82?.Dispose();
        }
    }
}
