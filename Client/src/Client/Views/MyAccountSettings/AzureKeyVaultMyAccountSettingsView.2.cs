/*
 * Edits a client ID and client secret pair for the account settings dialog, checks that they are
 * entered together, and copies them between the text controls and a DataSourceUserSettings object.
 * The base SaveDataFromControls calls SaveSettingsGeneral first. It then calls ClearSettings on
 * one settings store and SaveSettings on the other, so the pair is written to one store and
 * blanked in the other.
 */
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.MyAccountSettings
{
    public class AzureKeyVaultMyAccountSettingsView : BaseMyAccountSettingsView
    {
        [UI] private readonly Entry? txtClientId = null;
        private readonly PasswordEntry txtClientSecret;
        private readonly PasswordVisibilityButton butVisibility;

        public AzureKeyVaultMyAccountSettingsView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private AzureKeyVaultMyAccountSettingsView(Builder builder) : base(builder.GetRawOwnedObject("AzureKeyVaultMyAccountSettingsView"))
        {
            // Autoconnect fills the [UI] fields such as txtClientId from the builder. Later
            // methods dereference those fields with the null-forgiving operator.
            builder.Autoconnect(this);

            this.Translate();

            // When policy disables revealing passwords, the button is hidden and PasswordEntry
            // receives null instead of it, so no reveal control is attached to the secret box.
            butVisibility = new PasswordVisibilityButton(builder.GetRawOwnedObject("butVisibility")) { Visible = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings };
            txtClientSecret = new PasswordEntry(builder.GetRawOwnedObject("txtClientSecret"), butVisibility.Visible ? butVisibility : null);

            SetControlStates();
        }

        /// <summary>
        /// Both fields empty counts as valid, since there is nothing to store. If only one field is
        /// filled, validation fails and the message points at the empty control. For example, ID
        /// "abc" with an empty secret passes the first two checks and returns false at the secret
        /// check.
        /// </summary>
        public override bool CanSaveFromControls()
        {
            if (string.IsNullOrEmpty(txtClientId!.Text) && string.IsNullOrEmpty(txtClientSecret.Password))
            {
                return true;
            }

            if (string.IsNullOrEmpty(txtClientId!.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheClientIdIsRequired, txtClientId);
                return false;
            }

            if (string.IsNullOrEmpty(txtClientSecret.Password))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheClientSecretIsRequired, txtClientSecret);
                return false;
            }

            return true;
        }

        public override void ClearCredentials()
        {
            txtClientId!.Text = string.Empty;
            txtClientSecret.Password = string.Empty;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.AzureKeyVaultClientID = string.Empty;
            userSettings.AzureKeyVaultClientSecret = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            txtClientId!.Text = userSettings.AzureKeyVaultClientID;
            txtClientSecret.Password = userSettings.AzureKeyVaultClientSecret;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.AzureKeyVaultClientID = txtClientId!.Text;
            userSettings.AzureKeyVaultClientSecret = txtClientSecret.Password;
        }
        
        /// <summary>
        /// Only the chosen save location is recorded here. The two credential values are written by
        /// SaveSettings, which the base class calls afterwards.
        /// </summary>
        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            DataSourceManager.UserSettings!.AzureKeyVaultSaveLocation = saveLocation;
        }
    }
}
