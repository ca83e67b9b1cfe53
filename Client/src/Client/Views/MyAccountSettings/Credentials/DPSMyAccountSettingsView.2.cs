/*
 * A GTK panel for DPS credentials: a username and a Windows-authentication checkbox. LoadSettings
 * and SaveSettings copy the DPS fields of the user settings. While the checkbox is on, the
 * username entry is disabled and an empty username is saved. The checkbox toggle calls
 * SetControlStates, so sensitivity follows each click.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.MyAccountSettings.Credentials
{
	public class DPSMyAccountSettingsView : BaseMyAccountSettingsView
    {
        #region UI Controls
        [Builder.ObjectAttribute] private readonly Entry txtUsername = null;
        [Builder.ObjectAttribute] private readonly CheckButton chkUseWindowsAuthentication = null;
        #endregion UI Controls

        public DPSMyAccountSettingsView() : this(BuilderHelper.CreateBuilder()) { }
		
        private DPSMyAccountSettingsView(Builder builder) : base(builder.GetRawOwnedObject("DPSMyAccountSettingsView"))
        {
            // Autoconnect must run before SetControlStates, because it fills the control fields
            // that method reads.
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
			
            txtUsername.Sensitive = !chkUseWindowsAuthentication.Active;
        }
		
        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.DPSUsername = string.Empty;
            userSettings.DPSUseWindowsAuthentication = false;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            txtUsername.Text = userSettings.DPSUsername;
            chkUseWindowsAuthentication.Active = userSettings.DPSUseWindowsAuthentication;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            // Example: with "jdoe" typed and Windows authentication checked, an empty username is
            // saved.
            userSettings.DPSUsername = chkUseWindowsAuthentication.Active ? string.Empty : txtUsername.Text;
            userSettings.DPSUseWindowsAuthentication = chkUseWindowsAuthentication.Active;
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            // Only the save location is written to the global DataSourceManager.UserSettings here.
            DataSourceManager.UserSettings.DPSSaveLocation = saveLocation;
        }

        private void OnUseWindowsAuthenticationToggle(object sender, System.EventArgs e)
        {
            // Routing through SetControlStates refreshes the base control states as well as the
            // username entry.
            SetControlStates();
        }
    }
}
