/*
 * Holds the read-only choices made for an export: a cancel flag, the target file name and format
 * version, a master key, and switches for which content to include or remove.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IExportModeResult
	{
		bool Canceled { get; }

		bool ExcludeShortcuts { get; }

		RDMExportVersion ExportFileVersion { get; }

		string FileName { get; }

		bool IncludeAttachments { get; }

		bool IncludeCredentials { get; }

		bool IncludeDocumentation { get; }

		bool IncludeFavorite { get; }

		string MasterKey { get; }

		bool RemoveAllFolders { get; }
	}
}
