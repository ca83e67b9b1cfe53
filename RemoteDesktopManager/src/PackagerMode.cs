/*
 * Three packager modes: RdiFile is 0 and therefore the default, then MemoryOnly and CfgFile.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum PackagerMode
	{
		RdiFile,
		MemoryOnly,
		CfgFile
	}
}
