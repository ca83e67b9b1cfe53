/*
 * Dropbox modes. Unknown is 0, so an unset value of this type reads as Unknown.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum DropboxMode
	{
		Unknown = 0,

		Account,

		Local,
		Online,
		LocalDirectory,
		LocalPath,
		Email,
		Browser,
	}
}
