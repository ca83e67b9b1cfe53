/*
 * Reconnect modes with fixed values 0 to 3; Default is 0.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum ReconnectMode
	{
		Default = 0,
		Full = 1,
		SmartReconnect = 2,
		Legacy = 3
	}
}
