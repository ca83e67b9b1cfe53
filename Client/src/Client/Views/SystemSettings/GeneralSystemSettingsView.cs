/*
 * Settings page loaded from the builder object named GeneralSystemSettingsView. The public
 * constructor makes a fresh builder and chains to the private one, which connects signal handlers
 * and translates the page.
 */
namespace Client.Views.SystemSettings;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

public class GeneralSystemSettingsView : BaseSystemSettingsView
{
    public GeneralSystemSettingsView(BaseConnectionDataSource dataSource)
        : this(dataSource, Client.Helpers.BuilderHelper.CreateBuilder())
    {
    }

    private GeneralSystemSettingsView(BaseConnectionDataSource dataSource, Gtk.Builder builder)
        : base(builder.GetRawOwnedObject("GeneralSystemSettingsView"))
    {
        builder.Autoconnect(this);
        Client.Helpers.BuilderHelper.Translate(this);
    }

    /// <summary>
    /// Reports false to the caller, matching the base class result.
    /// </summary>
    public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
    {
        return false;
    }
}
