/*
 * Contract for reading secrets from a Secret Server connection: listing entries, folders and
 * per-folder secrets, and looking up a secret's name, domain, template, user name, password or
 * full credentials by its string id. It is disposable, and IsConnected reports whether the
 * connection is up.
 */
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.SecretServer;

public interface ISecretServerAdapter : IDisposable
{
    bool IsConnected { get; }

    string GetDomain(string secretId);
    SecretServerEntry[] GetEntries();
    Dictionary<int, string> GetFolders();
    SecretServerEntry[] GetSecretsByFolder(int folderId, string folderName);
    string GetIDByName(string secretName);
    string GetName(string secretId);
    string GetPassword(string secretId);
    string GetTemplate(string secretId);
    string GetUserName(string secretId);
    SecretServerGetCredentialsResult GetCredentials(string secretId);
    bool IsSecretIdExists(string secretId);
}
