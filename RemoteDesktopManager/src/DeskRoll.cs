/*
 * Two small enums with explicit values, for a DeskRoll connection type and connect mode.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum DeskRollConnectionType
	{
		Default = 0,
		Password = 1,
		Guid = 2
	}

	public enum DeskRollConnectMode
	{
		Client = 0,
		Computer = 1
	}
}
