/*
 * Edits data source options for connection expiry, session tools, automatic session closing and
 * synchronization by non-administrators. LoadSettings fills the checkboxes and spin button, and
 * SetControlStates then makes the close-after spin button usable only while its checkbox is
 * checked. OnAutomaticallyClose repeats that check as the user edits, and Save writes the options
 * back.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.SystemSettings.ApplicationSystemSettings
{
    public class TypeSettingsSystemSettingsView : BaseSystemSettingsView
    {
#pragma warning disable 649
        [Builder.Object] private readonly SpinButton sbAutomaticallyClose;
        [Builder.Object] private readonly CheckButton chkEnableConnectionAfterExpiration;
        [Builder.Object] private readonly CheckButton chkLoadSessionToolInSessions;
        [Builder.Object] private readonly CheckButton chkAutomaticallyClose;
        [Builder.Object] private readonly CheckButton chkEnableSynchronizationByNonAdministrators;
#pragma warning restore 649

        public TypeSettingsSystemSettingsView(ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine)
        {
        }

        private TypeSettingsSystemSettingsView(Builder builder, ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject("TypeSettingsSystemSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // SetControlStates must follow LoadSettings so that the spin button's sensitivity
            // reflects the loaded checkbox state rather than the builder default.
            this.LoadSettings(this.Engine.DataSource);
            this.SetControlStates();
        }

        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.EnableConnectionAfterExpiration = this.chkEnableConnectionAfterExpiration.Active;
            dataSourceSettings.LoadSessionToolInSessions = this.chkLoadSessionToolInSessions.Active;
            dataSourceSettings.IsAutomaticCloseSessionAfter = this.chkAutomaticallyClose.Active;
            dataSourceSettings.EnableSynchronizationByNonAdministrators = this.chkEnableSynchronizationByNonAdministrators.Active;
            // When automatic closing is off, 30 is saved instead of the spin value. For example,
            // an unchecked box with the spinner at 45 stores 30.
            dataSourceSettings.AutomaticallyCloseSessionAfter = this.chkAutomaticallyClose.Active ? this.sbAutomaticallyClose.ValueAsInt : 30;
            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var settings = dataSource.GetEditDataSourceSettings();
            this.chkEnableConnectionAfterExpiration.Active = settings.EnableConnectionAfterExpiration;
            this.chkLoadSessionToolInSessions.Active = settings.LoadSessionToolInSessions;
            this.chkAutomaticallyClose.Active = settings.IsAutomaticCloseSessionAfter;
            this.chkEnableSynchronizationByNonAdministrators.Active = settings.EnableSynchronizationByNonAdministrators;
            // When automatic closing is off, the stored minutes are ignored and the spin button
            // keeps its builder default.
            if (settings.IsAutomaticCloseSessionAfter)
                this.sbAutomaticallyClose.Value = settings.AutomaticallyCloseSessionAfter;
        }
        
        private void SetControlStates()
        {
            this.sbAutomaticallyClose.Sensitive = this.chkAutomaticallyClose.Active;
        }
        
        private void OnAutomaticallyClose(object sender, System.EventArgs args)
        {
            this.SetControlStates();
        }
    }
}
