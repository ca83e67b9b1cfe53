/*
 * Three installer download modes with implicit values, from Default = 0 to FileStream = 2.
 */
namespace Daldevel.RemoteDesktopManager {
	public enum DownloadInstallerMode {
		Default,

		WebClient,

		FileStream
	}
}
