// Stand-in for the Dropbox SDK's files route and metadata (Dropbox.Api.Files, not served by NuGet).
// Dropbox can't be reached from here: every call fails as not reachable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Dropbox.Api.FileProperties;

namespace Dropbox.Api.Files
{
    public class FilesUserRoutes
    {
        public Task<IDownloadResponse<FileMetadata>> DownloadAsync(string path, string rev = null) => DropboxClient.NotReachable<IDownloadResponse<FileMetadata>>();

        public Task<Metadata> GetMetadataAsync(string path, bool includeMediaInfo = false, bool includeDeleted = false, bool includeHasExplicitSharedMembers = false) => DropboxClient.NotReachable<Metadata>();

        public Task<FileMetadata> UploadAsync(string path, WriteMode mode, bool autorename, DateTime? clientModified, bool mute, IEnumerable<PropertyGroup> propertyGroups, bool strictConflict, Stream body) => DropboxClient.NotReachable<FileMetadata>();

        public Task<FileMetadata> UploadAsync(string path, WriteMode mode, bool autorename, DateTime? clientModified, bool mute, IEnumerable<PropertyGroup> propertyGroups, bool strictConflict, string contentHash, Stream body) => DropboxClient.NotReachable<FileMetadata>();

        public Task<ListFolderResult> ListFolderAsync(string path) => DropboxClient.NotReachable<ListFolderResult>();

        public Task<ListFolderResult> ListFolderContinueAsync(string cursor) => DropboxClient.NotReachable<ListFolderResult>();

        public Task<CreateFolderResult> CreateFolderV2Async(string path, bool autorename = false) => DropboxClient.NotReachable<CreateFolderResult>();

        public Task<RelocationResult> CopyV2Async(string fromPath, string toPath) => DropboxClient.NotReachable<RelocationResult>();

        public Task<RelocationResult> MoveV2Async(string fromPath, string toPath) => DropboxClient.NotReachable<RelocationResult>();

        public Task<DeleteResult> DeleteV2Async(string path) => DropboxClient.NotReachable<DeleteResult>();
    }

    /// <summary>A download: its metadata, and its content read on demand.</summary>
    public interface IDownloadResponse<TResponse> : IDisposable
    {
        TResponse Response { get; }

        Task<byte[]> GetContentAsByteArrayAsync();
    }

    public class Metadata
    {
        public string Name { get; set; }

        public string PathDisplay { get; set; }

        public bool IsFile => this is FileMetadata;

        public bool IsFolder => this is FolderMetadata;

        public FileMetadata AsFile => this as FileMetadata;
    }

    public class FileMetadata : Metadata
    {
        public ulong Size { get; set; }

        public DateTime ClientModified { get; set; }

        public DateTime ServerModified { get; set; }
    }

    public class FolderMetadata : Metadata
    {
    }

    public class ListFolderResult
    {
        public IList<Metadata> Entries { get; set; } = new List<Metadata>();

        public string Cursor { get; set; }

        public bool HasMore { get; set; }
    }

    public class CreateFolderResult
    {
        public FolderMetadata Metadata { get; set; }
    }

    public class RelocationResult
    {
        public Metadata Metadata { get; set; }
    }

    public class DeleteResult
    {
        public Metadata Metadata { get; set; }
    }

    /// <summary>What happens when an upload meets an existing file.</summary>
    public class WriteMode
    {
        public sealed class Overwrite : WriteMode
        {
            public static readonly Overwrite Instance = new Overwrite();
        }
    }

    /// <summary>The error of the metadata route (carried by ApiException).</summary>
    public class GetMetadataError
    {
    }
}

namespace Dropbox.Api.FileProperties
{
    public class PropertyGroup
    {
    }
}
