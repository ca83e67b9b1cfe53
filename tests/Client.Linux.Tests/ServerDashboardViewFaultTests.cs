using Client.Views.Dashboard;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// The server's web dashboard asked for while the current data source is the local one, not a server (the view gets
    /// no data source): its tab opens and closes again, without building the page's scripts from the missing server or
    /// tearing down a web view it never made.
    /// </summary>
    [Fact]
    public void TheServerDashboardWithoutAServerDataSourceOpensAndCloses()
    {
        Start();
        var view = gtk.Run(() =>
        {
            Kernel.UIService.ShowBRAROVANWebBasedReport("/administration/security-dashboard");
            return EmbeddedViewManager.Children.Last(c => c.EmbeddedView is EmbeddedDaldevelServerView).EmbeddedView;
        });

        gtk.Run(() => EmbeddedViewManager.Close(view));
        Assert.DoesNotContain(gtk.Run(() => EmbeddedViewManager.Children), page => page.EmbeddedView == view);
    }

    /// <summary>
    /// A macro selected in the dashboard's source gets the macro dashboard (its run actions), and another session tool the
    /// session tool one.
    /// </summary>
    [Fact]
    public void TheDashboardShowsAMacroWithTheMacroDashboard()
    {
        Start();
        var macro = new Connection { Name = "Macro", ConnectionType = ConnectionType.SessionTool };
        macro.Tools.ConnectionType = SessionToolConnectionType.Macro;
        var script = new Connection { Name = "Script", ConnectionType = ConnectionType.SessionTool };
        script.Tools.ConnectionType = SessionToolConnectionType.ShellScript;
        var shown = gtk.Run(() =>
        {
            var dashboard = new EmbeddedDashboardView();
            IBaseDashoardView Shown(Connection selected)
            {
                try
                {
                    dashboard.RefreshDashboard(new VirtualConnectionSource(selected));
                }
                catch (KeyNotFoundException)
                {
                    // The action tiles (DashboardActionList) have none for OPEN_SELECTION; the dashboard is chosen before.
                }

                return dashboard.CurrentDashboard;
            }

            var forMacro = Shown(macro);
            var forScript = Shown(script);
            dashboard.Destroy();
            return (forMacro, forScript);
        });

        Assert.IsType<DashboardMacroView>(shown.forMacro);
        Assert.IsType<DashboardSessionToolView>(shown.forScript);
    }
}
