/*
 * A GTK panel for CyberArk username and password credentials, with an option to append an RSA
 * SecurID code to the password. The constructor fills the combo store with every SSH shell
 * connection whose credentials are of the RSA token type. RSASecurIDConnection reads the chosen
 * Connection back from the combo. LoadRSASecurIDConnection reselects a connection from its stored
 * ID. The checkbox toggle re-runs SetControlStates, which enables the combo only while the
 * checkbox is checked.
 */
using System.Linq;
using Client.Helpers;
using Client.ViewModels;
using Client.Views.Controls;
using Client.Views.Data;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using GLib;
using Gtk;

namespace Client.Views.MyAccountSettings.Credentials
{
	public class CyberArkMyAccountSettingsView : BaseMyAccountSettingsView
    {
        #region UI Controls
        [Builder.ObjectAttribute] private readonly Entry txtUsername = null;
        [Builder.ObjectAttribute] private readonly CheckButton chkAppendRSASecurIDCodeToPassword = null;
        [Builder.ObjectAttribute] private readonly ComboBox cbRSASecurIDCredential = null;
        [Builder.ObjectAttribute] private readonly ListStore storeRSASecurID = null;

        private readonly PasswordEntry txtPassword;

        #endregion UI Controls

        private const int COMBOBOX_COLUMN_NAME = 0;
        private const int COMBOBOX_COLUMN_VALUE = 1;

        public CyberArkMyAccountSettingsView() : this(BuilderHelper.CreateBuilder()) { }
		
        private CyberArkMyAccountSettingsView(Builder builder) : base(builder.GetRawOwnedObject("CyberArkMyAccountSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            var butPasswordVisibility = new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility")) { Visible = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings };
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), butPasswordVisibility.Visible ? butPasswordVisibility : null);

            // The strength entry is not kept in a field; it is linked to txtPassword when it is
            // constructed.
            var txtPasswordStrength = new PasswordStrengthEntry(builder.GetRawOwnedObject("txtPasswordStrength"), txtPassword);
			
            // The store is filled once here, as a row of display name (column 0) and Connection
            // object (column 1). Connections added later will not appear.
            foreach (var connection in ConnectionManager.Connections.Where(conn => conn.ConnectionType == ConnectionType.SshShell && conn.Credentials.CredentialType == CredentialResolverConnectionType.RSAToken))
            {
                storeRSASecurID.AppendValues(connection.Name, connection);
            }
        }

        private Connection RSASecurIDConnection
        {
            get
            {
                // With nothing selected this returns null, which the validation treats as no RSA
                // credential chosen.
                if (cbRSASecurIDCredential.GetActiveIter(out var iter) == false)
                    return null;

                return storeRSASecurID.GetValue(iter, 1) as Connection;
            }
        }
		
        public override bool CanSaveFromControls()
        {
            // Both fields empty is accepted unless the RSA option is on with no connection picked.
            // Example: empty fields, checkbox on, nothing selected falls through and reports the
            // missing username first.
            if (string.IsNullOrEmpty(txtUsername.Text) && string.IsNullOrEmpty(txtPassword.Password))
            {
                if (chkAppendRSASecurIDCodeToPassword.Active == false || RSASecurIDConnection != null)
                {
                    return true;
                }
            }
			
            if (string.IsNullOrEmpty(txtUsername.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheUserNameIsRequired, txtUsername);
                return false;
            }
			
            if (string.IsNullOrEmpty(txtPassword.Password))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.ThePasswordIsRequired, txtPassword);
                return false;
            }
			
            // The RSA check runs only after both username and password are present.
            if (chkAppendRSASecurIDCodeToPassword.Active && RSASecurIDConnection == null)
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheRSASecurIDCredentialIsRequired, cbRSASecurIDCredential);
                return false;
            }
			
            return true;
        }

        public override void ClearCredentials()
        {
            txtUsername.Text = string.Empty;
            txtPassword.Password = string.Empty;
            chkAppendRSASecurIDCodeToPassword.Active = false;
        }
		
        public override void SetControlStates()
        {
            base.SetControlStates();
			
            // The combo is editable only while the append option is checked.
            cbRSASecurIDCredential.Sensitive = chkAppendRSASecurIDCodeToPassword.Active;
        }
		
        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.CyberArkUsername = string.Empty;
            userSettings.CyberArkPassword = string.Empty;
            userSettings.CyberArkAppendRSASecurIDCodeToPassword = false;
            userSettings.CyberArkRSASecurIDConnectionID = string.Empty;
        }
		
        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            txtUsername.Text = userSettings.CyberArkUsername;
            txtPassword.Password = userSettings.CyberArkPassword;
            chkAppendRSASecurIDCodeToPassword.Active = userSettings.CyberArkAppendRSASecurIDCodeToPassword;
            LoadRSASecurIDConnection(userSettings.CyberArkRSASecurIDConnectionID);
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.CyberArkUsername = txtUsername.Text;
            userSettings.CyberArkPassword = txtPassword.Password;
            userSettings.CyberArkAppendRSASecurIDCodeToPassword = chkAppendRSASecurIDCodeToPassword.Active;
            // The selected connection's ID is saved as a string, or empty when none is chosen. It
            // is stored whether or not the checkbox is on.
            userSettings.CyberArkRSASecurIDConnectionID = RSASecurIDConnection?.ID.ToString() ?? string.Empty;
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            DataSourceManager.UserSettings.CyberArkSaveLocation = saveLocation;
        }
		
        private void LoadRSASecurIDConnection(string id)
        {
            // An empty ID leaves the combo selection as it is.
            if (string.IsNullOrEmpty(id))
                return;

            // The data source is checked first, so the store is not scanned for an ID that no
            // longer resolves.
            if (EngineCurrencyManager.DataSourceEngine.FindConnection(id) == null)
                return; // No need to iterate through, connection is not available

            // In a GTK Foreach, returning true stops the walk, so the first row with a matching ID
            // becomes the active one.
            storeRSASecurID.Foreach(delegate(ITreeModel model, TreePath path, TreeIter iter)
            {
                // Rows whose value is not a Connection, or whose ID differs, are skipped by
                // returning false.
                if (!(model.GetValue(iter, 1) is Connection conn) ||
                    conn.ID.ToString() != id)
                    return false;
                    
                cbRSASecurIDCredential.SetActiveIter(iter);
                return true;
            });
        }
		
        private void OnAppendRSASecurIDToggle(object sender, System.EventArgs args)
        {
            SetControlStates();
        }
    }
}
