/*
 * Lists language choices; En is 0, so a Language field that is never assigned reads as En.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum Language
	{
		En,
		Fr,
		Root,
		_Undefined,
		_TrialVersion,
	}
}
