/*
 * Keeps a list of connections as one XML file on Google Drive: reads download the file and parse
 * it, and writes replace the file's whole content. Initialize builds an authenticated DriveService
 * from a refresh token and sets connected, which every read and write checks first. Saves and
 * deletes reload the full list through GetConnections, change it in memory, serialize it with
 * WriteXml and upload the result. GetItemFromPath resolves Filename folder by folder through List,
 * creating missing folders and an empty final file. Failures set canceled and throw
 * UserCancelConnectionException, and canceled makes the next Initialize build a new client.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Drive.v3;
using Google.Apis.Drive.v3.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Core;
using File = Google.Apis.Drive.v3.Data.File;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public sealed class GoogleDriveConnectionDataSource : BaseXmlConnectionDataSource
    {
        /// <summary>
        /// MIME type for newly created data files, used both in the file metadata and as the upload
        /// content type.
        /// </summary>
        private static readonly string DEFAULT_MIME_TYPE = "application/unknown";
        /// <summary>
        /// Drive treats items with this MIME type as folders, which is how NewDir creates
        /// directories.
        /// </summary>
        private static readonly string FOLDER_MIME_TYPE = "application/vnd.google-apps.folder";
        /// <summary>
        /// Both separators are accepted; with RemoveEmptyEntries a leading, trailing or doubled
        /// separator yields no empty segment.
        /// </summary>
        private static readonly char[] SPLIT_CHARACTERS = { '/', '\\' };
        /// <summary>
        /// Set whenever an operation fails and throws UserCancelConnectionException; while true,
        /// Initialize discards the existing session and authenticates again.
        /// </summary>
        private bool canceled;
        /// <summary>
        /// Null until Initialize succeeds; every Drive call goes through it.
        /// </summary>
        private DriveService client;
        /// <summary>
        /// True only after Initialize completes; reads and writes return false, null or an error
        /// result while it is false.
        /// </summary>
        private bool connected;
        /// <summary>
        /// Last list read from the file by GetConnections.
        /// </summary>
        private Connection[] connections;
        /// <summary>
        /// Once the file has been found, a later failure to find it throws instead of returning an
        /// empty list.
        /// </summary>
        private bool datasourceFileAlreadyExists;
        /// <summary>
        /// Cache of the resolved data file, filled on the first GetFile call.
        /// </summary>
        private File googleDriveItemParent;
        /// <summary>
        /// Folder ID used when no folder is given. It is "root" for the full Drive and
        /// "appDataFolder" in restricted mode, where List also passes it as the Spaces filter.
        /// </summary>
        private string ParentID = "root";
        /// <summary>
        /// Scopes requested when the authorization flow is built; the two
        /// Initialize…GoogleDriveConnection methods replace them.
        /// </summary>
        private string[] Scopes = { DriveService.Scope.Drive };

        /// <summary>
        /// Sets offline mode and creates an empty GoogleDriveConnection, so Initialize always has
        /// an object to read credentials from.
        /// </summary>
        public GoogleDriveConnectionDataSource()
        {
            InitializeConnection();
        }

        /// <summary>
        /// When true, Initialize switches to the restricted credentials, scope and app data folder,
        /// and List limits its search to that space.
        /// </summary>
        public bool RestrictApplicationData { get; set; } = true;

        public override DataSourceType DataSourceType
        {
            get { return DataSourceType.GoogleDrive; }
        }

        public override DataSourceUsage DataSourceUsage
        {
            get { return DataSourceUsage.Personal; }
        }

        public string Filename { get; set; }
        public GoogleDriveConnection GoogleDriveConnection { get; set; }

        public override bool IsAuthenticateSupported
        {
            get { return true; }
        }

        public override bool IsDeprecated
        {
            get { return true; }
        }

        public override bool SupportMasterKey
        {
            get { return true; }
        }

        public override string SvgName
        {
            get { return SvgNames.GoogleDrive; }
        }

        public override string TypeName
        {
            get { return BusinessResources.DataSourceType_GoogleDrive; }
        }

        public string Username { get; set; }


        /// <summary>
        /// Copies this instance's settings into the given data source; a target of another type
        /// only receives what base.Assign copies. The target gets a Clone of GoogleDriveConnection
        /// rather than the same reference.
        /// </summary>
        public override void Assign(BaseConnectionDataSource dataSource)
        {
            base.Assign(dataSource);

            var ds = dataSource as GoogleDriveConnectionDataSource;

            if (ds == null)
            {
                return;
            }

            ds.RestrictApplicationData = RestrictApplicationData;
            ds.Filename = Filename;
            ds.Username = Username;
            ds.GoogleDriveConnection = this.GoogleDriveConnection.Clone();
        }

        public override bool DeleteConnection(Connection connection)
        {
            if (!this.connected)
            {
                return false;
            }

            // Reloads first so the deletion applies to the current remote content and not to an
            // older copy in memory.
            this.connections = GetConnections();

            // Positions are collected first because removing items while enumerating the same list
            // would throw.
            List<int> indices = new List<int>();
            List<Connection> connections = this.connections.ToList();

            //Parse list of connections and get indices of connections to remove from collection
            foreach (var conn in connections)
            {
                var idPos = -1;
                if (connection.ID == conn.ID)
                {
                    idPos = connections.IndexOf(conn);
                }

                if (idPos != -1)
                {
                    indices.Add(idPos);
                }
            }

            //Remove all unwanted connections from the collection
            foreach (var indice in indices.OrderByDescending(x => x))
            {
                // Indices are removed from highest to lowest so earlier removals don't shift later
                // positions; with indices 1 and 3, removing 3 first leaves index 1 still pointing
                // at the right item.
                connections.RemoveAt(indice);
            }

            string xmlContent = this.WriteXml(connections.ToArray());

            // An empty serialization counts as a failure, and nothing is uploaded.
            if (string.IsNullOrEmpty(xmlContent))
            {
                return false;
            }

            var file = GetFile();
            
            if (file == null)
            {
                return false;
            }

            // The upload replaces the file's whole content with the rewritten list.
            var result = this.UpdateGoogleDriveItem(Encoding.UTF8.GetBytes(xmlContent), file);

            if (result == null || result.Result != GoogleDriveResultType.Success)
            {
                this.canceled = true;
                throw new UserCancelConnectionException();
            }

            return true;
        }

        public override Connection[] GetConnections(ConnectionEngine engine = null)
        {
            // A data source without a file name cannot be read at all, so this cancels instead of
            // returning an empty list.
            if (string.IsNullOrEmpty(Filename))
            {
                this.canceled = true;
                throw new UserCancelConnectionException();
            }

            var fileItem = this.GetItemFromPath(Filename);

            // After a successful read, failing to find the file throws rather than treating the
            // data as empty.
            if (fileItem == null && this.datasourceFileAlreadyExists)
            {
                this.canceled = true;
                throw new UserCancelConnectionException();
            }

            if (fileItem == null)
            {
                // Reached when the file has never been found, including when connected is false,
                // since GetItemFromPath then returns null.
                return Array.Empty<Connection>();
            }
            else
            {
                datasourceFileAlreadyExists = true;
            }

            var req = client.Files.Get(fileItem.Id);

            MemoryStream stream = new MemoryStream();

            // The progress handler maps the final download status to true or false. A failed
            // download cancels the operation.
            var tcs = new TaskCompletionSource<bool>();

            // The handler is attached before Download starts so it sees the final status.
            req.MediaDownloader.ProgressChanged += progress =>
            {
                switch (progress.Status)
                {
                    case Google.Apis.Download.DownloadStatus.Completed:
                        {
                            tcs.TrySetResult(true);
                            break;
                        }
                    case Google.Apis.Download.DownloadStatus.Failed:
                        tcs.TrySetResult(false);
                        break;
                }
            };

            req.Download(stream);

            // Result blocks until the handler has set a value; false disposes the buffer and
            // cancels.
            if (!tcs.Task.Result)
            {
                stream.Dispose();
                this.canceled = true;
                throw new UserCancelConnectionException();
            }

            // The downloaded bytes are decoded as UTF-8, matching the encoding used by the upload
            // paths.
            this.connections = ReadXml(Encoding.UTF8.GetString(stream.ToArray()));
            stream.Dispose();

            return this.connections;
        }

        public override bool Initialize()
        {
            // The base class checks run first; their failure stops authentication.
            if (!base.Initialize())
            {
                return false;
            }

            // Keeps an existing session unless no client exists yet or an earlier failure set
            // canceled.
            if (client == null || this.canceled)
            {
                // In restricted mode the stored credentials, scope and parent folder are
                // overwritten before any token is used.
                if (RestrictApplicationData)
                {
                    InitializeRestrictedGoogleDriveConnection();
                }

                //Get Access Token with the RefreshToken
                var refreshToken = this.GoogleDriveConnection.RefreshToken;

                if (string.IsNullOrEmpty(refreshToken))
                {
                    // With no stored refresh token, GoogleDriveManager is asked for one; an empty
                    // answer throws below.
                    refreshToken = GoogleDriveManager.ValidateGoogleDriveAccount(GoogleDriveConnection.ClientID, GoogleDriveConnection.ClientSecret, RestrictApplicationData, null);
                }

                if (string.IsNullOrEmpty(refreshToken))
                {
                    throw new UserCancelConnectionException();
                }
                else
                {
                    try
                {
                    var client_id = GoogleDriveConnection.ClientID;
                    var client_secret = GoogleDriveConnection.ClientSecret;
                    var clientSecrets = new ClientSecrets { ClientId = client_id };
                    // The client secret is optional and is only set when present.
                    if (!string.IsNullOrEmpty(client_secret))
                    {
                        clientSecrets.ClientSecret = client_secret;
                    }

                    var initializer = new Google.Apis.Auth.OAuth2.Flows.GoogleAuthorizationCodeFlow.Initializer
                    {
                        ClientSecrets = clientSecrets,
                        Scopes = Scopes
                    };

                    var flow = new Google.Apis.Auth.OAuth2.Flows.GoogleAuthorizationCodeFlow(initializer);

                    var token = new Google.Apis.Auth.OAuth2.Responses.TokenResponse()
                    {
                        RefreshToken = refreshToken
                    };

                    // The token holds only the refresh token. Requesting an access token now makes
                    // a bad refresh token fail here, inside the try, instead of on the first Drive
                    // call.
                    var credential = new UserCredential(flow, Environment.UserName, token);

                    credential.GetAccessTokenForRequestAsync().Wait();

                    // Passing the credential as the HTTP client initializer adds authorization to
                    // every request this service sends.
                    client = new DriveService(new Google.Apis.Services.BaseClientService.Initializer()
                    {
                        HttpClientInitializer = credential,
                        ApplicationName = StaticResources.RemoteDesktopManager
                    });

                    // This is the only place that sets connected and clears canceled.
                    this.connected = true;
                    this.canceled = false;
                    return true;
                }
                catch (Exception e)
                {
                    // Authentication errors are logged and return false, while a missing refresh
                    // token throws instead.
                    LogManager.LogError(e);
                    this.connected = false;
                    return false;
                }
            }
                    }
            else
            {
                // An existing session with no cancellation is reused as is.
                return true;
            }
        }

        /// <summary>
        /// Sets the restricted client credentials and limits access to the app data folder, so the
        /// file lives in that space and not in the user's visible Drive.
        /// </summary>
        public void InitializeRestrictedGoogleDriveConnection()
        {
            this.GoogleDriveConnection.SetCredentials("RESTRICTED_CLIENT_ID_PLACEHOLDER", "RESTRICTED_CLIENT_SECRET_PLACEHOLDER");
            this.Scopes = new[] { DriveService.Scope.DriveAppdata };
            this.ParentID = "appDataFolder";
        }

        /// <summary>
        /// Sets the standard client credentials, full Drive scope and the root folder as the
        /// default parent.
        /// </summary>
        public void InitializeStandardGoogleDriveConnection()
        {
            this.GoogleDriveConnection.SetCredentials("STANDARD_CLIENT_ID_PLACEHOLDER", "STANDARD_CLIENT_SECRET_PLACEHOLDER");
            this.Scopes = new[] { DriveService.Scope.Drive };
            this.ParentID = "root";
        }

        /// <summary>
        /// Lists the children of directoryID, or of ParentID when it is empty; for example,
        /// directoryID "abc" gives the query "'abc' in parents". Fields "*" returns all file
        /// fields, including the Parents that GetItemFromPath compares.
        /// </summary>
        public List<File> List(string directoryID)
        {
            try
            {
                FilesResource.ListRequest request = client.Files.List();

                string queryDirectory = string.IsNullOrEmpty(directoryID) ? ParentID : directoryID;

                if (RestrictApplicationData)
                {
                    request.Spaces = ParentID;
                }

                request.Q = "'" + queryDirectory + "' in parents";
                request.Fields = "*";

                var fileList = request.Execute();

                // Errors cancel the operation, so they are not mistaken for an empty folder.
                return fileList.Files == null ? new List<File>() : fileList.Files.ToList();
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
                this.canceled = true;
                throw new UserCancelConnectionException();
            }
        }

        /// <summary>
        /// Reloads the list, removes every entry with the connection's ID and appends the
        /// connection, so an updated entry moves to the end. A null connection writes the current
        /// list back unchanged. Upload failure throws.
        /// </summary>
        public override bool? SaveConnection(Connection connection, ConnectionEngine engine = null)
        {
            if (!this.connected)
            {
                return false;
            }

            this.connections = GetConnections();
            var connectionList = this.connections.ToList();

            if (connection != null)
            {
                connectionList.RemoveAll(x => x.ID == connection.ID);
                connectionList.Add(connection);
            }

            string xmlContent = this.WriteXml(connectionList.ToArray());

            return (!string.IsNullOrEmpty(xmlContent)) ? SaveConnectionsToGoogleDrive(xmlContent) : false;
        }

        /// <summary>
        /// Merges several connections into the reloaded list inside a progress window. A legacy
        /// child is saved as its parent. Each entry's replaced flag is exposed through
        /// ConnectionsResult. The XML is rewritten after each merge but only the last version is
        /// uploaded; if nothing was merged, it stays empty and the method returns false.
        /// </summary>
        public override bool SaveConnections(Connection[] sConnections)
        {
            if (!this.connected)
            {
                return false;
            }

            int total = sConnections.Length;
            int count = 0;
            string xmlContent = string.Empty;
            this.connections = GetConnections();
            List<Connection> connectionsList = this.connections.ToList();
            var connectionsResult = new List<Tuple<Connection, bool>>();

            Kernel.UIService.ShowWaitProgress(MsgResources.Importing, total, (IWaitProgressWindow waitProgressWindow) =>
            {
                foreach (var sConnection in sConnections)
                {
                    count++;
                    var connectionToSave = sConnection.IsChildLegacy ? sConnection.ParentLegacy : sConnection;

                    if (connectionToSave != null)
                    {
                        // RemoveAll's count tells whether the ID already existed; saving B' with
                        // B's ID into [A, B] removes one item, gives replaced true and leaves [A,
                        // B'].
                        bool replaced = connectionsList.RemoveAll(x => x.ID == connectionToSave.ID) > 0;
                        connectionsList.Add(connectionToSave);
                        xmlContent = this.WriteXml(connectionsList.ToArray());
                        connectionsResult.Add(Tuple.Create(connectionToSave, replaced));
                    }

                    waitProgressWindow.SetProgress(count);
                }
            }, null);

            ConnectionsResult = connectionsResult;
            return !string.IsNullOrEmpty(xmlContent) && SaveConnectionsToGoogleDrive(xmlContent);
        }

        /// <summary>
        /// Resolves the data file once and caches it; the first call may create the file through
        /// GetItemFromPath.
        /// </summary>
        private File GetFile()
        {
            return googleDriveItemParent ?? (googleDriveItemParent = GetItemFromPath(Filename));
        }

        /// <summary>
        /// Walks the path one segment at a time. For "Folder/Sub/conn.xml" it finds or creates
        /// Folder, then Sub inside it, then finds conn.xml or creates it empty. A single segment is
        /// looked up in the default parent. It returns null when not connected or when a creation
        /// fails.
        /// </summary>
        private File GetItemFromPath(string itemPath)
        {
            if (!this.connected)
            {
                return null;
            }

            if (string.IsNullOrEmpty(itemPath))
            {
                throw new UserCancelConnectionException();
            }

            var splitPath = new List<string>();
            splitPath.AddRange(itemPath.Split(SPLIT_CHARACTERS, StringSplitOptions.RemoveEmptyEntries));

            List<File> rootFolder = this.List(string.Empty);

            if (splitPath.Count == 1)
            {
                //Root
                if (rootFolder == null)
                {
                    return null;
                }

                var fileName = splitPath.FirstOrDefault();
                var res = rootFolder.FirstOrDefault(x => x.Name == fileName);
                if (res == null || string.IsNullOrEmpty(res.Id))
                {
                    // UploadToGoogleDrive logs and swallows errors, so the relist below returns
                    // null if creation failed.
                    UploadToGoogleDrive(string.Empty, fileName, null);
                    rootFolder = this.List(string.Empty);
                    return rootFolder.FirstOrDefault(x => x.Name == fileName);
                }

                return res;
            }

            var currentSubFolderId = string.Empty;
            foreach (var directory in splitPath)
            {
                var currentFolder = this.List(currentSubFolderId);
                // At the top level a match is by name; deeper down the item's first parent must
                // also equal the current folder ID.
                var subFolder = string.IsNullOrEmpty(currentSubFolderId) ?
                    currentFolder.FirstOrDefault(x => x.Name == directory) :
                    currentFolder.FirstOrDefault(x => x.Name == directory && x.Parents?.FirstOrDefault() == currentSubFolderId);

                if (subFolder == null || string.IsNullOrEmpty(subFolder.Id))
                {
                    //Upload last file if not found
                    if (directory == splitPath.Last())
                    {
                        UploadToGoogleDrive(string.Empty, directory, currentSubFolderId);

                        currentFolder = this.List(currentSubFolderId);
                        return currentFolder.FirstOrDefault(x => x.Name == directory && x.Parents?.FirstOrDefault() == currentSubFolderId); ;
                    }

                    // Intermediate folders that are missing are created; a creation error ends the
                    // walk with null.
                    var result = NewDir(directory, currentSubFolderId);

                    if (result == null || result.Result != GoogleDriveResultType.Success)
                    {
                        return null;
                    }

                    currentFolder = this.List(currentSubFolderId);
                    // NewDir returns only a status, so the folder is listed again to get the new
                    // folder's ID.
                    subFolder = currentFolder.FirstOrDefault(x => x.Name == directory);

                    if (subFolder == null || string.IsNullOrEmpty(subFolder.Id))
                    {
                        return null;
                    }
                }

                if (directory == splitPath.Last())
                {
                    return subFolder;
                }

                // Descends into the matched folder for the next segment.
                currentSubFolderId = subFolder.Id;
            }

            // Reached when the path has no segments after splitting, for example "/", since the
            // loop then never runs.
            return null;
        }

        private void InitializeConnection()
        {
            this.OfflineMode = OfflineMode.Auto;
            this.GoogleDriveConnection = new GoogleDriveConnection();
        }

        /// <summary>
        /// Creates a folder under folderID, or under ParentID when folderID is empty; only success
        /// or error is returned, never the new ID.
        /// </summary>
        private GoogleDriveResult NewDir(string name, string folderID)
        {
            try
            {
                File driveItemOptions = new File
                {
                    Name = name,
                    Parents = new[] { string.IsNullOrEmpty(folderID) ? ParentID : folderID },
                    MimeType = FOLDER_MIME_TYPE
                };

                client.Files.Create(driveItemOptions).Execute();
                return new GoogleDriveResult(GoogleDriveResultType.Success);
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
                return new GoogleDriveResult(GoogleDriveResultType.Error);
            }
        }

        private bool SaveConnectionsToGoogleDrive(string content)
        {
            // Resolves the cached data file; an unresolved file returns false rather than
            // throwing.
            var file = GetFile();
            
            if (file == null)
            {
                return false;
            }

            var result = this.UpdateGoogleDriveItem(Encoding.UTF8.GetBytes(content), file);

            // A failed upload marks the session canceled, so the next Initialize authenticates
            // again.
            if (result == null || result.Result != GoogleDriveResultType.Success)
            {
                this.canceled = true;
                throw new UserCancelConnectionException();
            }

            return true;
        }


        /// <summary>
        /// Replaces the file's content while keeping its ID and MIME type. The metadata sent holds
        /// only the name, so no other field of the existing file is sent back. Errors are logged
        /// and returned as an error result.
        /// </summary>
        private GoogleDriveResult UpdateGoogleDriveItem(byte[] byteArray, File fileToReplace)
        {
            if (!this.connected)
            {
                return new GoogleDriveResult(GoogleDriveResultType.Error);
            }
            try
            {
                var newFile = new File { Name = fileToReplace.Name };

                using (var stream = new MemoryStream(byteArray))
                {
                    var request = client.Files.Update(newFile, fileToReplace.Id, stream, fileToReplace.MimeType);
                    request.Upload();
                }

                return new GoogleDriveResult(GoogleDriveResultType.Success);
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
                return new GoogleDriveResult(GoogleDriveResultType.Error);
            }
        }

        /// <summary>
        /// Creates a file with the given content under the destination folder, or under ParentID
        /// when none is given. It returns nothing, so callers relist the folder to learn whether
        /// creation worked.
        /// </summary>
        private void UploadToGoogleDrive(string content, string fileName, string destinationDirectoryId = null)
        {
            if (!this.connected)
            {
                return;
            }

            try
            {
                var byteArray = Encoding.UTF8.GetBytes(content);
                File googleFile = new File()
                {
                    Name = fileName,
                    MimeType = DEFAULT_MIME_TYPE,
                    Parents = new List<string>() { string.IsNullOrEmpty(destinationDirectoryId) ? ParentID : destinationDirectoryId }
                };

                MemoryStream stream = new MemoryStream(byteArray);
                FilesResource.CreateMediaUpload request = client.Files.Create(googleFile, stream, DEFAULT_MIME_TYPE);
                // Lets the create request address shared drives as well as a personal Drive.
                request.SupportsTeamDrives = true;
                request.Upload();
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
                return;
            }
        }

        /// <summary>
        /// Status of a single Drive write; callers only check for Success.
        /// </summary>
        private enum GoogleDriveResultType
        {
            Success = 0,
            Error
        }

        /// <summary>
        /// Carries the status returned by NewDir and UpdateGoogleDriveItem.
        /// </summary>
        private sealed class GoogleDriveResult
        {
            public readonly GoogleDriveResultType Result;

            public GoogleDriveResult(GoogleDriveResultType result)
            {
                this.Result = result;
            }
        }
    }
}
