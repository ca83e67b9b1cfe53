/*
 * Wraps Azure Blob Storage operations in static helpers that each take an AccountInfo, build a new
 * BlobServiceClient through GetClient and reach containers and blobs from it. Blob storage has no
 * real folders, so directories are name prefixes, and an empty one is kept by a zero-byte marker
 * blob named with EmptyDirFile. Copy falls back to CopyDirectory when the source blob does not
 * exist, and Rename is a Copy followed by a file or directory delete. GetContainerName,
 * GetPathOnly and SubstractPath split "container/path" strings, first stripping the shared static
 * LocalAccount segment when it is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Azure;
using Azure.Storage;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Azure.Storage.Blobs.Specialized;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class AzureStorageManager
    {
        public const string EmptyDirFileUri = "%24%24DIR%24%24";

        /// <summary>
        /// Name of the zero-byte marker blob that CreateDirectory places under a prefix so the
        /// folder survives with no files in it; ListAll maps names ending in it back to the folder
        /// name.
        /// </summary>
        public const string EmptyDirFile = "$$DIR$$";

        public delegate byte[] ProcessReadData(byte[] data);

        /// <summary>
        /// Shared by every caller: when set, GetContainerName and SubstractPath remove this leading
        /// segment plus one separator character before reading the container name.
        /// </summary>
        public static string LocalAccount { get; set; }

        public static bool Copy(AccountInfo accountInfo, string sourceContainer, string sourceFileName, string destinationContainer, string destinationFileName)
        {
            return Copy(accountInfo, sourceContainer, sourceFileName, destinationContainer, destinationFileName, false);
        }

        /// <summary>
        /// Returns false when either blob reference cannot be made, meaning no account, a missing
        /// container or a blank name; containers are never created here.
        /// </summary>
        public static bool Copy(AccountInfo accountInfo, string sourceContainer, string sourceFileName, string destinationContainer, string destinationFileName, bool fileOnly)
        {
            var srcBlob = GetBlobReference(accountInfo, sourceContainer, sourceFileName);

            if (srcBlob == null)
                return false;

            var destBlob = GetBlobReference(accountInfo, destinationContainer, destinationFileName);

            if (destBlob == null)
                return false;

            // Is source a file?
            if (!srcBlob.Exists())
            {
                // fileOnly stops the fallback, so a missing source fails instead of being read as
                // a folder.
                if (fileOnly)
                    return false;

                // Copy source to target, as a directory
                return CopyDirectory(accountInfo, sourceContainer, sourceFileName, destinationContainer, destinationFileName);
            }

            // StartCopyFromUri only starts a server-side copy; it is waited for, and true means
            // the copy has completed successfully.
            destBlob.StartCopyFromUri(srcBlob.Uri).WaitForCompletion();

            // GetProperties is a second request, made after the wait, so the status reflects the
            // finished copy.
            return destBlob.GetProperties().Value.CopyStatus == CopyStatus.Success;
        }

        /// <summary>
        /// Copies only the direct children that ListAll returns, placing each under destinationDir
        /// by its last name segment; deeper levels are not walked here.
        /// </summary>
        public static bool CopyDirectory(AccountInfo accountInfo, string sourceContainer, string sourceDir, string destinationContainer, string destinationDir)
        {
            List<BlobItem> items = ListAll(accountInfo, sourceContainer, sourceDir);
            bool completed = true;
            foreach (var item in items)
            {
                Uri uri = GetUri(accountInfo, sourceContainer, item.Name);

                if (uri == null)
                    continue;

                string fileName = Path.GetFileName(uri.LocalPath);

                // For example, item "docs/a.txt" with destinationDir "backup" becomes
                // "backup/a.txt" in the destination container.
                fileName = destinationDir + "/" + fileName;

                // fileOnly is true so that a listed entry with no blob behind it is not taken as a
                // folder and copied recursively. The method returns false when any copy fails.
                completed &= Copy(accountInfo, sourceContainer, item.Name, destinationContainer, fileName, true);
            }

            return completed;
        }

        /// <summary>
        /// Does nothing when GetClient gives no client (null account); an existing container is
        /// left as it is, whatever its access type.
        /// </summary>
        public static void CreateContainer(AccountInfo accountInfo, string container, Azure.Storage.Blobs.Models.PublicAccessType publicAccessType = Azure.Storage.Blobs.Models.PublicAccessType.None)
        {
            var blobContainer = GetBlobContainerClient(accountInfo, container);
            blobContainer?.CreateIfNotExists(publicAccessType);
        }

        /// <summary>
        /// Goes through UploadFromBytes, so the container is created first if it is missing.
        /// </summary>
        public static void CreateDirectory(AccountInfo accountInfo, string containerName, string directory)
        {
            UploadFromBytes(accountInfo, containerName, StringUtils.EnsureTraillingSlash(directory) + EmptyDirFile, Array.Empty<byte>());
        }

        public static void DeleteContainer(AccountInfo accountInfo, string container)
        {
            var blobContainer = GetBlobContainerClient(accountInfo, container);
            
            // Exists is a network call; a container that is missing is a silent no-op rather than
            // an error.
            if (blobContainer == null || !blobContainer.Exists())
                return;

            blobContainer.Delete();
        }

        /// <summary>
        /// Returns false only when there is no client or no listing; true does not mean any blob
        /// matched.
        /// </summary>
        public static bool DeleteDirectory(AccountInfo accountInfo, string container, string directory)
        {
            var blobContainer = GetBlobContainerClient(accountInfo, container);

            if (blobContainer == null)
                return false;

            // Lists every blob in the container and filters on the client, so cost grows with
            // container size, not directory size.
            var blobs = blobContainer.GetBlobs();

            if (blobs == null)
                return false;

            // An empty or null directory matches every blob, which empties the whole container.
            // The prefix test is case-sensitive, like blob names, and ends at a slash (or at the
            // backslash CreateDirectory puts before its marker), so "dir" does not match "dir2/x".
            var filteredBlobs = blobs.Where(x => string.IsNullOrEmpty(directory) || x.Name.StartsWith(StringUtils.EnsureTraillingString(directory, "/"), StringComparison.Ordinal) || x.Name.StartsWith(StringUtils.EnsureTraillingSlash(directory), StringComparison.Ordinal));

            foreach (var blob in filteredBlobs)
            {
                blobContainer.DeleteBlobIfExists(blob.Name);
            }

            return true;
        }

        public static bool DeleteFile(AccountInfo accountInfo, string container, string fileName)
        {
            var blob = GetBlobReference(accountInfo, container, fileName);
            // IncludeSnapshots removes the blob together with its snapshots; false when the blob
            // was not there.
            return blob != null && blob.DeleteIfExists(DeleteSnapshotsOption.IncludeSnapshots);
        }

        public static bool Download(AccountInfo accountInfo, string container, string fileName, string destinationFileName)
        {
            var blob = GetBlobReference(accountInfo, container, fileName);

            if (blob == null || !blob.Exists())
                return false;

            blob.DownloadTo(destinationFileName);
            return true;
        }

        /// <summary>
        /// Only builds client objects, with no request sent, so the container need not exist.
        /// </summary>
        public static BlobContainerClient GetBlobContainerClient(AccountInfo accountInfo, string container)
        {
            var blobClient = GetClient(accountInfo);
            return blobClient?.GetBlobContainerClient(container);
        }

        /// <summary>
        /// Example with LocalAccount "dev": "/dev/photos/trips/a.jpg" becomes
        /// "dev/photos/trips/a.jpg", then "photos/trips/a.jpg", and "photos" is returned; a path
        /// with no slash is returned whole.
        /// </summary>
        public static string GetContainerName(string path)
        {
            if (string.IsNullOrEmpty(path))
                return string.Empty;

            path = path.TrimStart('/');
            
            if (!string.IsNullOrEmpty(LocalAccount) && path.StartsWith(LocalAccount, StringComparison.Ordinal))
                path = path.Remove(0, LocalAccount.Length + 1);

            if (!path.Contains('/'))
                return path;

            int index = path.IndexOf('/');

            return path.Substring(0, index);
        }

        /// <summary>
        /// Example with LocalAccount "dev": "/dev/photos/trips/a.jpg" gives container "photos", and
        /// SubstractPath strips it to return "trips/a.jpg".
        /// </summary>
        public static string GetPathOnly(string fullPath)
        {
            return SubstractPath(GetContainerName(fullPath), fullPath);
        }

        /// <summary>
        /// Builds the URI from names alone without checking that the blob exists; an empty blobName
        /// gives the container's own URI.
        /// </summary>
        public static Uri GetUri(AccountInfo accountInfo, string containerName, string blobName)
        {
            if (accountInfo == null || string.IsNullOrEmpty(containerName))
                return null;

            var container = GetBlobContainerClient(accountInfo, containerName);

            if (container == null)
                return null;

            if (string.IsNullOrEmpty(blobName))
                return container.Uri;

            var blob = container.GetBlobClient(blobName);
            return blob?.Uri;
        }

        /// <summary>
        /// Returns the direct children of directory: files, plus subfolders seen through their
        /// marker blobs. A missing client gives an empty list.
        /// </summary>
        public static List<BlobItem> ListAll(AccountInfo accountInfo, string containerName, string directory)
        {
            var container = GetBlobContainerClient(accountInfo, containerName);

            if (container == null)
                return new List<BlobItem>();

            var items = new List<BlobItem>();

            // The service prefix filter also matches siblings such as "docs2/..." for "docs",
            // which the parent check below removes.
            var blobItems = container.GetBlobs(BlobTraits.None, BlobStates.None, StringUtils.NullToEmpty(directory), default);

            foreach (var blob in blobItems)
            {
                string name = blob.Name;

                // A marker such as "docs/sub/$$DIR$$" is reduced to "docs/sub", so the subfolder
                // is listed as a child of "docs".
                if (name.EndsWith(EmptyDirFile, StringComparison.Ordinal))
                {
                    name = name.Substring(0, name.LastIndexOf(EmptyDirFile, StringComparison.OrdinalIgnoreCase));
                    name = name.Trim('/');
                }

                // Keeps the entry only when its computed parent equals directory as given, so
                // deeper descendants drop out.
                if (!string.Equals(directory, FileUtils.GetDirectoryName(name)))
                    continue;

                items.Add(blob);
            }

            return items;
        }

        /// <summary>
        /// Pages through every container; unlike ListAll, it returns null rather than an empty list
        /// when there is no client.
        /// </summary>
        public static List<BlobContainerItem> ListContainer(AccountInfo accountInfo)
        {
            var blobClient = GetClient(accountInfo);

            if (blobClient != null)
            {
                var containerList = new List<BlobContainerItem>();
                containerList.AddRange(blobClient.GetBlobContainers());
                return containerList;
            }

            return null;
        }

        /// <summary>
        /// Works within one container only; if the copy fails, the source is left in place and
        /// false is returned.
        /// </summary>
        public static bool Rename(AccountInfo accountInfo, string container, string path, string newFilename)
        {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(newFilename))
                return false;

            // DeleteFile returns false when no blob has the exact name, which is the case for a
            // directory, and the prefix delete then runs.
            return Copy(accountInfo, container, path, container, newFilename) && (DeleteFile(accountInfo, container, path) || DeleteDirectory(accountInfo, container, path));
        }

        /// <summary>
        /// fullPath is the prefix and localPath the longer path. Example: ("photos",
        /// "photos/trips/a.jpg") gives "trips/a.jpg". When the path does not start with the prefix,
        /// the prefix itself comes back trimmed.
        /// </summary>
        public static string SubstractPath(string fullPath, string localPath)
        {
            if (fullPath == null)
                return StringUtils.NullToEmpty(localPath).Trim('/');

            if (localPath == null)
                return StringUtils.NullToEmpty(fullPath).Trim('/');

            string localTmp = localPath.TrimStart('/');

            if (!string.IsNullOrEmpty(LocalAccount) && localTmp.StartsWith(LocalAccount, StringComparison.Ordinal))
                localTmp = localTmp.Remove(0, LocalAccount.Length + 1);

            string fullTmp = fullPath;

            // Ordinal and case-sensitive, matching how blob names compare.
            if (localTmp.StartsWith(fullTmp, StringComparison.Ordinal))
                fullTmp = localTmp.Substring(fullTmp.Length, localTmp.Length - fullTmp.Length);

            return fullTmp.Trim('/');
        }

        public static bool TestConnection(AccountInfo accountInfo)
        {
            try
            {
                var blobClient = GetClient(accountInfo);

                if (blobClient == null)
                    return false;

                // Enumerating every container forces a real authenticated request, so a wrong key
                // or an unreachable endpoint surfaces as an exception here.
                new List<BlobContainerItem>(blobClient.GetBlobContainers());

                return true;
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
                return false;
            }
        }

        /// <summary>
        /// Uploads the local file fileName to destinationFileName, creating the container if
        /// needed, then sets the content type from the file's extension.
        /// </summary>
        public static bool Upload(AccountInfo accountInfo, string container, string fileName, string destinationFileName)
        {
            var blob = GetBlobReference(accountInfo, container, destinationFileName, true);

            if (blob == null)
                return false;

            blob.Upload(fileName);
            string mimeType = FileManager.GetMIMEType(fileName);

            // An unrecognised type keeps the service's default content type and skips the extra
            // requests.
            if (mimeType == "application/unknown")
                return true;
            
            // SetHttpHeaders replaces the whole header set and clears any value left unset, so the
            // current values are read back first and passed on unchanged.
            BlobProperties properties = blob.GetProperties();
            
            var blobHeaders = new BlobHttpHeaders
                {
                    ContentType = mimeType, 
                    ContentLanguage = properties?.ContentLanguage, 
                    CacheControl = properties?.CacheControl,
                    ContentDisposition = properties?.ContentDisposition,
                    ContentEncoding = properties?.ContentEncoding,
                    ContentHash = properties?.ContentHash
                };
            
            blob.SetHttpHeaders(blobHeaders);

            return true;
        }

        /// <summary>
        /// The blob content is exactly data; CreateDirectory passes an empty array to write its
        /// marker.
        /// </summary>
        public static bool UploadFromBytes(AccountInfo accountInfo, string container, string fileName, byte[] data)
        {
            var blob = GetBlobReference(accountInfo, container, fileName, true);

            if (blob == null)
                return false;

            blob.Upload(new MemoryStream(data));

            return true;
        }

        /// <summary>
        /// Returns null for no client, a missing container when createContainer is false, or a
        /// blank or whitespace-only file name; the returned client may point to a blob that does
        /// not exist yet.
        /// </summary>
        private static BlobClient GetBlobReference(AccountInfo accountInfo, string container, string fileName, bool createContainer = false)
        {
            var containerReference = GetBlobContainerClient(accountInfo, container);

            if (containerReference == null)
                return null;

            if (createContainer)
                containerReference.CreateIfNotExists();

            // Also reached after CreateIfNotExists, so each call costs one or two requests before
            // any blob work.
            if (!containerReference.Exists())
                return null;

            if (!string.IsNullOrWhiteSpace(fileName))
                return containerReference.GetBlobClient(fileName);

            return null;
        }

        /// <summary>
        /// Returns null for a null account; otherwise a new client with shared-key credentials is
        /// made on every call, with nothing cached.
        /// </summary>
        private static BlobServiceClient GetClient(AccountInfo accountInfo)
        {
            if (accountInfo == null)
                return null;

            var credential = new StorageSharedKeyCredential(accountInfo.AccountName, accountInfo.AccountSharedKey);
            // The endpoint is the public blob.core.windows.net host, or with UseDevelopmentStorage the local storage
            // emulator's (127.0.0.1:10000, the account in the path). UseSSL decides between http and https.
            if (accountInfo.UseDevelopmentStorage)
                return new BlobServiceClient(new Uri($"http://127.0.0.1:10000/{accountInfo.AccountName}"), credential);
            return new BlobServiceClient(new Uri($"http{(accountInfo.UseSSL ? "s" : string.Empty)}://{accountInfo.AccountName}.blob.core.windows.net"), credential);
        }

        /// <summary>
        /// Connection settings read by GetClient: the name selects the endpoint and, together with
        /// the key, signs requests.
        /// </summary>
        public class AccountInfo
        {
            public AccountInfo()
            {

            }

            public AccountInfo(string accountName, string accountSharedKey, bool useSsl, bool useDevelopmentStorage)
            {
                AccountName = accountName;
                AccountSharedKey = accountSharedKey;
                UseSSL = useSsl;
                UseDevelopmentStorage = useDevelopmentStorage;
            }

            public string AccountName { get; set; }

            public string AccountSharedKey { get; set; }

            public bool UseDevelopmentStorage { get; set; }

            public bool UseSSL { get; set; }
        }
    }
}
