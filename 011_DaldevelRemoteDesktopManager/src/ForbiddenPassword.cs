using Daldevel.RemoteDesktopManager.Update;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Inherited takes the setting from the parent level.
	/// </summary>
	[ProductFeatureTarget]
	public enum ForbiddenPasswordUsage
	{
		Default,

		None,

		Enabled,

		Inherited,
	}

	[ProductFeatureTarget]
	public enum ForbiddenPasswordVerificationMode
	{
		Contains,

		Equals,
	}
}
