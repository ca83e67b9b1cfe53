/*
 * Holds the static session state for one hub connection and prepares entries for import into it.
 * Connect normalizes the host, authenticates, and on success stores the client, key and server
 * version. GetVaults then uses that client and version, so Connect must succeed first.
 * ChangeConnectionsIDs gives entries fresh IDs by rewriting their serialized text.
 * CheckForDuplicateAndCreateMissingFoldersForImport cleans names and group paths, drops entries
 * that match hub folders or clash with hub IDs, and gathers the folder paths the import would
 * need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Daldevel.Hub.Clients;
using Daldevel.Hub.Core;
using Daldevel.Hub.Core.Authentication;
using Daldevel.Hub.Core.Entities;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Version = System.Version;


namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class DaldevelHubImporterManager
    {
        #region Properties

        public static bool IsLogged { get; set; }
        /// <summary>
        /// Null until Connect succeeds; GetVaults passes it on to HubClientUtils.
        /// </summary>
        public static HubClient HubClient;
        public static Version ServerVersion { get; set; }

        /// <summary>
        /// The key returned by hub authentication, replaced on each successful Connect.
        /// </summary>
        private static byte[] hubKey;
        #endregion

        #region Methods

        // Change all entries ID to a new guid.
        public static Connection[] ChangeConnectionsIDs(Connection[] connections)
        {
            List<Connection> newConnections = new List<Connection>();
            // The full old-to-new ID map is built before any serialization, so an ID that shows up
            // inside another entry's text maps to the same new GUID as that entry's own ID.
            List<KeyValuePair<string, string>> ids = new List<KeyValuePair<string, string>>();

            foreach (Connection connection in connections)
            {
                ids.Add(new KeyValuePair<string, string>(connection.IDString, Guid.NewGuid().ToString()));
            }
            
            int i = 0;
            try
            {

                foreach (Connection connection in connections)
                {
                    i++;
                    // The wait progress is hidden in the finally block even when serialization
                    // throws.
                    UIService.ShowWaitProgress(MsgResources.ChangingConnectionIDs);
                    string serializationString;
                    serializationString = SerializationManager.SaveObjectToString(connection.Clone(true, true));
                    foreach (var kvp in ids)
                    {
                        // Every textual match of each old ID is replaced, not just the entry's ID
                        // field.
                        serializationString = Regex.Replace(serializationString, kvp.Key, kvp.Value);
                    }

                    Connection newConnection = SerializationManager.LoadObjectFromString(serializationString, typeof(Connection), true, null) as Connection;
                    // Entries that don't deserialize back to a Connection are dropped, so the
                    // result can be shorter than the input.
                    if (newConnection != null)
                    {
                        newConnections.Add(newConnection);
                    }
                }
            }
            finally
            {
                UIService.HideWaitProgress();
            }

            return newConnections.ToArray();
        }


        public static async Task<bool> Connect(string host, string username)
        {
            if (string.IsNullOrEmpty(host))
                return false;

            if (!host.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                host = "https://" + host;
            }

            HubAuthenticationResponse result = await HubAuthenticationManager.ConnectToHub(host, username, System.Windows.Forms.Application.ProductVersion, OnHandleException);

            // On failure the error is shown and the stored client, key and version from any
            // earlier session are left untouched.
            if (result.isSuccess)
            {
                HubClient = result.HubClient;
                hubKey = result.HubKey;
                ServerVersion = result.ServerVersion;
            }
            else
            {
                UIManager.ShowErrorMessage(result.ErrorMessage);

                return false;
            }

            return true;
        }

        public static Vault[] GetVaults()
        {
            var(vaults, error) = HubClientUtils.GetVaults(HubClient, ServerVersion);

            // On error the method logs, shows the message and returns null instead of a partial
            // array.
            if (error != null)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(error);
                UIManager.ShowErrorMessage(string.Format(MsgResources.AnErrorOccuredX, error.Message));
                return null;
            }

            return vaults;
        }

        /// <summary>
        /// Adds each prefix of the group path that is in neither list; for example, "A\B\C\" is
        /// trimmed to "A\B\C" and adds "A", "A\B" and "A\B\C".
        /// </summary>
        private static void AddGroupAndGroupPath(string group, List<string> foldersToCreate, List<string> foldersInHub)
        {
            if (string.IsNullOrEmpty(group)) return;

            string[] folders = GroupConnectionManager.SplitGroup(group.TrimEnd('\\'), false);
            string path = string.Empty;
            foreach (string folder in folders)
            {
                if (!string.IsNullOrEmpty(path))
                {
                    path = path + "\\" + folder;
                }
                else
                {
                    path = folder;
                }

                if (!foldersToCreate.Contains(path) && !foldersInHub.Contains(path))
                {
                    foldersToCreate.Add(path);
                }
            }
        }

        private static void CheckForDuplicateAndCreateMissingFoldersForImport(List<Connection> connectionsToImport, List<Connection> connectionsFromHub,
            List<Connection> failedImportConnections)
        {
            if(connectionsToImport == null || connectionsToImport.Count < 1) return;

            var folderToCreate = new List<string>();
            var folderInHub = new List<string>();
            var folderFromHub = new List<Connection>();

            if (connectionsFromHub != null && connectionsFromHub.Count > 0)
            {
                // Only group (folder) entries from the hub are used for the duplicate comparison
                // and the known folder paths.
                folderFromHub =
                    connectionsFromHub.Where(c => c.ConnectionType == ConnectionType.Group).ToList();
            }

            // The loop runs backwards so that removing the current entry doesn't shift the entries
            // still to be visited.
            for (int i = (connectionsToImport.Count - 1); i >= 0; i--)
            {
                Connection connection = connectionsToImport[i];

                if (connection == null) continue;
                // Backslashes are stripped from names, and runs of backslashes in groups are
                // collapsed and leading ones trimmed; for example, "\\\A\\B" becomes "A\B".
                connection.Name = connection.Name?.Replace("\\", string.Empty) ?? string.Empty;
                connection.Group = Regex.Replace(connection.Group, @"\\+", @"\");

                while (connection.Group != null && connection.Group.StartsWith("\\", StringComparison.Ordinal))
                {
                    connection.Group = connection.Group.TrimStart('\\');
                }

                // When the hub list is null, the duplicate, ID and folder checks are all skipped.
                if (connectionsFromHub != null)
                {
                    foreach (Connection hubConnection in folderFromHub)
                    {
                        if (hubConnection == null) continue;

                        // An entry that compares equal to an existing hub folder is dropped from
                        // the import.
                        if (connection.CompareTo(hubConnection) == 0)
                        {
                            connectionsToImport.Remove(connection);
                        }

                        if (!folderInHub.Contains(hubConnection.Group))
                        {
                            folderInHub.Add(hubConnection.Group);
                        }
                    }


                    foreach (Connection hubConnection in connectionsFromHub)
                    {
                        if (hubConnection != null && connection.ID == hubConnection.ID)
                        {
                            // An entry whose ID is already in the hub is logged, recorded as
                            // failed and removed from the import.
                            LogManager.LogSilentError(string.Format(MsgResources.FailedToImportEntryXBecauseAnEntryWithTheSameIDAlreadyExistsInYourHub, connection.Name));
                            if (failedImportConnections == null)
                            {
                                failedImportConnections = new List<Connection>();
                            }

                            failedImportConnections.Add(connection);
                            connectionsToImport.Remove(connection);
                        }
                        else if (!connectionsFromHub.Any(h => h != null && connection.ID == h.ID))
                        {
                            // Runs once per hub entry while no hub entry shares the ID; duplicate paths are
                            // filtered out by AddGroupAndGroupPath.
                            AddGroupAndGroupPath(connection.Group, folderToCreate, folderInHub);
                        }
                    }

                    // With an empty hub list the loop above never runs, so the folder paths are
                    // gathered here.
                    if (connectionsFromHub.Count == 0)
                    {
                        AddGroupAndGroupPath(connection.Group, folderToCreate, folderInHub);
                    }
                }
            }

            // Remove folder that allready exist in import file.
            foreach (Connection connection in connectionsToImport.Where(c => c.ConnectionType == ConnectionType.Group))
            {
                if (folderToCreate.Contains(connection.Group))
                {
                    folderToCreate.Remove(connection.Group);
                }
            }
        }

        #endregion

        #region Event Handlers

        private static void OnHandleException(object sender, Exception e)
        {
            // Errors raised during hub authentication are logged silently and never shown to the
            // user.
            LogManager.LogSilentErrorWithoutErrorHandling(e);
        }

        #endregion
    }
}
