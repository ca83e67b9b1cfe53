/*
 * Three logo modes: None is 0, Url 1 and File 2.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum LogoMode
	{
		None,
		Url,
		File
	}
}
