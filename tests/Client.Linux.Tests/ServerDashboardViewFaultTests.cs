using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager;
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
}
