/*
 * Defines the application's file-system helpers. Standard directory and file paths are read-only
 * properties, and methods resolve the folders and file names for each data source. Other methods
 * check, convert or clean up names, paths, hashes, sizes and MIME types. Several lookups take an
 * optional data source that defaults to null, so callers can leave it out; the implementation
 * decides what null selects. CreateFileSystemWatcher hands back a new watcher instead of taking
 * one in.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IFileService : IService
	{
		string ApplicationDataDirectory { get; }

		string ApplicationDirectory { get; }

		string ConnectionLogFileName { get; }

		string CurrentDataSourceDirectory { get; }

		string CurrentOptionFileName { get; }

		string DataSourceDefaultDirectory { get; }

		string DbLogFileName { get; }

		string DefaultConfigurationFileName { get; }

		string ForbiddenPasswordFileName { get; }

		string HtmlAssetPath { get; }

		string LocalApplicationDirectory { get; }

		string LogDebugFileName { get; }

		string LogFileName { get; }

		string CurrentSelroviaFileName { get; }

		string OfflineDataDirectory { get; }

		/// <summary>
		/// Unlike the other directory properties, this one can yield several directories.
		/// </summary>
		IEnumerable<string> RecordingDataDirectories { get; }

		string RepositoriesFileName { get; }

		string ResourcesDirectory { get; }

		string TempDirectory { get; }

		string CurrentFavoriteRepositoryListFileName(BaseConnectionDataSource dataSource = null);

		FileSystemWatcher CreateFileSystemWatcher();

		string GetCurrentFavoriteFolderListFileName(BaseConnectionDataSource dataSource = null);

		string GetDataSourceDirectory(BaseConnectionDataSource dataSource);

		string GetDirectoryName(string path);

		/// <summary>
		/// Returns the hash as a string; the text format depends on the implementation.
		/// </summary>
		string GetFileMD5Hash(string filename);

		string GetFileName(string path);

		/// <summary>
		/// Takes and returns decimal, so callers pass a byte count as a decimal rather than an
		/// integer type.
		/// </summary>
		decimal GetFileSizeInMB(decimal bytes);

		string GetFullPath(string fileName);

		string GetImageNameFromDefaultDirectory(string filename);

		string GetLocalAppDataDataSourceDirectory(BaseConnectionDataSource dataSource);

		string GetMIMEType(string fileName);

		string GetOfflineDataDirectory(BaseConnectionDataSource dataSource = null);

		string[] GetOfflineDataFileNames();

		/// <summary>
		/// extension defaults to null and isMeta to false, so the shortest call needs only the
		/// engine.
		/// </summary>
		string GetOfflineFileName(ConnectionEngine engine, string extension = null, bool isMeta = false);

		bool IsRDMFile(string name);

		bool IsRDPConfigurationFile(string name);

		bool IsRDXFile(string fileName);

		bool IsVNCConfigurationFile(string fileName);

		string ReduceFileNameToSizeX(string fileName, int size = 150);
		string ReplaceInvalidChars(string name);

		string ReplaceInvalidPathChars(string path);

		void WriteAllText(string fileName, string text);
	}
}
