/*
 * Gives the rest of the program one static place to ask for file-system locations and file
 * helpers. Nearly every member forwards straight to Kernel.FileService and reads it again on each
 * access, so nothing is cached here. The few members that compute their own result build on that
 * service. The session log, recording and workspace folders are joined under
 * CurrentDataSourceDirectory, and the open source folder under ResourcesDirectory. BrowseFolder
 * hands a path to the operating system's shell.
 */
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Static and internal, so callers across the assembly use it without an instance; it keeps no
    /// state of its own.
    /// </summary>
    static class FileManager
    {
        /// <summary>
        /// A const, so its text is copied into each calling assembly when that assembly is built;
        /// keep callers on this name as it is spelt.
        /// </summary>
        internal const string UNKNNOWN_MIME_TYPE = "application/unknown";

        internal static string ApplicationDirectory => Kernel.FileService.ApplicationDirectory;

        /// <summary>
        /// The application's home (its data directory), where the start looks for its own files.
        /// </summary>
        internal static string ApplicationHomeDirectory => Kernel.FileService.ApplicationDirectory;

        internal static string ConnectionLogFileName => Kernel.FileService.ConnectionLogFileName;

        /// <summary>
        /// The session log, recording and workspace paths below are built on this, so they follow
        /// the current data source whenever it changes.
        /// </summary>
        internal static string CurrentDataSourceDirectory => Kernel.FileService.CurrentDataSourceDirectory;

        /// <summary>
        /// The folders of the current data source's session logs, session recordings and saved
        /// workspaces (the workspaces' is made when first asked for, as the workspace list reads it).
        /// </summary>
        internal static string CurrentDataSourceSessionLogsDirectory => System.IO.Path.Combine(CurrentDataSourceDirectory, "SessionLogs");

        /// <summary>
        /// Path.Combine only joins the text. Unlike the workspaces folder, this folder is not
        /// created here, so it may not exist yet when a caller uses it.
        /// </summary>
        internal static string CurrentDataSourceSessionRecordingsDirectory => System.IO.Path.Combine(CurrentDataSourceDirectory, "SessionRecordings");

        /// <summary>
        /// Directory.CreateDirectory makes the folder and any missing parents, does nothing when it
        /// already exists, and returns its info. FullName is therefore an absolute path. Each read
        /// touches the disk and can throw when the folder can't be made.
        /// </summary>
        internal static string CurrentWorkspacesDirectory => System.IO.Directory.CreateDirectory(System.IO.Path.Combine(CurrentDataSourceDirectory, "Workspaces")).FullName;

        internal static string CurrentOptionFileName => Kernel.FileService.CurrentOptionFileName;

        internal static string DataSourceDefaultDirectory => Kernel.FileService.DataSourceDefaultDirectory;

        internal static string GetDirectoryName(string path) => Kernel.FileService.GetDirectoryName(path);

        /// <summary>
        /// Opens the folder in the system's file manager (xdg-open on Linux, Finder on macOS).
        /// </summary>
        internal static void BrowseFolder(string path) => System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true });

        internal static string DefaultConfigurationFileName => Kernel.FileService.DefaultConfigurationFileName;

        internal static string HtmlAssetPath => Kernel.FileService.HtmlAssetPath;

        internal static string LocalApplicationDirectory => Kernel.FileService.LocalApplicationDirectory;

        internal static string LogDebugFileName => Kernel.FileService.LogDebugFileName;

        internal static string LogFileName => Kernel.FileService.LogFileName;

        internal static string OfflineDataDirectory => Kernel.FileService.OfflineDataDirectory;

        internal static string RepositoriesFileName => Kernel.FileService.RepositoriesFileName;

        internal static string TempDirectory => Kernel.FileService.TempDirectory;

        /// <summary>
        /// Each read of the property asks the service again, so two reads need not return the same
        /// enumerable.
        /// </summary>
        internal static IEnumerable<string> RecordingDataDirectories => Kernel.FileService.RecordingDataDirectories;

        internal static string ResourcesDirectory => Kernel.FileService.ResourcesDirectory;

        /// <summary>The open source components' licence files, under the resources.</summary>
        internal static string OpenSourceDirectory => System.IO.Path.Combine(ResourcesDirectory, "OpenSource");

        /// <summary>
        /// dataSource defaults to null, and that null is passed on unchanged; how the service
        /// treats it is decided there.
        /// </summary>
        internal static string CurrentFavoriteRepositoryListFileName(BaseConnectionDataSource dataSource = null) => Kernel.FileService.CurrentFavoriteRepositoryListFileName(dataSource);

        internal static string GetDataSourceDirectory(BaseConnectionDataSource dataSource) => Kernel.FileService.GetDataSourceDirectory(dataSource);

        internal static string GetFileMD5Hash(string filename) => Kernel.FileService.GetFileMD5Hash(filename);

        internal static string GetFileName(string path) => Kernel.FileService.GetFileName(path);

        internal static decimal GetFileSizeInMB(decimal bytes) => Kernel.FileService.GetFileSizeInMB(bytes);

        internal static string GetFullPath(string fileName) => Kernel.FileService.GetFullPath(fileName);

        internal static string GetImageNameFromDefaultDirectory(string filename) => Kernel.FileService.GetImageNameFromDefaultDirectory(filename);

        internal static string GetLocalAppDataDataSourceDirectory(BaseConnectionDataSource dataSource) => Kernel.FileService.GetLocalAppDataDataSourceDirectory(dataSource);

        internal static string GetMIMEType(string fileName) => Kernel.FileService.GetMIMEType(fileName);

        /// <summary>
        /// The optional data source is passed through as given, null included.
        /// </summary>
        internal static string GetOfflineDataDirectory(BaseConnectionDataSource? dataSource = null) => Kernel.FileService.GetOfflineDataDirectory(dataSource);

        internal static string[] GetOfflineDataFileNames() => Kernel.FileService.GetOfflineDataFileNames();

        internal static string GetOfflineFileName(ConnectionEngine engine,
            string? extension = null, 
            bool isMeta = false) => Kernel.FileService.GetOfflineFileName(engine, extension, isMeta);

        internal static bool IsRDMFile(string name) => Kernel.FileService.IsRDMFile(name);

        internal static bool IsRDPConfigurationFile(string name) => Kernel.FileService.IsRDPConfigurationFile(name);

        internal static bool IsRDXFile(string fileName) => Kernel.FileService.IsRDXFile(fileName);

        internal static bool IsVNCConfigurationFile(string fileName) => Kernel.FileService.IsVNCConfigurationFile(fileName);

        /// <summary>
        /// size defaults to 150 and is passed on as is; the reduction itself happens in the
        /// service.
        /// </summary>
        internal static string ReduceFileNameToSizeX(string fileName, int size = 150) => Kernel.FileService.ReduceFileNameToSizeX(fileName, size);

        internal static string ReplaceInvalidChars(string name) => Kernel.FileService.ReplaceInvalidChars(name);

        /// <summary>
        /// Like ReplaceInvalidChars, this passes the text straight through; the service decides
        /// which characters count as invalid.
        /// </summary>
        internal static string ReplaceInvalidPathChars(string path) => Kernel.FileService.ReplaceInvalidPathChars(path);
    }
}
