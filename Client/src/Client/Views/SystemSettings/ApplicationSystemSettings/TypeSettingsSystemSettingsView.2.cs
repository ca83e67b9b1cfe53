/*
 * Edits session behaviour settings of a data source in a Gtk panel. Four checkboxes map directly
 * to boolean settings. A spin button holds the automatic close delay and is enabled only while its
 * checkbox is active. Load fills the widgets, SetControlStates syncs that enablement, and the
 * toggle handler keeps it synced afterwards. Save writes everything back and replaces the delay
 * with a fixed 30 when automatic closing is off.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.SystemSettings.ApplicationSystemSettings
{
    using DataSourceSettings = Daldevel.RemoteDesktopManager.Business.DataSourceSettings;

    public class TypeSettingsSystemSettingsView : BaseSystemSettingsView
    {
        #region Widgets

        [Builder.Object] private readonly SpinButton sbAutomaticallyClose = null;
        [Builder.Object] private readonly CheckButton chkEnableConnectionAfterExpiration = null;
        [Builder.Object] private readonly CheckButton chkLoadSessionToolInSessions = null;
        [Builder.Object] private readonly CheckButton chkAutomaticallyClose = null;
        [Builder.Object] private readonly CheckButton chkEnableSynchronizationByNonAdministrators = null;

        #endregion
        
        #region Constructors

        public TypeSettingsSystemSettingsView(BaseConnectionDataSource dataSource)
            : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        private TypeSettingsSystemSettingsView(BaseConnectionDataSource dataSource, Builder builder)
            : base(builder.GetRawOwnedObject("TypeSettingsSystemSettingsView"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
            
            this.LoadSettings(dataSource);
            // Must follow LoadSettings so the spin button's sensitivity reflects the loaded
            // checkbox, not the builder default.
            this.SetControlStates();
        }
        
        #endregion

        #region Base Override
        
        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.EnableConnectionAfterExpiration = this.chkEnableConnectionAfterExpiration.Active;
            dataSourceSettings.LoadSessionToolInSessions = this.chkLoadSessionToolInSessions.Active;
            dataSourceSettings.IsAutomaticCloseSessionAfter = this.chkAutomaticallyClose.Active;       
            dataSourceSettings.EnableSynchronizationByNonAdministrators = this.chkEnableSynchronizationByNonAdministrators.Active;
            // Example: checkbox off with the spin at 45 saves 30; checkbox on with 45 saves 45.
            dataSourceSettings.AutomaticallyCloseSessionAfter = this.chkAutomaticallyClose.Active ? this.sbAutomaticallyClose.ValueAsInt : 30;
            return true;
        }
        
        #endregion
        
        #region Private Methods

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            DataSourceSettings dataSourceSettings = dataSource.GetEditDataSourceSettings();
            
            this.chkEnableConnectionAfterExpiration.Active = dataSourceSettings.EnableConnectionAfterExpiration;
            this.chkLoadSessionToolInSessions.Active = dataSourceSettings.LoadSessionToolInSessions;
            this.chkAutomaticallyClose.Active = dataSourceSettings.IsAutomaticCloseSessionAfter;
            this.chkEnableSynchronizationByNonAdministrators.Active = dataSourceSettings.EnableSynchronizationByNonAdministrators;
            
            // When automatic close is off, the stored delay is not loaded, so the spin keeps
            // whatever value the builder definition gave it.
            if (dataSourceSettings.IsAutomaticCloseSessionAfter)
            {
                this.sbAutomaticallyClose.Value = dataSourceSettings.AutomaticallyCloseSessionAfter;
            }
        }
  
        /// <summary>
        /// Only the delay spin depends on another control; it is greyed out while automatic close
        /// is unchecked.
        /// </summary>
        private void SetControlStates()
        {
            this.sbAutomaticallyClose.Sensitive = this.chkAutomaticallyClose.Active;
        }

        #endregion

        #region Events

        /// <summary>
        /// Toggling the automatic close checkbox re-runs the dependency update.
        /// </summary>
        private void OnAutomaticallyClose(object sender, System.EventArgs args)
        {
            this.SetControlStates();
        }

        #endregion
    }
}
