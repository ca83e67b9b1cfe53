/*
 * Offline password prompt choices numbered 0 to 13; Never is 0, and Always (5), Yes (8) and True
 * (9) are distinct values, not aliases.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum PromptForOfflinePassword
	{
		Never,
		AlwaysPrompt,
		PromptIfAskForPassword,
		PromptOnOpenOffline,
		PromptOnOpenOfflineIfAskForPassword,
		Always,
		ShowPassword,
		No,
		Yes,
		True,
		False,
		Enabled,
		Disabled,
		OneOfMany,
	}
}
