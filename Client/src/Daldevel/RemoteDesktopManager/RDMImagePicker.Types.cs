/*
 * Delegate supplying picker images, plus enums for picker modes and session select request kinds.
 */
namespace Daldevel.RemoteDesktopManager
{
	public delegate RDMImage[] RDMImageListDelegate();

	public enum RDMImagePickerMode
	{
		Connection,
		Repository,
		Playlist,
		Workspace
	}

	public enum SessionSelectRequestType
	{
		AskToShare,
		Share,
		Virtual
	}
}
