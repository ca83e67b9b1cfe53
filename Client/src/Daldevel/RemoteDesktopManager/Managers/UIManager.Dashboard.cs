namespace Daldevel.RemoteDesktopManager.Managers
{
    using global::Client.Views.Dashboard;

    /// <summary>
    /// The GTK UIManager's root dashboard reload (a static extension member of the core UIManager), from the
    /// copies-group GTK UIManager.2.cs: the navigation links and the GTK UI service reload the overview after
    /// an access request is approved or denied.
    /// </summary>
    internal static class UIManagerDashboard
    {
        extension(UIManager)
        {
            public static void LoadRootDashboardOverView()
            {
                DashboardSecondaryView.LoadRootOverview(false);
            }
        }
    }
}
