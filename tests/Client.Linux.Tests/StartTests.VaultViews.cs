using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

/// <summary>
/// The navigation's views the View tab's buttons switch to.
/// </summary>
public partial class StartTests
{
    /// <summary>
    /// View > Opened sessions switches the main window to the view it holds under that name, with no error, and the
    /// window's selection is read from it. The private vault's button (its command: the button shows only on data sources
    /// with a private vault) reaches the main window's private vault view, which, with no private vault on this data
    /// source, goes back to the vault (whose refresh checks the registration again).
    /// </summary>
    [Fact]
    public void TheViewButtonsShowTheirViews()
    {
        Start();
        var engine = gtk.Run(() => EngineCurrencyManager.CurrentUIEngine);
        Assert.Empty(WhileCaught(() => Later(() => ActionStateManager.OpenedConnectionState.Command(engine, window))));
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => UIManager.ViewMode == ViewMode.OpenedSessions), TimeSpan.FromSeconds(30)));
        gtk.Run(() => window.CurrentConnectionEx);

        Assert.Empty(WhileCaught(() => Later(() => ActionStateManager.PersonalConnectionState.Command(engine, window))));
        CloseTheRegistrationWarning();
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => UIManager.ViewMode == ViewMode.AllConnection), TimeSpan.FromSeconds(30)));
    }

    /// <summary>
    /// The privileged-account tree with no row selected: its current entry, and its focused one, are none, with no error.
    /// </summary>
    [Fact]
    public void ThePamTreeWithNoAccountSelectedHasNoCurrentEntry()
    {
        Start();
        var current = gtk.Run(() =>
        {
            var view = new Client.Views.Navigation.NavigationPamConnectionTreeView();
            var entries = (view.PamConnectionTree.CurrentConnection, view.PamConnectionTree.CurrentFocusedConnection);
            view.Destroy();
            return entries;
        });

        Assert.Equal((null, null), current);
    }
}
