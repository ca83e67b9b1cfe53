/*
 * Navigation pane choices: filter mode, startup view and toggle location, each implicitly numbered
 * from 0.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum NavigationFilterMode
	{
		Default,
		/// <summary>
		/// TreatSpaceAsAnd (1) and And (3) are separate values, as are TreatSpaceAsOr (2) and Or
		/// (4).
		/// </summary>
		TreatSpaceAsAnd,
		TreatSpaceAsOr,
		And,
		Or,
	}

	public enum NavigationStartupViewMode
	{
		LastSelectedView,
		AllConnectionView,
		OpenedConnectionView,
		FavoriteConnectionView,
		SELROVIAConnectionView,
		ApplicationToolView,
		PersonalConnectionView
	}

	public enum NavigationToggleLocation
	{
		ToolbarRight,
		ToolbarLeft,
		Right,
		RightOfSearch,
	}
}
