namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The embedded dashboard's reload after a change shown on it (an access request): the root
	/// dashboard's HTML is built again, as the dashboard's own refresh does.
	/// </summary>
	public static class EmbeddedDashboardViewControllerHtml
	{
		extension(EmbeddedDashboardViewController controller)
		{
			public void LoadHtml() => controller.DashboardRootView.LoadHtml(true);
		}
	}
}
