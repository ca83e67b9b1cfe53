using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using HeyRed.Mime;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The file service Kernel hands out: the user's data folder (named after the application descriptor's
    /// LocalApplicationSubDirectory) with the options, logs and forbidden passwords; one folder per data source,
    /// named after its ID, with its offline cache, favorites and recordings; and the file helpers.
    /// It reads no FileManager member: FileManager hands each one back to this service.
    /// </summary>
    public class FileService : IFileService
    {
        public string ServiceName => "FileService";

        private static IApplicationDescriptor Descriptor => Kernel.ApplicationService.Descriptor;

        private static string SubDirectory => Descriptor.LocalApplicationSubDirectory;

        public string ApplicationDataDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), SubDirectory);

        /// <summary>
        /// The application's home: the start creates it and looks there for its own files (the options first).
        /// </summary>
        public string ApplicationDirectory => ApplicationDataDirectory;

        public string ConnectionLogFileName => Path.Combine(ApplicationDirectory, Consts.CONNECTIONS_LOG_FILE_NAME);

        public string CurrentDataSourceDirectory => GetDataSourceDirectory(null);

        public string CurrentOptionFileName => Path.Combine(ApplicationDirectory, Descriptor.OptionFileName);

        public string DataSourceDefaultDirectory => ApplicationDirectory;

        public string DbLogFileName => Path.Combine(ApplicationDirectory, Descriptor.OptionBaseFileName + ExtensionConsts.DB_EXTENSION);

        /// <summary>
        /// A configuration deployed beside the program; the first load offers to apply it when it changes.
        /// </summary>
        public string DefaultConfigurationFileName => Path.Combine(AppContext.BaseDirectory, Descriptor.OptionFileName);

        public string ForbiddenPasswordFileName => Path.Combine(ApplicationDirectory, Consts.FORBIDDEN_PASSWORDS_FILE_NAME);

        public string HtmlAssetPath => Path.Combine(TempDirectory, "HtmlAssets");

        /// <summary>
        /// On macOS the local and roaming application data are the same folder (Application Support), which the start creates.
        /// </summary>
        public string LocalApplicationDirectory => ApplicationDataDirectory;

        public string LogDebugFileName => Path.Combine(ApplicationDirectory, Descriptor.OptionBaseFileName + ExtensionConsts.DEBUG_EXTENSION);

        public string LogFileName => Path.Combine(ApplicationDirectory, Descriptor.OptionBaseFileName + ExtensionConsts.LOG_EXTENSION);

        public string CurrentSelroviaFileName => Path.Combine(GetLocalAppDataDataSourceDirectory(null), "SELROVIA" + ExtensionConsts.XML_EXTENSION);

        public string OfflineDataDirectory => GetOfflineDataDirectory();

        /// <summary>
        /// The data source's recording storage path when its settings name one, then its own recordings folder.
        /// </summary>
        public IEnumerable<string> RecordingDataDirectories
        {
            get
            {
                var storagePath = ConnectionManager.DataSourceSettings.RecordingStoragePath;
                if (!string.IsNullOrWhiteSpace(storagePath))
                {
                    yield return storagePath;
                }

                yield return Path.Combine(CurrentDataSourceDirectory, "SessionRecordings");
            }
        }

        /// <summary>
        /// The repositories file of the offline cache, as BaseOfflineEngine names it.
        /// </summary>
        public string RepositoriesFileName => Path.Combine(OfflineDataDirectory, "Repositories" + ExtensionConsts.XML_EXTENSION);

        public string ResourcesDirectory => AppContext.BaseDirectory;

        /// <summary>
        /// The program's own temporary folder, which always exists, as macOS's per-application temporary folder does.
        /// </summary>
        public string TempDirectory => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), SubDirectory)).FullName;

        public string CurrentFavoriteRepositoryListFileName(BaseConnectionDataSource dataSource = null) =>
            Path.Combine(GetLocalAppDataDataSourceDirectory(dataSource), "FavoriteRepositories" + ExtensionConsts.XML_EXTENSION);

        public FileSystemWatcher CreateFileSystemWatcher() => new FileSystemWatcher();

        public string GetCurrentFavoriteFolderListFileName(BaseConnectionDataSource dataSource = null) =>
            Path.Combine(GetLocalAppDataDataSourceDirectory(dataSource), "FavoriteFolders" + ExtensionConsts.XML_EXTENSION);

        /// <summary>A data source's folder, made when missing: its callers write, list and watch files in it.</summary>
        public string GetDataSourceDirectory(BaseConnectionDataSource dataSource) => Directory.CreateDirectory(Path.Combine(ApplicationDirectory, DataSourceFolder(dataSource))).FullName;

        public string GetDirectoryName(string path) => Path.GetDirectoryName(path);

        /// <summary>
        /// The hex MD5 of the file's bytes; empty when the file can't be read.
        /// </summary>
        public string GetFileMD5Hash(string filename)
        {
            try
            {
                using var stream = File.OpenRead(filename);
                return Convert.ToHexString(MD5.HashData(stream));
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException or ArgumentException)
            {
                return string.Empty;
            }
        }

        public string GetFileName(string path) => Path.GetFileName(path);

        public decimal GetFileSizeInMB(decimal bytes) => bytes / (1024m * 1024m);

        public string GetFullPath(string fileName) => Path.GetFullPath(fileName);

        /// <summary>
        /// An image file beside the data sources (a data source's default large and small images).
        /// </summary>
        public string GetImageNameFromDefaultDirectory(string filename) => Path.Combine(DataSourceDefaultDirectory, filename);

        public string GetLocalAppDataDataSourceDirectory(BaseConnectionDataSource dataSource) => Path.Combine(LocalApplicationDirectory, DataSourceFolder(dataSource));

        public string GetMIMEType(string fileName) => MimeTypesMap.GetMimeType(fileName);

        public string GetOfflineDataDirectory(BaseConnectionDataSource dataSource = null) => Path.Combine(GetLocalAppDataDataSourceDirectory(dataSource), "Offline");

        /// <summary>
        /// The pending offline operations OfflineManager wrote (date-named, so in the order they were written).
        /// </summary>
        public string[] GetOfflineDataFileNames()
        {
            var directory = OfflineDataDirectory;
            return Directory.Exists(directory) ? Directory.GetFiles(directory, "*" + ExtensionConsts.OFFLINE_EXTENSION).OrderBy(f => f, StringComparer.Ordinal).ToArray() : Array.Empty<string>();
        }

        public string GetOfflineFileName(ConnectionEngine engine, string extension = null, bool isMeta = false)
        {
            var dataSource = engine?.DataSource;
            var name = DataSourceFolder(dataSource) + (isMeta ? ".Meta" : string.Empty);
            return Path.Combine(GetOfflineDataDirectory(dataSource), name + (extension ?? ExtensionConsts.OFFLINE_EXTENSION_SQLITE));
        }

        public bool IsRDMFile(string name) => HasExtension(name, ExtensionConsts.RDM_EXTENSION);

        public bool IsRDPConfigurationFile(string name) => HasExtension(name, ExtensionConsts.RDP_EXTENSION);

        public bool IsRDXFile(string fileName) => HasExtension(fileName, ".rdx");

        public bool IsVNCConfigurationFile(string fileName) => HasExtension(fileName, ExtensionConsts.VNC_EXTENSION);

        /// <summary>
        /// The file name without its folder, its stem cut so that name and extension fit in size characters.
        /// </summary>
        public string ReduceFileNameToSizeX(string fileName, int size = 150)
        {
            var name = Path.GetFileName(fileName);
            if (name == null || name.Length <= size)
            {
                return name;
            }

            var extension = Path.GetExtension(name);
            return Path.GetFileNameWithoutExtension(name)[..Math.Max(0, size - extension.Length)] + extension;
        }

        public string ReplaceInvalidChars(string name) => Replace(name, Path.GetInvalidFileNameChars());

        public string ReplaceInvalidPathChars(string path) => Replace(path, Path.GetInvalidPathChars());

        public void WriteAllText(string fileName, string text)
        {
            var directory = Path.GetDirectoryName(fileName);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            File.WriteAllText(fileName, text);
        }

        /// <summary>
        /// A data source's folder is named after its ID; null means the current data source. With no data source
        /// at all, its files stand in the parent folder itself.
        /// </summary>
        private static string DataSourceFolder(BaseConnectionDataSource dataSource) =>
            (dataSource ?? ConnectionManager.DataSource)?.IDString ?? string.Empty;

        private static bool HasExtension(string fileName, string extension) =>
            string.Equals(Path.GetExtension(fileName), extension, StringComparison.OrdinalIgnoreCase);

        private static string Replace(string value, char[] invalid) =>
            value == null ? null : string.Concat(value.Select(c => Array.IndexOf(invalid, c) >= 0 ? '_' : c));
    }
}
