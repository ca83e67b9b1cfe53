using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Drive.v3;
using Google.Apis.Services;
using RemoteDesktopManager.GoogleDrive;
using File = Google.Apis.Drive.v3.Data.File;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// A Google Drive account reached with an OAuth refresh token. A restricted client only sees the
    /// files this application created.
    /// </summary>
    public class GoogleDriveClient : IDisposable
    {
        private readonly DriveService service;

        public GoogleDriveClient(string refreshToken, string clientId, string clientSecret, bool restricted)
        {
            var flow = new GoogleAuthorizationCodeFlow(new GoogleAuthorizationCodeFlow.Initializer
            {
                ClientSecrets = new ClientSecrets { ClientId = clientId, ClientSecret = clientSecret },
                Scopes = new[] { restricted ? DriveService.Scope.DriveFile : DriveService.Scope.Drive },
            });
            var credential = new UserCredential(flow, "user", new TokenResponse { RefreshToken = refreshToken });
            service = new DriveService(new BaseClientService.Initializer { HttpClientInitializer = credential, ApplicationName = ApplicationManager.ApplicationName });
        }

        /// <summary>
        /// Whether the account answers with the token: its user record can be read.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                try
                {
                    var request = service.About.Get();
                    request.Fields = "user";
                    return request.Execute()?.User != null;
                }
                catch (Exception e)
                {
                    LogManager.LogDebug(e);
                    return false;
                }
            }
        }

        /// <summary>
        /// Raised when a transfer ends (its result set: success, or error with the message).
        /// </summary>
        public event Action<GoogleDriveAction> OnAction;

        /// <summary>
        /// Raised as a transfer progresses.
        /// </summary>
        public event Action<GoogleDriveTransferAction> OnTransferAction;

        private readonly ConcurrentDictionary<string, GoogleDriveAction> actions = new ConcurrentDictionary<string, GoogleDriveAction>();

        /// <summary>
        /// The items of a folder (by ID; none is the drive's root), not the trashed ones.
        /// </summary>
        public IEnumerable<File> List(string folderId)
        {
            var files = new List<File>();
            string pageToken = null;
            do
            {
                var request = service.Files.List();
                request.Q = $"'{(string.IsNullOrEmpty(folderId) ? "root" : folderId)}' in parents and trashed = false";
                request.Fields = "nextPageToken, files(id, name, mimeType, parents, size, modifiedTime, exportLinks)";
                request.PageToken = pageToken;
                var result = request.Execute();
                files.AddRange(result.Files);
                pageToken = result.NextPageToken;
            }
            while (pageToken != null);

            return files;
        }

        public void Copy(File file, string parentId)
        {
            service.Files.Copy(new File { Name = file.Name, Parents = new[] { parentId } }, file.Id).Execute();
        }

        public void Move(File file, string parentId)
        {
            var request = service.Files.Update(new File(), file.Id);
            request.AddParents = parentId;
            request.RemoveParents = file.Parents == null ? null : string.Join(",", file.Parents);
            request.Execute();
        }

        public void Rename(File file, string newName)
        {
            service.Files.Update(new File { Name = newName }, file.Id).Execute();
        }

        public void Delete(string id)
        {
            service.Files.Delete(id).Execute();
        }

        public void NewDir(string name, string parentId)
        {
            service.Files.Create(new File { Name = name, MimeType = GoogleDriveFileHelper.FolderMimeType, Parents = new[] { parentId } }).Execute();
        }

        /// <summary>
        /// Uploads a local file into a folder (a File without ID is the root), in the background.
        /// </summary>
        public GoogleDriveTransferAction Upload(string path, File folder)
        {
            var name = Path.GetFileName(path);
            return Transfer(GoogleDriveTransferType.Upload, name, async (action, token) =>
            {
                using var stream = System.IO.File.OpenRead(path);
                var request = service.Files.Create(new File { Name = name, Parents = new[] { folder.Id ?? "root" } }, stream, "application/octet-stream");
                request.ProgressChanged += progress => Progress(action, (ulong)progress.BytesSent, (ulong)stream.Length);
                var result = await request.UploadAsync(token);
                if (result.Exception != null)
                    throw result.Exception;
            });
        }

        /// <summary>
        /// Downloads a file into a local folder (a Google document exported to its office format), in the background;
        /// an empty name keeps the file's.
        /// </summary>
        public GoogleDriveTransferAction Download(File file, bool export, string folder, string name)
        {
            var mimeType = export ? GoogleDriveManager.GetExportMimeType(file.MimeType, file.ExportLinks) : null;
            var target = Path.Combine(folder, string.IsNullOrEmpty(name) ? file.Name : name) + (export ? GoogleDriveManager.GetExtensionFromMimeType(mimeType) : string.Empty);
            return Transfer(GoogleDriveTransferType.Download, file.Name, async (action, token) =>
            {
                using var stream = System.IO.File.Create(target);
                Google.Apis.Download.IMediaDownloader downloader;
                Task<Google.Apis.Download.IDownloadProgress> download;
                if (export)
                {
                    var request = service.Files.Export(file.Id, mimeType);
                    downloader = request.MediaDownloader;
                    downloader.ProgressChanged += progress => Progress(action, (ulong)progress.BytesDownloaded, (ulong)(file.Size ?? 0));
                    download = request.DownloadAsync(stream, token);
                }
                else
                {
                    var request = service.Files.Get(file.Id);
                    downloader = request.MediaDownloader;
                    downloader.ProgressChanged += progress => Progress(action, (ulong)progress.BytesDownloaded, (ulong)(file.Size ?? 0));
                    download = request.DownloadAsync(stream, token);
                }

                var result = await download;
                if (result.Exception != null)
                    throw result.Exception;
            });
        }

        public void Abort(string actionId)
        {
            if (actions.TryGetValue(actionId, out var action))
                action.CancellationTokenSource.Cancel();
        }

        public void AbortAll()
        {
            foreach (var action in actions.Values)
                action.CancellationTokenSource.Cancel();
        }

        private GoogleDriveTransferAction Transfer(GoogleDriveTransferType type, string name, Func<GoogleDriveTransferAction, CancellationToken, Task> run)
        {
            var action = new GoogleDriveTransferAction(Guid.NewGuid().ToString(), GoogleDriveActionType.Transfer, type, name)
            {
                CancellationTokenSource = new CancellationTokenSource(),
            };
            actions[action.ActionID] = action;
            Task.Run(async () =>
            {
                try
                {
                    await run(action, action.CancellationTokenSource.Token);
                    action.SetResult(new GoogleDriveResult(GoogleDriveResultType.Success));
                }
                catch (Exception e)
                {
                    LogManager.LogDebug(e);
                    action.SetResult(new GoogleDriveResult(GoogleDriveResultType.Error, e.Message));
                }

                actions.TryRemove(action.ActionID, out _);
                OnAction?.Invoke(action);
            });
            return action;
        }

        private void Progress(GoogleDriveTransferAction action, ulong progress, ulong size)
        {
            action.UpdateProgress(progress, size);
            OnTransferAction?.Invoke(action);
        }

        public void Dispose() => service.Dispose();
    }
}
