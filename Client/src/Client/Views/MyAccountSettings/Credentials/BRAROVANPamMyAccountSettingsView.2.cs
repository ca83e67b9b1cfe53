/*
 * A GTK panel for the DPSPam credentials: a username entry and a checkbox that disables that entry
 * while it is checked. LoadSettings copies the stored DPSPam fields into the two controls.
 * SaveSettings writes them back and stores an empty username whenever the checkbox is on. Both
 * SetControlStates and the toggle handler keep the entry's sensitivity tied to the checkbox.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.MyAccountSettings.Credentials
{
	/// <summary>
	/// Settings panel for the BRAROVAN PAM username or Windows authentication. It writes the DPSPam
	/// settings fields.
	/// </summary>
	public class BRAROVANPamMyAccountSettingsView : BaseMyAccountSettingsView
    {
        #region UI Controls
        [Builder.ObjectAttribute] private readonly Entry txtUsername = null;
        [Builder.ObjectAttribute] private readonly CheckButton chkUseWindowsAuthentication = null;

        #endregion UI Controls

        public BRAROVANPamMyAccountSettingsView() : this(BuilderHelper.CreateBuilder()) { }
		
        private BRAROVANPamMyAccountSettingsView(Builder builder) : base(builder.GetRawOwnedObject("BRAROVANPamMyAccountSettingsView"))
        {
            // Autoconnect fills the Builder.Object fields, which stay null until it runs, so it
            // must come before SetControlStates reads them.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
			
            SetControlStates();
        }

        public override void ClearCredentials()
        {
            txtUsername.Text = string.Empty;
            chkUseWindowsAuthentication.Active = false;
        }
		
        public override void SetControlStates()
        {
            base.SetControlStates();
			
            // A checked checkbox means no username is used, so the entry is made read-only rather
            // than cleared.
            txtUsername.Sensitive = !chkUseWindowsAuthentication.Active;
        }
		

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.DPSPamUsername = string.Empty;
            userSettings.DPSPamUseWindowsAuthentication = false;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            txtUsername.Text = userSettings.DPSPamUsername;
            chkUseWindowsAuthentication.Active = userSettings.DPSPamUseWindowsAuthentication;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            // Example: with "jdoe" typed and the checkbox on, an empty username is saved, so no
            // stale name is stored beside Windows authentication.
            userSettings.DPSPamUsername = chkUseWindowsAuthentication.Active ? string.Empty : txtUsername.Text;
            userSettings.DPSPamUseWindowsAuthentication = chkUseWindowsAuthentication.Active;
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            // Only the save location goes to the global DataSourceManager.UserSettings; the values
            // themselves go to the userSettings object that SaveSettings receives.
            DataSourceManager.UserSettings.DPSPamSaveLocation = saveLocation;
        }

        private void OnUseWindowsAuthenticationToggle(object sender, System.EventArgs args)
        {
            // This applies the same rule as SetControlStates but does not call the base
            // SetControlStates.
            txtUsername.Sensitive = !chkUseWindowsAuthentication.Active;
        }

    }
}
