using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// Two entries marked as favourites (their IDs saved in the favourite folders): the main window's Favorites button
    /// opens the favourites view, whose tree holds the licence check's one row (no serial is registered); behind that
    /// check, the favourites the view asks for (FavoriteView.Favorite) are the two marked entries.
    /// </summary>
    [Fact]
    public void TheFavoritesViewAsksForTheMarkedEntries()
    {
        Start();
        var first = new Connection { Name = "Favourite one", ConnectionType = ConnectionType.SSHShell };
        var second = new Connection { Name = "Favourite two", ConnectionType = ConnectionType.SSHShell };
        var other = new Connection { Name = "Not a favourite", ConnectionType = ConnectionType.SSHShell };
        gtk.Run(() =>
        {
            foreach (var entry in new[] { first, second, other })
            {
                ConnectionManager.AddConnection(ConnectionManager.DataSource, entry);
            }

            FavoriteManager.AddToFavorite(first, string.Empty);
            FavoriteManager.AddToFavorite(second, string.Empty);
        });

        var before = gtk.Run(() => UIManager.ViewMode);
        // The view's refresh checks the registration again; its warnings are closed as at the start.
        Later(() => Field<Gtk.RadioButton>(window, "butNavFavorites").Active = true);
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() =>
        {
            Gtk.Window.ListToplevels().OfType<Client.Windows.Messages.ActionsMessageDialog>().Where(d => d.Visible).ToList().ForEach(d => d.Respond(Gtk.ResponseType.Ok));
            var rows = new List<string>();
            Field<Client.Views.Navigation.NavigationFavoritesConnectionTreeView>(window, "navigationFavoritesView")?.ConnectionTree.Model.Foreach((model, _, iter) =>
            {
                rows.Add(model.GetValue(iter, 1)?.ToString());
                return false;
            });
            return rows.SequenceEqual(["lblNoEnterpriseLicenseFound"]);
        }), TimeSpan.FromSeconds(30)));
        Assert.Equal(["Favourite one", "Favourite two"], gtk.Run(() => ConnectionManager.Connections.Where(c => FavoriteManager.IsFavorite(c, FavoriteView.Favorite)).Select(c => c.Name).Order().ToArray()));

        Later(() => UIManager.ViewMode = before);
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() =>
        {
            Gtk.Window.ListToplevels().OfType<Client.Windows.Messages.ActionsMessageDialog>().Where(d => d.Visible).ToList().ForEach(d => d.Respond(Gtk.ResponseType.Ok));
            return UIManager.ViewMode == before;
        }), TimeSpan.FromSeconds(30)));
    }
}
