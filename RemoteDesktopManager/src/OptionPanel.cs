/*
 * Three option panel choices: Default is 0, Undefined 1 and Security 2.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum OptionPanel
	{
		Default,
		Undefined,
		Security
	}
}
