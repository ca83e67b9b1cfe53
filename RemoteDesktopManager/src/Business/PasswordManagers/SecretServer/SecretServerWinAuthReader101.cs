using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.SSWinAuthWebService101;
using SecretSummary = Daldevel.RemoteDesktopManager.SSWinAuthWebService101.SecretSummary;

// ReSharper disable once CheckNamespace
namespace Daldevel.RemoteDesktopManager.Business.PasswordManagers.SecretServer
{
    /// <summary>
    /// Reads secrets and folders from a Windows-authenticated web service. When the URL does not
    /// target it, every lookup returns null, empty or false instead of calling the service.
    /// </summary>
    public class SecretServerWinAuthReader101 : ISecretServerAdapter, IDisposable
    {
        private readonly bool _isConnected = true;

        private readonly SSWinAuthWebService101.SSWinAuthWebService _webService;
        private readonly CredentialsConnection _credentialconnection;

        public SecretServerWinAuthReader101(CredentialsConnection credentialConnection)
        {
            _credentialconnection = credentialConnection;
            // The URL check is a plain substring test, case-insensitive through ToLower. A URL
            // without this segment leaves _webService null and marks the reader disconnected.
            if (!credentialConnection.SecretServerWebUrl.ToLower().Contains("winauthwebservices"))
            {
                _isConnected = false;
                return;
            }

            this._webService = new SSWinAuthWebService101.SSWinAuthWebService();
            _webService.Url = credentialConnection.SecretServerWebUrl;
            // Requests run under the current Windows user's network credentials, so no username or
            // password from the connection is sent.
            this._webService.Credentials = CredentialCache.DefaultNetworkCredentials;
        }

        public bool IsConnected => this._isConnected;

