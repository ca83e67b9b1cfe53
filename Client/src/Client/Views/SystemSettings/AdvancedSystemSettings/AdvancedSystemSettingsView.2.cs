/*
 * Shows the advanced data source settings in a Gtk panel built from a builder definition. The
 * constructor wires the widgets, loads the data source's edit settings into them, and decides
 * which frames and options appear. The database ID is only displayed. Save writes back only the
 * user-specific settings migration flag, and only when the data source supports it.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.SystemSettings.AdvancedSystemSettings
{
    using DataSourceSettings = Daldevel.RemoteDesktopManager.Business.DataSourceSettings;

    public class AdvancedSystemSettingsView : BaseSystemSettingsView
    {
        #region Widgets

        [Builder.Object] private readonly Frame frameInformation = null;
        [Builder.Object] private readonly Frame frameSecurity = null;
        [Builder.Object] private readonly Entry txtDatabaseID = null;
        [Builder.Object] private readonly CheckButton chkForceUserSpecificSettingsMigration = null;

        #endregion

        #region Private Fields

        /// <summary>
        /// Cached from the data source during LoadSettings. Save ANDs the checkbox with it, so the
        /// flag stored for an unsupported source is always false.
        /// </summary>
        private bool isForceUserSpecificSettingsMigrationSupported;
        
        #endregion
        
        #region Constructors

        public AdvancedSystemSettingsView(BaseConnectionDataSource dataSource)
            : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        private AdvancedSystemSettingsView(BaseConnectionDataSource dataSource, Builder builder)
            : base(builder.GetRawOwnedObject("AdvancedSystemSettingsView"))
        {
            // Autoconnect fills the Builder.Object fields, which are null until then, so it must
            // run before any widget is touched.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
            
            this.LoadSettings(dataSource);
        }
        
        #endregion

        #region Base Override
        
        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            // Example: stored flag true on a source without support leaves the hidden checkbox
            // Active, yet true && false saves false.
            dataSourceSettings.ForceUserSpecificSettingsMigration = this.chkForceUserSpecificSettingsMigration.Active && this.isForceUserSpecificSettingsMigrationSupported;
            return true;
        }
        
        #endregion
        
        #region Private Methods

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            DataSourceSettings dataSourceSettings = dataSource.GetEditDataSourceSettings();
            
            // Shown for reference only; Save never reads this entry back.
            this.txtDatabaseID.Text = dataSourceSettings.DBID;
            this.chkForceUserSpecificSettingsMigration.Active = dataSourceSettings.ForceUserSpecificSettingsMigration;
            // The chained assignment caches support in the field and uses the same value to show
            // or hide the checkbox.
            this.chkForceUserSpecificSettingsMigration.Visible = this.isForceUserSpecificSettingsMigrationSupported = dataSource.IsForceUserSpecificSettingsMigrationSupported;
            this.frameSecurity.Visible = (dataSource.DataSourceType == DataSourceType.CSVFile);
            // With the security frame hidden for non-CSV sources, the information frame takes the
            // freed vertical space.
            this.frameInformation.Vexpand = !this.frameSecurity.Visible;
        }

        #endregion
    }
}
