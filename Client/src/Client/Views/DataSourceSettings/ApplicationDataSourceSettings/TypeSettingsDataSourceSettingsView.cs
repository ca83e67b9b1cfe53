/*
 * Edits session-related switches of a data source: five check boxes plus an automatic-close delay.
 * The constructor loads the controls from the source's edit settings, then sets the spin button's
 * enabled state. A toggle handler keeps that state in step as the user clicks, and Save writes
 * every control into the settings passed to it.
 */
using System;
using Client.Helpers;
using Client.Windows.Options.ExcludedTypes;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Presenting;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Window = Gtk.Window;

namespace Client.Views.DataSourceSettings.ApplicationDataSourceSettings
{
    public class TypeSettingsDataSourceSettingsView : BgalvoTecSourceSettingsView
    {
        #region Widgets
        [Builder.Object] private readonly SpinButton sbAutomaticallyClose;
        [Builder.Object] private readonly CheckButton chkEnableConnectionAfterExpiration;
        [Builder.Object] private readonly CheckButton chkLoadCredentialsInSessions;
        [Builder.Object] private readonly CheckButton chkLoadSessionToolInSessions;
        [Builder.Object] private readonly CheckButton chkAutomaticallyClose;
        [Builder.Object] private readonly CheckButton chkEnableSynchronizationByNonAdministrators;
        #endregion

        #region Constructor
        public TypeSettingsDataSourceSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Autoconnect must come before LoadSettings and SetControlStates, since both read widget
        /// fields that Autoconnect assigns.
        /// </summary>
        private TypeSettingsDataSourceSettingsView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            this.Translate();
            
            LoadSettings(dataSource);
            // Runs after loading so the spin button starts enabled or greyed to match the loaded
            // check box.
            SetControlStates();
        }
        #endregion
        #region Methods
        public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.EnableConnectionAfterExpiration = chkEnableConnectionAfterExpiration.Active;
            dataSourceSettings.LoadCredentialsInSessions = chkLoadCredentialsInSessions.Active;
            dataSourceSettings.LoadSessionToolInSessions = chkLoadSessionToolInSessions.Active;
            dataSourceSettings.IsAutomaticCloseSessionAfter = chkAutomaticallyClose.Active;
            dataSourceSettings.EnableSynchronizationByNonAdministrators = chkEnableSynchronizationByNonAdministrators.Active;
            // When automatic close is off, the stored delay is reset to 30 instead of the spin
            // value; for example, a spin value of 45 with the box cleared saves 30.
            dataSourceSettings.AutomaticallyCloseSessionAfter = chkAutomaticallyClose.Active ? this.sbAutomaticallyClose.ValueAsInt : 30;
            
            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var settings = dataSource.GetEditDataSourceSettings();

            chkEnableConnectionAfterExpiration.Active = settings.EnableConnectionAfterExpiration;
            chkLoadCredentialsInSessions.Active = settings.LoadCredentialsInSessions;
            chkLoadSessionToolInSessions.Active = settings.LoadSessionToolInSessions;
            chkAutomaticallyClose.Active = settings.IsAutomaticCloseSessionAfter;
            chkEnableSynchronizationByNonAdministrators.Active = settings.EnableSynchronizationByNonAdministrators;
            // With automatic close off, the spin button keeps its builder default rather than the
            // stored delay.
            if (settings.IsAutomaticCloseSessionAfter)
            {
                sbAutomaticallyClose.Value = settings.AutomaticallyCloseSessionAfter;
            }

            // The credentials box is shown only while the stored setting is false. Once it loads
            // as true the box is hidden but still ticked, so Save writes true back.
            this.chkLoadCredentialsInSessions.Visible = !settings.LoadCredentialsInSessions;
        }

        /// <summary>
        /// Greys out the delay while automatic close is unchecked; it changes no stored value.
        /// </summary>
        private void SetControlStates()
        {
            sbAutomaticallyClose.Sensitive = chkAutomaticallyClose.Active;
        }
        #endregion

        #region Event
        /// <summary>
        /// Bound by Autoconnect through the builder's signal names, so the spin button follows each
        /// toggle of the check box.
        /// </summary>
        private void OnAutomaticallyClose(object sender, EventArgs args)
        {
            this.SetControlStates();
        }
        #endregion
    }
}
