/*
 * Preferences page for choosing where the data source is stored. The public constructor creates a
 * GtkBuilder and chains to the private one, which takes the
 * "DataSourceUserInterfacePreferencesView" object as the page, binds the [Builder.Object] fields
 * through Autoconnect and translates the texts. Save writes the selected location into
 * OptionManager.Options and flags the page for a refresh.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using ComboBox = Gtk.ComboBox;

namespace Client.Views.Preferences.UserInterfacePreferences
{
    public class DataSourceUserInterfacePreferencesView : BasePreferencesView, ISettingPage
    {
        [Builder.Object] private readonly ComboBox cbDataSourceLocation;

       [Builder.Object] private readonly SpinButton sbMax;
        public DataSourceUserInterfacePreferencesView() :
            this(BuilderHelper.CreateBuilder())
        {
        }

        private DataSourceUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("DataSourceUserInterfacePreferencesView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            Name = "datasource";
            Title = UIResources.lblDataSource;

            // Fills the combo with localized DataSourceLocation values and selects the one equal
            // to the current option. Files is passed as the second argument. The Default entry
            // gets custom text that joins the default label with Local's text, as in "Default -
            // <Local text>".
            this.cbDataSourceLocation.PopulateLocalized(obj =>  obj == OptionManager.Options.DataSourceLocation ,
                new [] {DataSourceLocation.Files}, new (){{DataSourceLocation.Default, $"{UIResources.lblDefault} - {DataSourceLocation.Local.GetEnumText()}"}});
        }

        public bool Save()
        {
            OptionManager.Options.DataSourceLocation = this.cbDataSourceLocation.GetSelectedValue<DataSourceLocation>();
            
            // NeedRefresh is set on every save, even when the selection is unchanged.
            this.NeedRefresh = true;
            return true;
        }
    }
}
