/*
 * Three session-selection modes with implicit values 0, 1 and 2.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum SessionSelectRequestType
	{
		AskToShare,
		Share,
		Virtual
	}
}
