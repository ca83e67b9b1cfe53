/*
 * Settings page whose widget tree comes from the builder object named FavoritesSystemSettingsView.
 * The public constructor creates the builder, and the private one wires handlers from that builder
 * and translates the page text.
 */
namespace Client.Views.SystemSettings;

using Client.Windows.Settings;
using Daldevel.RemoteDesktopManager.Business.DataSources;

public class FavoritesSystemSettingsView : BaseSystemSettingsView
{
    public FavoritesSystemSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, Client.Helpers.BuilderHelper.CreateBuilder())
    {
    }

    private FavoritesSystemSettingsView(BaseConnectionDataSource dataSource, Gtk.Builder builder)
        : base(builder.GetRawOwnedObject("FavoritesSystemSettingsView"))
    {
        builder.Autoconnect(this);
        Client.Helpers.BuilderHelper.Translate(this);
    }

    /// <summary>
    /// Returns false, the same result as the base implementation.
    /// </summary>
    public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
    {
        return false;
    }
}
