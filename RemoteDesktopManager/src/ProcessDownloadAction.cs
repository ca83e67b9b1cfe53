/*
 * Download actions: Prompt is 0 and the default, then InstallNow and InstallOnClose.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum ProcessDownloadAction
	{
		Prompt,
		InstallNow,
		InstallOnClose
	}
}
