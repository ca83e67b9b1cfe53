/*
 * Edits which credentials a provider integration uses, in one of three CredentialMode values.
 * Global needs no fields, Specific uses a typed username, domain and password, and Linked points
 * at a stored credential chosen in a combo. Both combos are backed by ListStores whose column 0
 * holds the display name and column 1 the value. LoadSettings selects the stored mode and fills
 * only the fields that mode uses. SaveSettings writes the mode from the combo and blanks every
 * field that belongs to another mode. The Linked choice goes through SelectedCredentialID, which
 * is set from loaded settings or by OnBrowse.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Client.Views.Controls;

namespace Client.Views.MyAccountSettings.Credentials
{
    public class PasswordStateMyAccountSettingsView : BaseMyAccountSettingsView
    {
        /// <summary>
        /// Column indexes shared by storeCredentialsMode and storeCredential.
        /// </summary>
        private const int COMBO_BOX_NAME = 0;
        private const int COMBO_BOX_VALUE = 1;

        [Builder.Object] private readonly ComboBox cbCredentialsMode;
        [Builder.Object] private readonly Gtk.ListStore storeCredentialsMode;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtDomain;
        [Builder.Object] private readonly ComboBox cbCredential;
        [Builder.Object] private readonly Gtk.ListStore storeCredential;
        [Builder.Object] private readonly SizeGroup sgCustom;
        [Builder.Object] private readonly SizeGroup sgLinked;
        private readonly PasswordEntry txtPassword;
        
        public PasswordStateMyAccountSettingsView() : this(BuilderHelper.CreateBuilder()) {}
        /// <summary>
        /// Reads column 1 of the active mode row. With no active row it yields None, for which
        /// SaveSettings writes only the mode.
        /// </summary>
        private CredentialMode CurrentCredentialMode => this.cbCredentialsMode.GetActiveIter(out var iter)
            ? (CredentialMode)this.storeCredentialsMode.GetValue(iter, COMBO_BOX_VALUE)
            : CredentialMode.None;
        private string SelectedCredentialID
        {
            get
            {
                // Returns null when no row is active or when the row's value is not a Connection;
                // otherwise returns that Connection's ID as a string.
                if (!this.cbCredential.GetActiveIter(out var iter))
                {
                    return null;
                }
                
                return this.storeCredential.GetValue(iter, COMBO_BOX_VALUE) is not Connection connection
                    ? null
                    : connection.ID.ToString();
            }
            set
            {
                // Deselecting first means an ID that matches no row leaves the combo empty, and
                // the getter then returns null.
                this.cbCredential.Active = -1;
                this.storeCredential.Foreach((model, _, iter) =>
                {
                    if (this.storeCredential.GetValue(iter, COMBO_BOX_VALUE) is not Connection connection)
                    {
                        return false;
                    }

                    if (connection.ID.ToString() != value)
                    {
                        return false;
                    }
                    
                    this.cbCredential.SetActiveIter(iter);
                    // Returning true stops the Foreach walk at the first row whose Connection ID
                    // matches. Example: if "abc" is in no row, nothing is selected, and
                    // CanSaveFromControls then rejects Linked mode.
                    return true;
                });
            }
        }

        public PasswordStateMyAccountSettingsView(Builder builder) : base(builder.GetRawOwnedObject("PasswordStateMyAccountSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility")));

            // This class has no override of SetControlStates, so this call and
            // OnCredentialsModeChange run the base implementation.
            SetControlStates();
        }

        /// <summary>
        /// Only Linked mode is checked. Global and Specific always pass, even Specific with every
        /// field empty.
        /// </summary>
        public override bool CanSaveFromControls()
        {
            if (CurrentCredentialMode == CredentialMode.Linked && string.IsNullOrWhiteSpace(SelectedCredentialID))
            {
                UIManager.ShowWarningMessage(MsgResources.CredentialIsRequired);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Switches the mode to Global and blanks the Specific fields; the Linked selection is left
        /// unchanged.
        /// </summary>
        public override void ClearCredentials()
        {
            this.cbCredentialsMode.SetValue<CredentialMode>(value => value == CredentialMode.Global);
            this.txtUsername.Text = string.Empty;
            this.txtDomain.Text = string.Empty;
            this.txtPassword.Password = string.Empty;
        }
        
        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.PasswordstateCredentialMode = CredentialMode.Global;
            userSettings.PasswordstateUsername = string.Empty;
            userSettings.PasswordstateDomain = string.Empty;
            userSettings.PasswordstatePassword = string.Empty;
            userSettings.PasswordstateCredentialID = string.Empty;
        }

        /// <summary>
        /// Fields of modes other than the stored one are not touched, so they keep whatever the
        /// controls already held.
        /// </summary>
        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            this.cbCredentialsMode.SetValue<CredentialMode>(value => value == userSettings.PasswordstateCredentialMode);
            
            switch (userSettings.PasswordstateCredentialMode)
            {
                case CredentialMode.Specific:
                    this.txtUsername.Text = userSettings.PasswordstateUsername;
                    this.txtDomain.Text = userSettings.PasswordstateDomain;
                    this.txtPassword.Password = userSettings.PasswordstatePassword;
                    break;
                
                case CredentialMode.Linked:
                    this.SelectedCredentialID = userSettings.PasswordstateCredentialID;
                    break;
            }
        }
        
        /// <summary>
        /// Each mode branch writes all four fields, so the stored settings never keep values left
        /// over from another mode.
        /// </summary>
        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.PasswordstateCredentialMode = CurrentCredentialMode;

            switch (userSettings.PasswordstateCredentialMode)
            {
                case CredentialMode.Global:
                    userSettings.PasswordstateUsername = string.Empty;
                    userSettings.PasswordstateDomain = string.Empty;
                    userSettings.PasswordstatePassword = string.Empty;
                    userSettings.PasswordstateCredentialID = string.Empty;
                    break;
                
                case CredentialMode.Specific:
                    userSettings.PasswordstateUsername = this.txtUsername.Text;
                    userSettings.PasswordstateDomain = this.txtDomain.Text;
                    userSettings.PasswordstatePassword = this.txtPassword.Password;
                    userSettings.PasswordstateCredentialID = string.Empty;
                    break;
                
                case CredentialMode.Linked:
                    // The value is null when no Connection row is active.
                    userSettings.PasswordstateCredentialID = this.SelectedCredentialID;
                    userSettings.PasswordstateUsername = string.Empty;
                    userSettings.PasswordstateDomain = string.Empty;
                    userSettings.PasswordstatePassword = string.Empty;
                    break;
            }
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            DataSourceManager.UserSettings.PasswordstateSaveLocation = saveLocation;
        }

        #region Events

        /// <summary>
        /// A null result from the browser leaves the selection as it is. A chosen credential that
        /// is not in storeCredential clears the selection through the setter.
        /// </summary>
        private void OnBrowse(object sender, EventArgs args)
        {
            if (ActionManager.BrowseCredentials() is not { } credential)
            {
                return;
            }

            this.SelectedCredentialID = credential.ID.ToString();
        }
        
        private void OnCredentialsModeChange(object sender, EventArgs args)
        {
            SetControlStates();
        }

        #endregion
    }
}
