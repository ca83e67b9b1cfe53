/*
 * Choices for a missing add-on and for missing rights; ShowDialog and Skip are the zero values.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum MissingAddOnDirective
	{
		ShowDialog,
		AutoInstall,
		DoNothing
	}

	public enum MissingRightsAction
	{
		Skip,
		SkipAll,
		ContinueWithAvailableRights,
	}
}
