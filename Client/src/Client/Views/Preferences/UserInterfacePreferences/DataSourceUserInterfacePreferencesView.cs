/*
 * Data source preference page that fills a combo with DataSourceLocation values, preselects the
 * stored one, and writes the choice back on Save. Save always sets NeedRefresh, which the paged
 * container collects after saving.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Preferences.UserInterfacePreferences
{
    public class DataSourceUserInterfacePreferencesView : BasePreferencesView, ISettingPage, IEngine
    {
        public DataSourceUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        DataSourceUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("DataSourceUserInterfacePreferencesView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name = "datasource";
            Title = UIResources.lblDataSource;

            // CurrentUser is passed in the value list, and the dictionary replaces the label of
            // Default, so that entry reads as the default label, a dash, then the LocalSqlite
            // text.
            cbDataSourceLocation.PopulateLocalized(obj => obj == OptionManager.Options.DataSourceLocation, [DataSourceLocation.CurrentUser],
                new()
                {
                    { DataSourceLocation.Default, $"{UIResources.lblDefault} - {DataSourceLocation.LocalSqlite.GetEnumText()}" },
                });
        }

        [Builder.Object]
        readonly ComboBox cbDataSourceLocation;

        [Builder.Object]
        readonly SpinButton sbMax;

        public bool Save()
        {
            OptionManager.Options.DataSourceLocation = cbDataSourceLocation.GetSelectedValue<DataSourceLocation>(-1);

            // Set even when the location is unchanged, so every save of this page asks for a
            // refresh.
            NeedRefresh = true;

            return true;
        }
    }
}
