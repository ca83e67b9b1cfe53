/*
 * Edits the client ID and client secret used for Azure Key Vault on a My Account settings page,
 * plugging into the load/save hooks of BaseMyAccountSettingsView. LoadSettings fills the two
 * fields from a user-settings object, CanSaveFromControls checks them, and SaveSettings writes
 * them back. The base class decides which settings store gets the values. The secret field's
 * reveal button is shown only when policy does not disable revealing passwords here.
 */
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.MyAccountSettings
{
    public class AzureKeyVaultMyAccountSettingsView : BaseMyAccountSettingsView
    {
        #region Variables

        // controls

        [Builder.Object] private readonly Entry txtClientId;
        /// <summary>
        /// Built in the constructor rather than autoconnected, because it wraps a raw builder
        /// object and needs the visibility button.
        /// </summary>
        private readonly PasswordEntry txtClientSecret;
        /// <summary>
        /// Created before txtClientSecret because the secret entry receives it at construction.
        /// </summary>
        private readonly PasswordVisibilityButton butVisibility;

        #endregion

        public AzureKeyVaultMyAccountSettingsView(ConnectionEngine engine) : this(
            BuilderHelper.CreateBuilder(), engine)
        {
        }

        /// <summary>
        /// Autoconnect must run first so that txtClientId is bound before Translate and
        /// SetControlStates use the controls.
        /// </summary>
        private AzureKeyVaultMyAccountSettingsView(Builder builder, ConnectionEngine engine) : base(engine,
            builder.GetRawOwnedObject(nameof(AzureKeyVaultMyAccountSettingsView)))
        {
            // autoconnect controls with variables
            builder.Autoconnect(this);

            // translate controls
            BuilderHelper.Translate(this);

            // instantiate UI controls

            butVisibility = new PasswordVisibilityButton(builder.GetRawOwnedObject("butVisibility"))
            {
                Visible = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings
            };

            // When policy hides the reveal button, null is passed so that the entry has no button
            // to toggle visibility.
            txtClientSecret = new PasswordEntry(builder.GetRawOwnedObject("txtClientSecret"), butVisibility.Visible ? butVisibility : null);

            SetControlStates();
        }

        #region API

        /// <summary>
        /// The two credentials are required together: both empty passes, meaning no credentials are
        /// stored, but one without the other fails. For example, an ID of "abc" with an empty
        /// secret shows the secret-required message against txtClientSecret and returns false.
        /// </summary>
        public override bool CanSaveFromControls()
        {
            if (string.IsNullOrEmpty(txtClientId.Text) &&
                string.IsNullOrEmpty(txtClientSecret.Password))
            {
                return true;
            }

            if (string.IsNullOrEmpty(txtClientId.Text))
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

        /// <summary>
        /// Clears only the on-screen fields. The stored settings change only when SaveSettings or
        /// ClearSettings runs.
        /// </summary>
        public override void ClearCredentials()
        {
            txtClientId.Text = string.Empty;
            txtClientSecret.Password = string.Empty;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.AzureKeyVaultClientID = string.Empty;
            userSettings.AzureKeyVaultClientSecret = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            txtClientId.Text = userSettings.AzureKeyVaultClientID;
            txtClientSecret.Password = userSettings.AzureKeyVaultClientSecret;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.AzureKeyVaultClientID = txtClientId.Text;
            userSettings.AzureKeyVaultClientSecret = txtClientSecret.Password;
        }

        /// <summary>
        /// Writes the chosen location into DataSourceManager.UserSettings whichever store the
        /// values themselves go to.
        /// </summary>
        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            DataSourceManager.UserSettings.AzureKeyVaultSaveLocation = saveLocation;
        }

        #endregion
    }
}
