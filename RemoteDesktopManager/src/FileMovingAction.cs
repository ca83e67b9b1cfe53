/*
 * Actions for moving a file. Cancel follows Replace = 2, so it is 3.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum FileMovingAction
	{
		Skip = 0,
		Stop = 1,
		Replace = 2,
		Cancel,
	}
}
