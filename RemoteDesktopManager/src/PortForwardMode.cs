/*
 * Port forwarding modes: Local is 0 and the default, Remote 1, Dynamic 2.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum PortForwardMode
	{
		Local,
		Remote,
		Dynamic
	}
}