        public void Close()
        {
            this.Dispose(true);
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        public SecretServerGetCredentialsResult GetCredentials(string secretId)
        {
            // Each public lookup repeats this guard because the constructor can leave _webService
            // null.
            if (this._webService == null || !_isConnected)
                return null;

            int secretIdInt;
            if (!int.TryParse(secretId, out secretIdInt))
                return null;

            var result = this._webService.GetSecretLegacy(secretIdInt);
            var credentials = new SecretServerGetCredentialsResult();

            // A service-side error is reported through ErrorMessage rather than thrown, and the
            // other fields stay unset.
            if (result.SecretError != null)
            {
                credentials.ErrorMessage = result.SecretError.ErrorMessage;
                return credentials;
            }
            if (result.Secret == null)
            {
                return credentials;
            }

            bool foundField = false;
            bool foundDomainField = false;
            bool foundPasswordValue = false;
            // A match on a configured field name locks that value in. Until then, generic names
            // like "USERNAME" or "DOMAIN" fill the value, and a later generic item overwrites an
            // earlier one.
            foreach (SecretItem item in result.Secret.Items)
            {
                if (!foundField && string.Equals(item.FieldName, _credentialconnection.SecretServerUsernameField, StringComparison.CurrentCultureIgnoreCase))
                {
                    credentials.Username = item.Value;
                    foundField = true;
                }

                if (!foundField)
                {
                    if (item.FieldName.ToUpper() == "USERNAME" || item.FieldName.ToUpper().StartsWith("USER NAME"))
                    {
                        credentials.Username = item.Value;
                    }
                }

                if (!foundDomainField && string.Equals(item.FieldName, _credentialconnection.SecretServerDomainField, StringComparison.CurrentCultureIgnoreCase))
                {
                    credentials.Domain = item.Value;
                    foundDomainField = true;
                }

                if (!foundDomainField)
                {
                    if (item.FieldName.ToUpper() == "DOMAIN" || item.FieldName.ToUpper() == "OTHER DOMAIN")
                    {
                        credentials.Domain = item.Value;
                    }
                }

                // The first password item wins. When a password field name is configured, only a
                // password item with that name (case-insensitive) counts, and continue skips the
                // rest of the loop for any other password item.
                if (item.IsPassword && !foundPasswordValue)
                {
                    if(!string.IsNullOrEmpty(_credentialconnection.SecretServerPasswordField))
                    {
                        if (item.FieldName.ToUpper() != _credentialconnection.SecretServerPasswordField.ToUpper())
                            continue;
                    }
                    
                    credentials.Password = item.Value;
                    foundPasswordValue = true;
                }
            }

            return credentials;
        }

        public string GetDomain(string secretId)
        {
            if (this._webService == null || !_isConnected)
                return string.Empty;

            int secretIdInt;
            if (!int.TryParse(secretId, out secretIdInt))
                return string.Empty;

            var result = this._webService.GetSecretLegacy(secretIdInt);

            if (result.Secret == null)
                return string.Empty;

            foreach (var item in result.Secret.Items)
            {
                // Unlike GetCredentials, this ignores the configured domain field and returns the
                // first generic domain item.
                if (item.FieldName.ToUpper() == "DOMAIN" || item.FieldName.ToUpper() == "OTHER DOMAIN")
                {
                    return item.Value;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds a flat list of secrets, each tagged with its full folder path. Every failure path
        /// returns the entries gathered so far, which is empty before the secret loop runs.
        /// </summary>
        public SecretServerEntry[] GetEntries()
        {
            var entries = new List<SecretServerEntry>();

            if (this._webService == null || !_isConnected)
                return entries.ToArray();

            SearchFolderResult folderResult;

            try
            {
                folderResult = this._webService.SearchFolders(string.Empty);
            }
            catch (Exception exception)
            {
                LogManager.LogSilentError(exception);
                return entries.ToArray();
            }

            if (folderResult == null)
            {
                LogManager.LogSilentError(@"Could not retrievet entries from Secret Server");
                return entries.ToArray();
            }

            if (folderResult.Errors != null && folderResult.Errors.Length != 0)
            {
                LogManager.LogSilentError(folderResult.Errors[0]);
                Kernel.UIService.ShowErrorMessage(folderResult.Errors[0].Replace(", ", Environment.NewLine));
                return entries.ToArray();
            }

            if(folderResult.Folders == null)
            {
                LogManager.LogSilentError(@"Could not retrievet folder result from Secret Server");
                return entries.ToArray();
            }

            var folderDic = new Dictionary<int, Folder>();
            foreach(var folder in folderResult.Folders)
            {
                // Add throws on a duplicate folder Id. This loop sits outside the try block, so
                // that exception reaches the caller.
                folderDic.Add(folder.Id, folder);
            }

            // Rewrites each Folder.Name into a path by prefixing ancestor names, e.g. "A", "B"
            // under A, "C" under B becomes "A\B\C". Ancestor names are read from a copy taken
            // before any rewrite, so the result does not depend on folder order. The walk stops
            // at a negative parent id or an unknown parent.
            var originalNames = folderDic.ToDictionary(f => f.Key, f => f.Value.Name);
            foreach (var folder in folderResult.Folders)
            {
                var parent = folder.ParentFolderId;
                while (parent > -1)
                {
                    if (folderDic.ContainsKey(parent))
                    {
                        var relatedFolder = folderDic[parent];
                        folder.Name = originalNames[parent] + Path.DirectorySeparatorChar + folder.Name;
                        parent = relatedFolder.ParentFolderId;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            var secretServerSecret = this._webService.SearchSecrets(string.Empty, false, true);
            if (secretServerSecret == null)
            {
                LogManager.LogSilentError(@"Could retrieve SecretServer entries");
                return entries.ToArray();
            }

            // Unlike the folder search, errors here do not stop processing, and any summaries that
            // were returned are still listed.
            if (secretServerSecret.Errors != null && secretServerSecret.Errors.Length != 0)
            {
                LogManager.LogSilentError(secretServerSecret.Errors[0]);
                var result = Kernel.UIService.ShowErrorMessage(secretServerSecret.Errors[0].Replace(", ", Environment.NewLine));
            }

            if (secretServerSecret.SecretSummaries == null)
            {
                LogManager.LogSilentError(@"Could retrieve Secret list");
                return entries.ToArray();
            }

            foreach (var secret in secretServerSecret.SecretSummaries)
            {
                var folderName = string.Empty;
                // Secrets whose folder is not in the dictionary get an empty folder name.
                if(folderDic.ContainsKey(secret.FolderId))
                {
                    folderName = folderDic[secret.FolderId].Name;
                }
                entries.Add(new SecretServerEntry(secret.SecretId, secret.FolderId, secret.SecretName, secret.SecretTypeId, secret.SecretTypeName, folderName));
            }

            return entries.ToArray();
        }

        public string GetIDByName(string secretName)
        {
            if (this._webService == null || !_isConnected)
                return null;

            var result = this._webService.SearchSecrets(string.Empty, false, true);
            // An exact case-insensitive name match is preferred. Only when none exists does the
            // second pass return the first partial match.
            foreach (var item in result.SecretSummaries ?? new SecretSummary[0])
            {
                if (item.SecretName.ToUpper() == secretName.ToUpper())
                {
                    return item.SecretId.ToString();
                }
            }

            foreach (var item in result.SecretSummaries ?? new SecretSummary[0])
            {
                if (item.SecretName.ToUpper().Contains(secretName.ToUpper()))
                {
                    return item.SecretId.ToString();
                }
            }

            return null;
        }

        public string GetName(string secretId)
        {
            if (this._webService == null || !_isConnected)
                return string.Empty;

            int secretIdInt;
            if (!int.TryParse(secretId, out secretIdInt))
                return string.Empty;

            var result = this._webService.SearchSecrets(string.Empty, false, true);
            foreach (var item in result.SecretSummaries ?? new SecretSummary[0])
            {
                if (item.SecretId == secretIdInt)
                {
                    return item.SecretName;
                }
            }

            return string.Empty;
        }
        public string GetPassword(string secretId)
        {
            if (this._webService == null || !_isConnected)
                return string.Empty;

            int secretIdInt;
            if (!int.TryParse(secretId, out secretIdInt))
                return string.Empty;

            var result = this._webService.GetSecretLegacy(secretIdInt);

            if (result.Secret == null)
                return string.Empty;

            foreach (var item in result.Secret.Items)
            {
                // Returns the first password item and ignores the configured password field.
                if (item.IsPassword)
                {
                    return item.Value;
                }
            }

            return string.Empty;
        }

        public string GetTemplate(string secretId)
        {
            if (this._webService == null || !_isConnected)
                return string.Empty;

            int secretIdInt;
            if (!int.TryParse(secretId, out secretIdInt))
                return string.Empty;

            var result = this._webService.SearchSecrets(string.Empty, false, true);
            foreach (var item in result.SecretSummaries ?? new SecretSummary[0])
            {
                if (item.SecretId == secretIdInt)
                {
                    return item.SecretTypeName;
                }
            }

            return string.Empty;
        }

        public string GetUserName(string secretId)
        {
            if (this._webService == null || !_isConnected)
                return string.Empty;

            int secretIdInt;
            if (!int.TryParse(secretId, out secretIdInt))
                return string.Empty;

            var result = this._webService.GetSecretLegacy(secretIdInt);
            // Unlike the other lookups, this one also shows the service error to the user.
            if (result.SecretError != null)
            {
                LogManager.LogSilentError(string.Format(@"Could not retrieve Secret Server credentials : {0}", result.SecretError.ErrorMessage));
                var response = Kernel.UIService.ShowErrorMessage(result.SecretError.ErrorMessage);
                return string.Empty;
            }

            if (result.Secret == null)
                return string.Empty;

            foreach (var item in result.Secret.Items)
            {
                if (item.FieldName.ToUpper() == "USERNAME" || item.FieldName.ToUpper().StartsWith("USER NAME"))
                {
                    return item.Value;
                }
            }

            return string.Empty;
        }

        public bool IsSecretIdExists(string secretId)
        {
            if (this._webService == null || !_isConnected)
                return false;

            int secretIdInt;
            if (!int.TryParse(secretId, out secretIdInt))
                return false;

            var result = this._webService.SearchSecrets(string.Empty, false, true);
            foreach (var item in result.SecretSummaries ?? new SecretSummary[0])
            {
                if (item.SecretId == secretIdInt)
                    return true;
            }
            

            return false;
        }

        protected virtual void Dispose(bool disposing)
        {
            this._webService?.Dispose();
        }

        /// <summary>
        /// Each folder id with its path from the top folder.
        /// </summary>
        public Dictionary<int, string> GetFolders()
        {
            var paths = new Dictionary<int, string>();
            if (this._webService == null || !_isConnected)
                return paths;

            var folders = (this._webService.SearchFolders(string.Empty).Folders ?? new Folder[0]).ToDictionary(f => f.Id);
            foreach (var folder in folders.Values)
            {
                var path = folder.Name;
                // A parent id of -1, or one not listed, ends the walk.
                for (var id = folder.ParentFolderId; folders.TryGetValue(id, out var parent) && parent != folder; id = parent.ParentFolderId)
                {
                    path = parent.Name + Path.DirectorySeparatorChar + path;
                }

                paths[folder.Id] = path;
            }

            return paths;
        }

        public SecretServerEntry[] GetSecretsByFolder(int folderId, string folderName)
        {
            if (this._webService == null || !_isConnected)
                return new SecretServerEntry[0];

            var result = this._webService.SearchSecrets(string.Empty, false, true);
            return (result.SecretSummaries ?? new SecretSummary[0]).Where(s => s.FolderId == folderId)
                .Select(s => new SecretServerEntry(s.SecretId, s.FolderId, s.SecretName, s.SecretTypeId, s.SecretTypeName, folderName))
                .ToArray();
        }
    }
}
